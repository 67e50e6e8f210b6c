/*
 * Describes a ship base prefab, its hull slot and its part slots. On enable it logs one warning
 * per mount node used by more than one slot, so two slots on node A give a single warning naming
 * A.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu (fileName = "Assets/Resources/Data/ShipBases/PrefabInfo/New ship prefab info", menuName = "Holy Ship Configs/ShipBasePrefabInfo")]
public  class ShipBasePrefabInfo : ScriptableObject {
	public GameObject prefab;
	public string hullSlot;

    public List<SlotInfo> slots;

    private void OnEnable() {
        CheckData();
    }
    
    private void CheckData() {
        var duplicateMounts = slots
            .GroupBy(x => x.mountNode)
            .Where(x => x.Count() > 1)
            .Select(x => x.Key)
            .ToList();

        foreach (var node in duplicateMounts)
            Torrobex.Log.Warning($"Slots sharing the same node: {node}");
    }
}

[System.Serializable]
public class SlotInfo {
    public string mountNode;
    public string locName;
    public PartInfo defaultPart;
}
