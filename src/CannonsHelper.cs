/*
 * Gathers the Cannon components under named child slots into ret, keeping those on the requested
 * side or on Any. Slots that are not found are skipped, cannons already in ret are not added
 * twice, and a null ret makes the call do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using Torrobex.Game;
using System.Linq;

public class CannonsHelper : MonoBehaviour
{
    
    public void CollectCannons( List<string> slotNames, Cannon.Side side, List<Cannon> ret )
    {
        if (ret == null)
            return;

        foreach (string slotName in slotNames)
        {
            var slot = Util.Find(gameObject, slotName);
            if (slot == null)
                continue;

            var cannons = slot.GetComponentsInChildren<Cannon>();
            bool IsMatch(Cannon cannon)
            {
                return cannon != null && (cannon.HullSide == Cannon.Side.Any || cannon.HullSide == side) && !ret.Contains(cannon);
            }

            ret.AddRange(cannons.Where(IsMatch));
        }
    }

}
