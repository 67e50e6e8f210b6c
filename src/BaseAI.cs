/*
 * Drives an Actor by issuing skills from one of three configured lists, picked each frame by the
 * actor's remaining HP fraction. Update waits while a skill is still queued, then performs the
 * skill at a cursor and advances it, so the chosen list is cycled in order.
 */
using Torrobex.Game;
using System.Collections.Generic;
using UnityEngine;

public class BaseAI : MonoBehaviour
{
    [SerializeField] private List<int> skillSequenceNormHP = default;
    [SerializeField] private List<int> skillSequenceMidHP = default;
    [SerializeField] private List<int> skillSequenceLowHP = default;

    private Actor selfActor = null;
    private int nextSkill = 0;

    private void Awake()
    {
        selfActor = GetComponent<Actor>();
    }

    private void Update()
    {
        if(selfActor == null)
        {
            return;
        }

        List<int> sequence = ChooseSequence();
        if(sequence == null || sequence.Count == 0)
        {
            return;
        }

        // If it has enqueued action hold on don't start new one
        if(selfActor.HasEnqueuedSkill)
        {
            return;
        }

        // The cursor is shared by all three lists, so after an HP band change it keeps its
        // position unless it falls outside the new list; e.g. a cursor of 3 with a two-entry list
        // restarts at 0.
        if (nextSkill < 0 || nextSkill >= sequence.Count)
        {
            nextSkill = 0;
        }

        selfActor.PerformSkill(sequence[nextSkill]);
        nextSkill++;
    }

    private List<int> ChooseSequence()
    {
        if(selfActor == null)
        {
            return null;
        }

        float hpPercent = selfActor.HPPercent;
        if(hpPercent >= 0.5f)
        {
            return skillSequenceNormHP;
        }
        
        if (hpPercent >= 0.25f)
        {
            return skillSequenceMidHP;
        }

        return skillSequenceLowHP;
    }
}
