using System;
using UnityEngine;

namespace UnityToolbag {
  /// <summary>
  /// Displays a PopUp selection in Editor based on Resources folder content of the specified Type.
  /// </summary>
  public class ResourcePathAttribute : PropertyAttribute {
    /// <summary>
    /// Null means no type restriction, which is what the parameterless constructor leaves.
    /// </summary>
    public System.Type allowedType;
    public ResourcePathAttribute() {
      this.allowedType = null;
    }

    public ResourcePathAttribute(System.Type restrictType) {
      this.allowedType = restrictType;
    }
  }
}
