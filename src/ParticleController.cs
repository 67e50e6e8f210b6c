/*
 * Replays the attached ParticleSystem in an endless loop, restarting it every main.duration
 * seconds. After each restart it plays the emit sound delaySeconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torrobex.Game;

public class ParticleController : MonoBehaviour
{
    [SerializeField]
    private InfoClip onEmitSFX;

    [SerializeField]
    private float delaySeconds;

    private ParticleSystem system;

    private void Awake()
    {
        system = GetComponent<ParticleSystem>();

        if (system == null)
        {
            return;
        }
    }

    private void Start()
    {
        StartCoroutine(UpdateCR());
    }

    private IEnumerator UpdateCR()
    {
        while(true)
        {
            if (system == null)
            {
                yield break;
            }

            // The sound runs in its own coroutine so its delay does not hold back the restart
            // loop. Stop before Play makes the system start again from the beginning.
            StartCoroutine(TriggerSFX());
            system.Stop();
            system.Play();
            yield return new WaitForSeconds(system.main.duration);
        }
    }

    private IEnumerator TriggerSFX()
    {
        yield return new WaitForSeconds(delaySeconds);

        AudioMgr.Instance.PlaySFX(onEmitSFX, 1f, false);
    }
}
