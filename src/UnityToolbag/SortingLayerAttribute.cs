using UnityEngine;

namespace UnityToolbag {
  /// <summary>
  /// When applied to an int, draws a sorting layer popup field in the inspector.
  /// </summary>
  public class SortingLayerAttribute : PropertyAttribute {
    /// <summary>
    /// Takes no arguments; the attribute only marks an int field for the popup.
    /// </summary>
    public SortingLayerAttribute() { }
  }
}
