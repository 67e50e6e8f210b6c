/*
 * Pools instantiated GameObjects, tagging each with its prefab's instance ID. Get hands out an
 * idle copy or makes a new one, and Release takes it back. On Start, when the object has a
 * WorldCell and a level config is current, the pool pre-makes one copy per distinct prefab. These
 * come from the enemy, boss and chest spawn sets plus the crew and MermandoConfig in-game objects.
 * On gameplay start it does the same for the current level's static props. Pre-made copies are
 * hidden a frame later unless already handed out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SpawnPool : MonoBehaviour
{
    /// <summary>
    /// An instance is active from Get until Release; inactive instances are the ones Get can reuse.
    /// </summary>
    class PoolItem
    {
        public int prefabId;
        public GameObject go;
        public bool active;
    }

    readonly List<PoolItem> items = new List<PoolItem>();

    #region Event Handling

    void OnEnable()
    {
        var bus = EventBus.Instance;
        if (bus == null)
            return;

        bus.OnGameplayStarted += OnGameplayStarted;
    }

    void OnDisable()
    {
        var bus = EventBus.Instance;
        if (bus == null)
            return;

        bus.OnGameplayStarted -= OnGameplayStarted;
    }

    #endregion

	void Start () {
        Init();
    }

    void Init()
    {
        var cell = GetComponent<WorldCell>();
        if (cell == null)
            return;

        var level = Level.current;
        if (level == null)
            return;

        var conf = level.CurrentLevelConfig;
        if (conf == null)
            return;

        var prefabs = new List<GameObject>();

        prefabs.AddRange(conf.enemySpawns.@set.Where(x => x.val != null).Select(x => x.val.gameObject));
        prefabs.AddRange(conf.bossChances.@set.Where(x => x.val != null).Select(x => x.val.gameObject));
        prefabs.AddRange(conf.chestSpawn.@set.Where(x => x.val != null).Select(x => x.val.Tier.Prefab.gameObject));
        prefabs.AddRange(CrewConfig.GetInstance().AllCrewList.Where(x => x.ingameObject != null).Select(x => x.ingameObject.gameObject));
        prefabs.Add(MermandoConfig.GetInstance().ingameObject.gameObject);

        // Grouping by the prefab object collapses duplicates, so a prefab listed in several spawn
        // sets gets only one pre-made copy.
        var grouped = prefabs.GroupBy(x => x);

        foreach (var g in grouped)
        {
            var item = AddNewItem(g.Key);
            StartCoroutine(DeactivateCR(item.go));
        }
    }

    void OnGameplayStarted()
    {
        AddStaticPropsFromCurrentLevel();
    }

    void AddStaticPropsFromCurrentLevel()
    {
        var allStaticProps = Level.current.WorldCell.AllProps;

        var grouped = allStaticProps.GroupBy(x => x);

        foreach (var g in grouped)
        {
            var item = AddNewItem(g.Key);
            StartCoroutine(DeactivateCR(item.go));
        }
    }

    IEnumerator DeactivateCR(GameObject go)
    {
        if (go == null)
            yield break;

        // Deactivated one frame later so the new instance's Awake and Start run before it is
        // hidden, unless Get has handed it out in the meantime.
        yield return null;

        if (!items.Exists(x => x.active && x.go == go))
            go.SetActive(false);
    }

    public GameObject Get(GameObject prefab)
    {
        // Reuses the first idle copy whose prefab ID matches, otherwise grows the pool; nothing in
        // this class removes items, so the pool never shrinks.
        var item = items.Find(x => !x.active && x.prefabId == prefab.GetInstanceID()) ?? AddNewItem(prefab);

        item.go.SetActive(true);
        // Lets components on the reused instance reset themselves, and DontRequireReceiver
        // prevents an error when none handles ResetAll.
        item.go.SendMessage("ResetAll", SendMessageOptions.DontRequireReceiver);
        item.active = true;

        return item.go;
    }

    public void Release(GameObject go)
    {
        // Only handed-out objects match, so releasing an unknown object, or releasing one twice,
        // does nothing.
        var item = items.Find(x => x.active && x.go == go);

        if (item != null)
        {
            item.active = false;
            go.SetActive(false);
        }
    }

    PoolItem AddNewItem(GameObject prefab)
    {
        var go = Instantiate(prefab);

        // The pool flag starts false while the GameObject keeps whatever active state Instantiate
        // gave it, until DeactivateCR or Get sets it.
        var item = new PoolItem { prefabId = prefab.GetInstanceID(), go = go, active = false };

        items.Add(item);

        return item;
    }
}
