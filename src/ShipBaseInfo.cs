/*
 * Asset tying a ship base id to the prefab info that describes it.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu (fileName = "Assets/Resources/Data/ShipBases/New ship base", menuName = "Holy Ship Configs/ShipBaseInfo")]
public  class ShipBaseInfo : ScriptableObject {

	public string id;
	public ShipBasePrefabInfo basePrefab;
}
