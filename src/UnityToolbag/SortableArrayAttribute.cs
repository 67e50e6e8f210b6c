using UnityEngine;

namespace UnityToolbag {
  /// <summary>
  /// Adds shuffle and sort options to the context menu of an array property.
  /// </summary>
  public class SortableArrayAttribute : PropertyAttribute { }
}
