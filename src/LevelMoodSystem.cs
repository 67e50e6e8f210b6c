/*
 * Crossfades the scene's mood to the settings in the current level config whenever gameplay
 * starts, a boss is summoned or destroyed, or the player declines a revive. The settings are the
 * camera vignette colour, the ambient sky colour, and the ship light's colour, intensity and
 * distance. OnGameplayStarted caches the vignette and the config, and every later handler returns
 * early when no config was cached, so it has to fire first. Each channel captures its current
 * value and tweens a 0-to-1 factor over switchTime, lerping from that captured start to the
 * target.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class LevelMoodSystem : MonoBehaviour {
    /// <summary>
    /// Taken from the main camera at gameplay start; when the camera has none, this stays null and
    /// vignette tweens are skipped.
    /// </summary>
    Vignette vignette;

    /// <summary>
    /// Set only in OnGameplayStarted and never cleared, so a later start with no current Level
    /// keeps the earlier config.
    /// </summary>
    LevelConfig currLevelConfig;
    
    [SerializeField]
    float switchTime = 0.75f;

    void OnEnable()
    {
        // Subscribes only if the bus already exists at enable time; a bus created later sends
        // nothing here until the component is re-enabled.
        var bus = EventBus.Instance;
        if(bus == null)
            return;

        bus.OnGameplayStarted += OnGameplayStarted;
        bus.OnBossSummoned += OnBossSummoned;        
        bus.OnBossSpawned += OnBossSpawned;

        bus.OnBossDestroyed += OnBossDestroyed;
        bus.OnPlayerNotRevived += OnPlayerNotRevived;
    }

    void OnDisable()
    {
        var bus = EventBus.Instance;
        if (bus == null)
            return;

        bus.OnGameplayStarted -= OnGameplayStarted;
        bus.OnBossSummoned -= OnBossSummoned;
        bus.OnBossSpawned -= OnBossSpawned;

        bus.OnBossDestroyed -= OnBossDestroyed;
        bus.OnPlayerNotRevived -= OnPlayerNotRevived;
    }

    #region Event Handling

    void OnGameplayStarted() {

        var cam = Camera.main;
        vignette = cam.GetComponent<Vignette>();

        var level = Level.current;
        if (level != null) {
            currLevelConfig = level.CurrentLevelConfig;
        }

        if(currLevelConfig == null)
            return;

        SetMood(currLevelConfig.gameplayMood);
    }

	void OnBossSummoned() {
        if(currLevelConfig == null)
            return;

        SetMood(currLevelConfig.bossMood);
    }

    void OnBossSpawned(BaseEnemy boss) {
    }
    
    void OnBossDestroyed(BaseEnemy boss) {
        if(currLevelConfig == null)
            return;

        SetMood(currLevelConfig.bossDefeatMood);
    }

    void OnPlayerNotRevived() {
        //Return to gameplay mood after revive refuse
        if(currLevelConfig == null)
            return;

        SetMood(currLevelConfig.gameplayMood);
    }

    #endregion

    #region Functionality

    /// <summary>
    /// A null mood returns without running onEnd, and onEnd is attached only to the vignette tween,
    /// so it is not called when no vignette was found.
    /// </summary>
    void SetMood(LevelMood mood, Action onEnd = null) {

        if (mood == null)
            return;

        SwitchVignette(mood.vignetteColor, onEnd);
        SwitchAmbientLight(mood.ambientLightColor);
        SwitchShipLight(mood.shipLightColor, mood.shipLightIntencity, mood.shipLightDistance);
    }

    void SwitchVignette(Color toColor, Action onEnd) {

        if (vignette == null)
            return;

        // Captured once per switch: the factor x runs from 0 to 1 over switchTime, and at x = 0.5
        // the vignette sits midway between this colour and toColor.
        var fromColor = vignette.vignetteColor;

        DG.Tweening.DOTween.To(
            x => { vignette.vignetteColor = Color.Lerp(fromColor, toColor, x); }, 0f, 1f, switchTime).OnComplete(
                () => {
                        if (onEnd != null)
                        {
                            onEnd();
                        }
                    });
    }

    void SwitchAmbientLight(Color toColor) {

        var fromColor = RenderSettings.ambientSkyColor;

        DG.Tweening.DOTween.To(
            x => {
                var lightCol = Color.Lerp(fromColor, toColor, x);
                // Alpha is forced to 1 so the ambient colour stays opaque whatever alpha the mood
                // colour carries.
                lightCol.a = 1f;
                RenderSettings.ambientSkyColor = lightCol;
            }, 0f, 1f, switchTime);
    }

    void SwitchShipLight(Color toColor, float toIntensity, float toDistance) {

        var level = Level.current;
        if (level == null)
            return;

        var ship = level.TheShip;
        if (ship == null)
            return;
        
        // Each ship property gets its own tween with its own captured start value, so the three
        // run in parallel over the same switchTime.
        var lightFromColor = ship.lightColor;

        DG.Tweening.DOTween.To(
            x => { ship.lightColor = Color.Lerp(lightFromColor, toColor, x); }, 0f, 1f, switchTime);
        
        var fromIntensity = ship.lightIntencity;

        DG.Tweening.DOTween.To(
            x => { ship.lightIntencity = Mathf.Lerp(fromIntensity, toIntensity, x); }, 0f, 1f, switchTime);
        
        var fromDistance = ship.lightDistance;

        DG.Tweening.DOTween.To(
            x => { ship.lightDistance = Mathf.Lerp(fromDistance, toDistance, x); }, 0f, 1f, switchTime);
    }
    #endregion
}
