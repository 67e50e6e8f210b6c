/*
 * Builds the ship's model from the player's ship data. It instantiates the base prefab, puts the
 * hull on the base's hull slot, then puts each other slot's part on the hull, first filling any
 * empty slot with its default part where one is set. Each part is aligned so its mount node
 * coincides with the slot node. AttachPart swaps a part at runtime and, when the hull slot is
 * targeted, replaces the hull, which re-seats all attached parts on the new model. After every
 * change a coroutine rebinds the parent Animator to the hull's avatar, saving parameters and
 * per-layer states beforehand and restoring them afterwards so animation continues where it was.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Torrobex;
using Torrobex.Game;

public class ShipVisual : MonoBehaviour
{
    GameObject baseGO;
    PartInstance hullPartInst;
    GameObject hullGO;
    /// <summary>
    /// Part objects by slot, hull excluded; ReplaceHull re-seats all of them on a new hull, and
    /// UnattachPart destroys one.
    /// </summary>
    Dictionary<SlotInstance, GameObject> attachedParts = new Dictionary<SlotInstance, GameObject>();
    /// <summary>
    /// These four maps hold the parameter snapshot taken before Rebind in RebindCR and read back
    /// after it.
    /// </summary>
    Dictionary<string, bool> paramBools = new Dictionary<string, bool>();
    Dictionary<string, int> paramInts = new Dictionary<string, int>();
    Dictionary<string, float> paramFloats = new Dictionary<string, float>();
    Dictionary<string, bool> paramTriggers = new Dictionary<string, bool>();
    Coroutine rebindCR;
    private Animator animator;
    private Actor actor;

	void Awake()
	{
        ShipBaseInstance shipBase = PlayerData.Instance.ship.shipBase;
        if (shipBase == null)
            return;
        
        ShipBasePrefabInfo shipBasePrefab =  shipBase.PrefabInfo;
        if (shipBasePrefab == null)
            return;

        // The base model is a child of this object, placed at its origin.
        baseGO = GameObject.Instantiate(shipBasePrefab.prefab);
        baseGO.transform.SetParent(this.transform, false);
        baseGO.transform.localPosition = Vector3.zero;

        // Init hull first
        InitHull();

        // Create all missing parts and attach parts
        foreach (SlotInstance slot in shipBase.slots)
        {
            // The hull slot is handled by InitHull, which has to run first because every other
            // part is mounted on hullGO.
            if (slot.mountNode == shipBasePrefab.hullSlot)
                continue;
            
            if (slot.IsEmpty())
            {
                PartInfo defaultPart = slot.Info.defaultPart;
                if (defaultPart != null)
                {
                    // A default part made for a different node is skipped with a warning instead
                    // of being mounted.
                    if (defaultPart.slotNode != slot.mountNode)
                    {
                        Log.Warning("Incorrect default part for slot: " + slot.mountNode + ", part slot is set to " + defaultPart.mountNode);
                        continue;
                    }
                    // The new default instance is written into the player's slot data, not only
                    // shown.
                    slot.part = PartInstance.NewInstance(defaultPart.id, 1);
                }
                else
                {
                    continue;
                }
            }
            AttachPart(slot.part, slot);
        }

        // The Animator may sit on this object or on any parent.
        animator = GetComponentInParent<Animator>();
        actor = GetComponent<Actor>();
        rebindCR = StartCoroutine(RebindCR());
	}

    void InitHull()
    {
        ShipBaseInstance shipBase = PlayerData.Instance.ship.shipBase;
        if (shipBase == null)
            return;
        
        ShipBasePrefabInfo shipBasePrefab =  shipBase.PrefabInfo;
        if (shipBasePrefab == null)
            return;

        SlotInstance hullSlot = shipBase.slots.Find(x => x.mountNode == shipBasePrefab.hullSlot);
        if (hullSlot != null)
        {
            if (hullSlot.IsEmpty())
            {
                PartInfo defaultPart = hullSlot.Info.defaultPart;
                // An empty hull slot is filled with its default part before the hull model is
                // built.
                hullSlot.part = PartInstance.NewInstance(defaultPart.id, 1);
            }
            ReplaceHull(hullSlot.part);
        }
    }

    public void AttachPart(PartInstance part, SlotInstance slot)
    {
        ShipBaseInstance shipBase = PlayerData.Instance.ship.shipBase;
        if (shipBase == null)
            return;

        ShipBasePrefabInfo shipBasePrefab =  shipBase.PrefabInfo;
        if (shipBasePrefab == null)
            return;

        if (shipBasePrefab.hullSlot == slot.mountNode)
        {
            ReplaceHull(part);
        }
        else
        {
            AttachPartInternal(part, slot);
        }

        // Restarting the coroutine means several changes in one frame lead to a single rebind in
        // the next frame, since each stopped run never gets past its one-frame wait.
        if (rebindCR != null)
        {
            StopCoroutine(rebindCR);
        }
        rebindCR = StartCoroutine(RebindCR());
    }

    void AttachPartInternal(PartInstance part, SlotInstance slot)
    {
        if (slot == null)
            return;

        if (part == null)
            return;
        
        if (part.Info == null)
            return;

        // Whatever object the slot held is destroyed first; the slot's part data is left
        // unchanged.
        UnattachPart(slot);

        GameObject prefab = part.Info.basePrefab;
        if (prefab == null)
            return;
        
        GameObject go = GameObject.Instantiate(prefab);

        // Motion vectors are switched off on every skinned and plain mesh renderer of the new
        // part.
        SkinnedMeshRenderer[] skinnedRenderers = go.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var sr in skinnedRenderers)
        {
            sr.skinnedMotionVectors = false;
            sr.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
        }
        MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer>();
        foreach (var r in renderers)
        {
            r.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
        }

        // Other parts mount on the hull model, using the slot's node on the hull and the part's
        // own mount node.
        InsertPartToSlot(hullGO, go, slot.mountNode, part.Info.mountNode);

        // Recorded so a later replacement in this slot or a hull swap can find the object.
        attachedParts[slot] = go;
    }

    public PartInstance UnattachPart(SlotInstance slot)
    {
        GameObject partGO;
        if (attachedParts.TryGetValue(slot, out partGO))
        {
            attachedParts.Remove(slot);
            GameObject.Destroy(partGO);
        }
        // Returns the slot's part data, which stays on the slot; only the object is removed.
        return slot.part;
    }

    void ReplaceHull(PartInstance hullPart)
    {
        if (hullPart == null)
            return;
        
        // Stored before the checks below, so RebindCR uses this part's avatar even when the method
        // returns early.
        hullPartInst = hullPart;
        
        ShipBaseInstance shipBase = PlayerData.Instance.ship.shipBase;
        if (shipBase == null)
            return;

        ShipBasePrefabInfo shipBasePrefab =  shipBase.PrefabInfo;
        if (shipBasePrefab == null)
            return;

        GameObject prefab = hullPart.Info.basePrefab;
        if (prefab == null)
            return;

        // Attached parts are unparented first so that destroying the old hull does not destroy
        // them along with it.
        if (hullGO != null)
        {
            foreach (var kv in attachedParts)
            {
                kv.Value.transform.SetParent(null);
            }
            GameObject.Destroy(hullGO);
            hullGO = null;
        }

        hullGO = GameObject.Instantiate(prefab);

        InsertPartToSlot(baseGO, hullGO, shipBasePrefab.hullSlot, hullPart.Info.mountNode);

        // Every attached part is re-seated on the new hull, using its slot's node and the mount
        // node of the part stored on that slot.
        foreach (var kv in attachedParts)
        {
            InsertPartToSlot(hullGO, kv.Value, kv.Key.mountNode, kv.Key.part.Info.mountNode);
        }
    }

    void InsertPartToSlot(GameObject baseObj, GameObject partObj, string slotNodeName, string mountNodeName)
    {
        if (baseObj == null)
            return;
            
        if (partObj == null)
            return;

        // A missing slot node or mount node only logs a warning and leaves the part where it is.
        GameObject node = Util.Find(baseObj, slotNodeName);
        if (node == null)
        {
            Log.Warning("Missing slot: " + slotNodeName);
            return;
        }

        GameObject mount = Util.Find(partObj, mountNodeName);
        if (mount == null)
        {
            Log.Warning("Part prefab missing mount node. Part: " + partObj.name + ", node name: " + mountNodeName);
            return;
        }

        // The part is parented to the slot node with a local transform equal to the inverse of the
        // mount node's local transform, so a mount node directly under the part's root lands on
        // the slot node. For example, a mount at local (0, 1, 0) with no rotation and unit scale
        // gives the part local position (0, -1, 0).
        partObj.transform.SetParent(node.transform, false);
        Transform t = mount.transform;
        Matrix4x4 m = Matrix4x4.TRS(t.localPosition, t.localRotation, t.localScale);
        Matrix4x4 inv = m.inverse;

        partObj.transform.localPosition = inv.GetColumn(3);
        partObj.transform.localRotation = Quaternion.LookRotation(inv.GetColumn(2), inv.GetColumn(1));
        // Position comes from the inverse's translation column, rotation from its forward and up
        // columns, and scale from the lengths of its three axis columns.
        partObj.transform.localScale = new Vector3(inv.GetColumn(0).magnitude, inv.GetColumn(1).magnitude, inv.GetColumn(2).magnitude);
    }

    private IEnumerator RebindCR()
    {
        // The flag stays set across the one-frame wait and is cleared only when the coroutine
        // finishes.
        if (actor != null)
            actor.RebindingAnimator = true;
        // Prevent from writing to prev animator's uniforms
        yield return null;

        if (animator != null)
        {
            int numLayers = animator.layerCount;
            // One saved state hash and normalized time for each animator layer.
            float[] normalizedTimePerLayer = new float[numLayers];
            int[] fullPathPerLayer = new int[numLayers];

            var paramSet = animator.parameters;
            int paramLength = paramSet.Length;

            paramBools.Clear();
            paramInts.Clear();
            paramFloats.Clear();
            for (int i = 0; i < paramLength; i++)
            {
                var p = paramSet[i];
                string name = p.name;
                switch (p.type)
                {
                    case AnimatorControllerParameterType.Bool:
                        paramBools[name] = animator.GetBool(name);
                        break;
                    case AnimatorControllerParameterType.Float:
                        paramFloats[name] = animator.GetFloat(name);
                        break;
                    case AnimatorControllerParameterType.Int:
                        paramInts[name] = animator.GetInteger(name);
                        break;
                    case AnimatorControllerParameterType.Trigger:
                        // Trigger state is read with GetBool and later set or reset again to
                        // match.
                        paramTriggers[name] = animator.GetBool(name);
                        break;
                }
            }

            for (int i = 0; i < numLayers; i++)
            {
                AnimatorStateInfo si = animator.GetCurrentAnimatorStateInfo(i);
                normalizedTimePerLayer[i] = si.normalizedTime;
                fullPathPerLayer[i] = si.fullPathHash;
            }

            if (hullPartInst != null)
            {
                // The new hull's avatar is assigned before Rebind so the rebind uses it.
                animator.avatar = hullPartInst.Info.avatar;
            }

            // Rebind resets the animator to its defaults, which is why parameters and states are
            // captured first and restored below.
            animator.Rebind();

            for (int i = 0; i < paramLength; i++)
            {
                var p = paramSet[i];
                string name = p.name;
                switch (p.type)
                {
                    case AnimatorControllerParameterType.Bool:
                        animator.SetBool(name, paramBools[name]);
                        break;
                    case AnimatorControllerParameterType.Float:
                        animator.SetFloat(name, paramFloats[name]);
                        break;
                    case AnimatorControllerParameterType.Int:
                        animator.SetInteger(name, paramInts[name]);
                        break;
                    case AnimatorControllerParameterType.Trigger:
                        if (paramTriggers[name])
                            animator.SetTrigger(name);
                        else
                            animator.ResetTrigger(name);
                        break;
                }
            }

            for (int i = 0; i < numLayers; i++)
            {
                // Each layer resumes the state it was in, at the same normalized time.
                animator.Play(fullPathPerLayer[i], i, normalizedTimePerLayer[i]);
            }
        }

        if (actor != null)
            actor.RebindingAnimator = false;
    }
}
