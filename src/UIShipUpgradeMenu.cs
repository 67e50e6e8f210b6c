using UnityEngine;

/// <summary>
/// Ship upgrade menu: one tab per part type; the shown type lists the parts equipped on the ship
/// first, then the player's spare parts of that type.
/// </summary>
public class UIShipUpgradeMenu : MonoBehaviour
{
    public static string uiName = "UIShipUpgradeMenu";

    /// <summary>
    /// Indexed by part type, so the tabs must follow the PartType order.
    /// </summary>
    [SerializeField]
    UIPartTypeDisplay[] typeTabs = null;

    [SerializeField]
    RectTransform equippedRoot = null;

    [SerializeField]
    UIPartDisplay equippedPrefab = null;

    [SerializeField]
    RectTransform partsRoot = null;

    [SerializeField]
    UIPartDisplay partPrefab = null;

    [SerializeField]
    GameObject noPartsRoot = null;

    private PartType currentType = PartType.Attack;

    //_____________________________________________________________________________________________
    public static void Open()
    {
        Torrobex.Game.UIMgr.Open(uiName);
    }

    //_____________________________________________________________________________________________
    void Start()
    {
        if (typeTabs == null || typeTabs.Length == 0)
        {
            PopulateList(currentType);
            return;
        }

        // Filling the enabled tab calls back into PopulateList for its type.
        for (int i = 0; i < typeTabs.Length; ++i)
        {
            typeTabs[i].Fill((PartType)i, (PartType)i == currentType, PopulateList);
        }
    }

    //_____________________________________________________________________________________________
    /// <summary>
    /// Rebuilds both lists for the type; parts call it again after an equip, identify or sell.
    /// </summary>
    public void PopulateList(PartType type)
    {
        currentType = type;

        // The other tabs turn off, as the toggle group would do for a tapped tab.
        if (typeTabs != null)
        {
            for (int i = 0; i < typeTabs.Length; ++i)
            {
                if (i != (int)type)
                {
                    typeTabs[i].OnEnabled(false);
                }
            }
        }

        var playerData = PlayerData.Instance;
        if (playerData == null) return;

        if (equippedRoot != null && equippedPrefab != null && playerData.ship.shipBase != null)
        {
            equippedPrefab.gameObject.SetActive(false);
            Torrobex.Game.Util.DestroyAllChildrenClones(equippedRoot.gameObject);

            foreach (var slot in playerData.ship.shipBase.slots)
            {
                if (slot == null || slot.IsEmpty() || slot.part.Info == null) continue;
                if (slot.part.Info.type != type) continue;

                var display = Instantiate(equippedPrefab);
                display.gameObject.SetActive(true);
                display.transform.SetParent(equippedRoot, false);
                display.Fill(slot.part, this);
            }
        }

        if (partsRoot != null && partPrefab != null)
        {
            partPrefab.gameObject.SetActive(false);
            Torrobex.Game.Util.DestroyAllChildrenClones(partsRoot.gameObject);

            int count = 0;
            foreach (var part in playerData.parts.parts)
            {
                if (part == null || part.Info == null) continue;
                if (part.Info.type != type) continue;

                var display = Instantiate(partPrefab);
                display.gameObject.SetActive(true);
                display.transform.SetParent(partsRoot, false);
                display.Fill(part, this);
                ++count;
            }

            if (noPartsRoot != null)
            {
                noPartsRoot.SetActive(count == 0);
            }
        }
    }

    //_____________________________________________________________________________________________
    public void OnCloseBtn()
    {
        Torrobex.Game.UIMgr.Close(uiName);
    }
}
