/*
 * Pauses and resumes the GameObject's gameplay components, physics, animation, particles and
 * DOTween tweens when the event bus raises pause and resume. Awake caches whichever of these
 * components are present. OnEnable subscribes and pauses at once if the level is already paused,
 * waiting in a coroutine when no level exists yet. OnPause stores the rigidbody velocity,
 * kinematic flag and animator enabled state, and OnResume writes them back, so a resume relies on
 * a pause having come first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torrobex.Game;
using DG.Tweening;

/// <summary>
/// Components that have this script attached will be paused/resume on Event bus event
/// </summary>
public class Pausable : MonoBehaviour
{
    private Actor actor;
    private BaseMover pathMover;
    private HealthRegen healthRegen;
    private PerksConditions perksConditions;
    private Projectile projectile;
    private BaseAI baseAI;
    private Animator animator;
    private Rigidbody rigidbody;

    private ParticleSystem[] particleSystems;

    /// <summary>
    /// State saved by the last OnPause for OnResume to restore. pausedTweens holds how many tweens
    /// DOTween paused on this transform.
    /// </summary>
    private bool wasAnimatorEnabled;
    private Vector3 unpausedVelocity;
    private bool wasKinematic;
    private int pausedTweens;

    private void Awake()
    {
        actor = GetComponent<Actor>();
        pathMover = GetComponent<BaseMover>();
        healthRegen = GetComponent<HealthRegen>();
        perksConditions = GetComponent<PerksConditions>();
        projectile = GetComponent<Projectile>();
        baseAI = GetComponent<BaseAI>();
        animator = GetComponent<Animator>();
        rigidbody = GetComponent<Rigidbody>();
        particleSystems = GetComponentsInChildren<ParticleSystem>();
    }

    private void OnEnable()
    {
        var bus = EventBus.Instance;

        if (bus == null)
        {
            return;
        }

        bus.OnPause += OnPause;
        bus.OnResume += OnResume;

        // Covers objects enabled while a pause is already in effect, which would otherwise miss
        // the pause event.
        var lvl = Level.current;

        if (lvl == null)
        {
            StartCoroutine(TryPauseWhenLevelFound());
        }
        else if (lvl.IsPaused)
        {
            OnPause();
        }
    }

    private void OnDisable()
    {
        var bus = EventBus.Instance;

        if (bus == null)
        {
            return;
        }

        bus.OnPause -= OnPause;
        bus.OnResume -= OnResume;
    }

    private void OnPause()
    {
        if (actor != null)
        {
            actor.enabled = false;
        }

        if (pathMover != null)
        {
            pathMover.enabled = false;
        }

        if (healthRegen != null)
        {
            healthRegen.enabled = false;
        }

        if (perksConditions != null)
        {
            perksConditions.enabled = false;
        }

        if (projectile != null)
        {
            projectile.enabled = false;
        }

        if (baseAI != null)
        {
            baseAI.enabled = false;
        }

        if (rigidbody != null)
        {
            // Velocity is saved before being zeroed, and the body is made kinematic so physics
            // does not move it while paused.
            unpausedVelocity = rigidbody.velocity;
            wasKinematic = rigidbody.isKinematic;
            rigidbody.isKinematic = true;
            rigidbody.velocity = Vector3.zero;
        }

        if (animator != null)
        {
            // The earlier enabled flag is kept so resume does not turn on an animator that was
            // already off before the pause.
            wasAnimatorEnabled = animator.enabled;
            animator.enabled = false;
        }

        if (particleSystems != null)
        {
            for (int idx = 0, cnt = particleSystems.Length; idx < cnt; idx++)
            {
                var particleSystem = particleSystems[idx];

                if (particleSystem != null)
                {
                    // Only playing systems are paused. Resume restarts just the paused ones and
                    // leaves stopped systems stopped.
                    if (particleSystem.isPlaying)
                    {
                        particleSystem.Pause();
                    }                    
                }
            }
        }

        // DOTween.Pause with the transform as the target pauses tweens on that target and returns
        // their count, which OnResume checks before playing them again.
        pausedTweens = DOTween.Pause(transform);
    }

    private void OnResume()
    {
        if (actor != null)
        {
            actor.enabled = true;
        }

        if (pathMover != null)
        {
            pathMover.enabled = true;
        }

        if (healthRegen != null)
        {
            healthRegen.enabled = true;
        }

        if (perksConditions != null)
        {
            perksConditions.enabled = true;
        }

        if (projectile != null)
        {
            projectile.enabled = true;
        }

        if (baseAI != null)
        {
            baseAI.enabled = true;
        }

        if (rigidbody != null)
        {
            rigidbody.isKinematic = wasKinematic;
            rigidbody.velocity = unpausedVelocity;
        }

        if (animator != null)
        {
            animator.enabled = wasAnimatorEnabled;
        }

        if (particleSystems != null)
        {
            for (int idx = 0, cnt = particleSystems.Length; idx < cnt; idx++)
            {
                var particleSystem = particleSystems[idx];

                if (particleSystem != null)
                {
                    if (particleSystem.isPaused)
                    {
                        particleSystem.Play();
                    }
                }
            }
        }

        // Tweens are resumed only when the pause call actually paused at least one.
        if (pausedTweens > 0)
        {
            DOTween.Play(transform);            
        }
    }

    private IEnumerator TryPauseWhenLevelFound()
    {
        // Polls once per frame until a level exists, then applies its paused state a single time.
        while(Level.current == null)
        {
            yield return null;
        }

        if (Level.current.IsPaused)
        {
            OnPause();
        }
    }
}
