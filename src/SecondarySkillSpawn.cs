/*
 * Spawns count copies of a prefab in a ring around its position, one every spawnDelay seconds.
 * Each copy gets this object's SkillSpawned skill and, if one is set, a lifetime override. Each
 * copy lands at a random angle within its own equal sector, at a random radius between minRadius
 * and maxRadius.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torrobex.Game;

public class SecondarySkillSpawn : MonoBehaviour
{
    [SerializeField] float minRadius;
    [SerializeField] float maxRadius;
    [SerializeField] GameObject prefab;
    [SerializeField] int count;
    [SerializeField] float spawnDelay;
    [SerializeField] float overrideLifeTime;

    void Start()
    {
        if (prefab == null)
            return;

        // A prefab that carries this component would spawn again without end, so it is refused.
        var spawnComp = prefab.GetComponentInChildren<SecondarySkillSpawn>();
        if (spawnComp)
        {
            Torrobex.Log.Error(name + ": attempting to spawn infite sequence, aborting.");
            return;
        }

        StartCoroutine(DoSpawnsCR());
    }

    IEnumerator DoSpawnsCR()
    {
        var skillSpawned = GetComponent<SkillSpawned>();


        float randAngleSector = 0f;
        // Example: a count of 4 gives 90-degree sectors, so the angles fall in [0,90), [90,180)
        // and so on; with a count of 0 the loop does not run.
        float randAngleStep = 360f / count;

        for (int i = 0; i < count; ++i)
        {
            float randAngle = Random.Range(randAngleSector, randAngleSector + randAngleStep) * Mathf.Deg2Rad;
            float r = Random.Range(minRadius, maxRadius);

            // Sin on x and cos on z put angle 0 on +z and turn clockwise when seen from above.
            var position = transform.position + new Vector3(r * Mathf.Sin(randAngle), 0, r * Mathf.Cos(randAngle));

            randAngleSector += randAngleStep;


            var clone = Instantiate(prefab);

            // copy skill info
            if (skillSpawned != null)
            {
                var spawned = clone.GetComponent<SkillSpawned>();
                if (spawned != null)
                {
                    spawned.Skill = skillSpawned.Skill;

                    // The lifetime override applies only when it is positive; otherwise the copy
                    // keeps its own lifetime.
                    if (overrideLifeTime > 0f)
                    {
                        spawned.OverrideLifeTime = overrideLifeTime;
                    }
                }
            }

            clone.transform.position = position;
            
            // These messages are sent after the position and skill are set, so receivers see the
            // final state; missing receivers are ignored.
            clone.SendMessage("ResetAll", SendMessageOptions.DontRequireReceiver);
            clone.SendMessage("OnSkillSpawn", SendMessageOptions.DontRequireReceiver);

            // The wait also comes after the last spawn.
            yield return new WaitForSeconds(spawnDelay);
        }
        
    }
}
