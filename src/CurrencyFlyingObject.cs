/*
 * Animates a pooled currency icon from where it sits toward a target, working in the parent's
 * local space. StartFly records the path and texture, cancels any run already going, then starts a
 * delay coroutine that hands off to the flight coroutine. The flight eases out and pulses the
 * target once when the icon comes within pulseDistance of it. When the flight ends, the object
 * deactivates and goes back to PrefabPool.
 */
using Torrobex.Game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CurrencyFlyingObject : MonoBehaviour
{
    [SerializeField] private MeshRenderer meshRenderer;
    [SerializeField] private float pulseDistance = 5f;

    public bool IsFlying { get; private set; }

    private Vector3 startPos;
    private Vector3 endPos;

    private float delayTime;
    private float totalFlyTime;
    private float currentTime;

    private CurrencyFlyingTarget currTarget;
    private bool pulseDone;

    private Coroutine delayCR;
    private Coroutine flyCR;

    public void StartFly(CurrencyFlyingTarget target, Texture texture, float flyTime, float delay)
    {
        IsFlying = true;
        startPos = transform.localPosition;
        // The target is converted into the parent's space once, so later movement of the target is
        // not followed; the object needs a parent.
        endPos = transform.parent.InverseTransformPoint(target.transform.position);
        currentTime = 0;
        totalFlyTime = flyTime;
        delayTime = delay;
        currTarget = target;
        pulseDone = false;

        UpdateTexture(texture);

        // Stopping old coroutines lets a pooled object be restarted mid-flight without two loops
        // moving it.
        if(delayCR != null)
        {
            StopCoroutine(delayCR);
            delayCR = null;
        }

        if(flyCR != null)
        {
            StopCoroutine(flyCR);
            flyCR = null;
        }

        delayCR = StartCoroutine(DelayCR());
    }

    private IEnumerator DelayCR()
    {
        yield return new WaitForSeconds(delayTime);

        flyCR = StartCoroutine(FlyCR());
        delayCR = null;
    }

    private IEnumerator FlyCR()
    {
        // A zero or negative fly time or a missing target skips the motion and releases the object
        // at once.
        if(totalFlyTime > 0 && currTarget != null)
        {
            var t = 0f;
            do
            {
                t = currentTime / totalFlyTime;
                // Exponential ease-out, 1 - 2^(-10t): t = 0.1 gives 0.5 and t = 1 gives about
                // 0.999, so the last frame stops just short of endPos.
                t = -Mathf.Pow(2, -10 * t) + 1;

                transform.localPosition = Vector3.Lerp(startPos, endPos, t);

                if(!pulseDone && Vector3.Distance(currTarget.transform.position, transform.position) <= pulseDistance)
                {
                    currTarget.Pulse();
                    pulseDone = true;
                }

                currentTime += Time.deltaTime;
                yield return null;
            } while(currentTime < totalFlyTime);
        }

        IsFlying = false;
        flyCR = null;
        ReleaseSelf();
    }

    private void UpdateTexture(Texture texture)
    {
        if(texture == null)
        {
            return;
        }

        if(meshRenderer == null)
        {
            return;
        }

        meshRenderer.material.mainTexture = texture;
    }

    private void ReleaseSelf()
    {
        gameObject.SetActive(false);
        PrefabPool.Release(gameObject);
    }
}
