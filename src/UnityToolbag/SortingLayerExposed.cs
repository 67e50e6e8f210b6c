using UnityEngine;

namespace UnityToolbag {
  /// <summary>
  /// Provides access to sorting layer data.
  /// </summary>
  [AddComponentMenu("UnityToolbag/Sorting Layer Exposed")]
  public class SortingLayerExposed : MonoBehaviour { }
}
