/*
 * Watches the enemies around its object four times a second. A coroutine keeps a contact list of
 * living, active enemies within the ActorBehaviour's sight range and raises events when a contact
 * appears or when all are gone. It also samples 12 horizontal directions for nearby enemies, so
 * FindSurroundSpot can pick a free direction. The coroutine starts in OnEnable, stops in
 * OnDisable, and ends for good if no ActorBehaviour is present.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class EnemyTracker : MonoBehaviour
{
    ActorBehaviour      behaviour;
    Coroutine           updateCR;

    /// <summary>
    /// Enemies already reported: each one gets PlayerNewContact only once while it stays in this
    /// list.
    /// </summary>
    List<BaseEnemy>     contacts = new List<BaseEnemy>();
    const float surroundStep = 30f;
    /// <summary>
    /// One entry per 30-degree sector, 12 in all, filled in Awake: 0 means free, 0.5 means next to
    /// a blocked sector and 1 means blocked.
    /// </summary>
    readonly List<float> surroundInfo = new List<float>();
    const float surroundRadius = 20f;

    void Awake()
    {
        behaviour = GetComponent<ActorBehaviour>();

        for (float a = 0f; a < 360; a += surroundStep)
        {
            surroundInfo.Add(0f);
        }
    }
    void OnEnable()
    {
        updateCR = StartCoroutine(UpdateCR());
    }
    void OnDisable()
    {
        if (updateCR != null)
        {
            StopCoroutine(updateCR);
            updateCR = null;
        }
    }

    IEnumerator UpdateCR()
    {
        while (true)
        {
            if (behaviour == null)
                yield break;

            Check();
            UpdateSurround();

            yield return new WaitForSeconds(0.25f);
        }
    }

    void Check()
    {
        var level = Level.current;
        if (level == null)
            return;

        bool hadEnemyBefore = contacts.Count > 0;

        foreach (var enemy in level.activeEnemies)
        {
            if (contacts.Contains(enemy))
                continue;

            if (Vector3.Distance(transform.position, enemy.transform.position) > behaviour.SightRange)
                continue;

            if (!enemy.Actor.IsAlive)
                continue;

            EventBus.Instance.PlayerNewContact(enemy);

            contacts.Add(enemy);
        }

        contacts.RemoveAll(x => x == null || !x.gameObject.activeInHierarchy || !x.Actor.IsAlive || Vector3.Distance(transform.position, x.transform.position) > behaviour.SightRange);

        // PlayerNoContacts fires only on the pass where the list goes from non-empty to empty.
        if (hadEnemyBefore && contacts.Count == 0)
        {
            EventBus.Instance.PlayerNoContacts();
        }
    }

    /// <summary>
    /// Starts at a random sector and checks outward: r, r+1, r-1, r+2, and so on up to r+6, which
    /// covers all 12 sectors with wraparound reads. The first sector with the lowest value under 1
    /// wins; otherwise the random one is used. outIdx may be negative or above 11, which gives the
    /// same direction once rotated.
    /// </summary>
    public Vector3 FindSurroundSpot(float distance)
    {
        int randomIndex = Random.Range(0, surroundInfo.Count);

        float outEnemyness = 1f;
        int outIdx = randomIndex;

        int j = 0;
        while (j < surroundInfo.Count)
        {
            float enemyness = surroundInfo[(int)Mathf.Repeat(randomIndex, surroundInfo.Count)];
            if (enemyness < outEnemyness)
            {
                outIdx = randomIndex;
                outEnemyness = enemyness;
            }


            j++;

            randomIndex += j * (j % 2 <= 0 ? -1 : 1);
        }

        float spotAngle = surroundStep * outIdx;
        Vector3 angleDir = Quaternion.AngleAxis(spotAngle, Vector3.up) * Vector3.forward;

        return transform.position + distance * angleDir;
    }

    void UpdateSurround()
    {
        int count = Mathf.RoundToInt(360 / surroundStep);

        // This guards against the list not having been filled in Awake.
        if (surroundInfo.Count < count)
            return;

        for (int i = 0; i < count; ++i)
        {
            surroundInfo[i] = 0f;
        }

        int mask = 1 << LayerMask.NameToLayer("Enemy");

        for (int i = 0; i < count; ++i)
        {
            float angle = surroundStep * i;
            var angleDir = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward;

            if (Physics.Raycast(transform.position, angleDir, surroundRadius, mask))
            {
                surroundInfo[i] = 1f;
                // The neighbours of a hit become at least 0.5, without lowering a sector already
                // marked 1.
                surroundInfo[(int)Mathf.Repeat(i + 1, count)] = Mathf.Max(surroundInfo[(int)Mathf.Repeat(i + 1, count)], 0.5f);
                surroundInfo[(int)Mathf.Repeat(i - 1, count)] = Mathf.Max(surroundInfo[(int)Mathf.Repeat(i - 1, count)], 0.5f);
            }
        }
    }
}
