/*
 * Asset of island piece prefabs and ripple settings; it has no static accessor, so it must be
 * referenced directly.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Island/IslandConfig", menuName = "Holy Ship Configs/Island Config")]
public class IslandConfig : ScriptableObject
{
    public List<GameObject> piecePrefabs;
    public string ripplesMaterial;
    public float ripplesDistance = 2f;
}
