/*
 * Collects damage events from EventBus into per-attacker lists, each entry holding the amount and
 * its Time.time stamp.
 */
using Torrobex.Game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DPSMeter : MonoBehaviour
{
    private Dictionary<Actor, List<Damage>> damages = new Dictionary<Actor, List<Damage>>();
    public Dictionary<Actor, List<Damage>> Damages { get { return damages; } }

    private void Awake()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Start runs as a coroutine and polls once per frame until the EventBus instance exists, then
    /// subscribes.
    /// </summary>
    private IEnumerator Start()
    {
        while(EventBus.Instance == null)
        {
            yield return null;
        }

        EventBus.Instance.OnDamageDealt += OnDamageDealt;
    }

    private void OnDamageDealt(Actor from, Actor to, IngameSkill skill, float finalDamage, bool critical, Volley volley)
    {
        // The first damage from an actor creates its list; later events append to it, so lists
        // only grow.
        var existing = damages.ContainsKey(from) ? damages[from] : null;
        if(existing == null)
        {
            existing = new List<Damage>();
            damages[from] = existing;
        }

        existing.Add(new Damage() { amount = finalDamage, time = Time.time });
    }

    public class Damage
    {
        public float time;
        public float amount;
    }
}
