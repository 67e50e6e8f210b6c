/*
 * Fill shows one mount slot: it copies the slot's mount node into the public nodeName and sets the
 * title from the slot info's locName, changing neither when the slot or its info is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISlotDisplay : MonoBehaviour
{
    [SerializeField]
    Text slotTitle = null;

    public string nodeName = null;
    //_____________________________________________________________________________________________
    public void Fill(SlotInstance slot)
    {
        if (slot == null)
        {
            return;
        }

        if (slot.Info == null)
        {
            return;
        }

        nodeName = slot.mountNode;

        if (slotTitle != null)
        {
            var locName = slot.Info.locName;

            // A null locName keeps the title the prefab already has; the name is written as is,
            // with no localization lookup here.
            if (locName != null)
            {
                slotTitle.text = locName;
            }
        }
    }
}
