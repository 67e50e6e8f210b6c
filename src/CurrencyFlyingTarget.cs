/*
 * Receives pulses from flying currency and fires the animator's Pulse trigger, whose hash is
 * cached in Start.
 */
using Torrobex.Game;
using UnityEngine;

public class CurrencyFlyingTarget : MonoBehaviour
{
    [SerializeField] private Animator animator;

    private int trigger;

    private void Start()
    {
        trigger = Animator.StringToHash("Pulse");
    }

    public void Pulse()
    {
        if(animator != null)
        {
            animator.SetTrigger(trigger);
        }
    }
}
