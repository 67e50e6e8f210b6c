using UnityEngine;

/// <summary>
/// Marks a string field that holds the path of an object in the scene, as looked up by
/// Util.FindSceneObject.
/// </summary>
public class ScenePathAttribute : PropertyAttribute
{
}
