/*
 * Sets up the ship for play. It builds the in-game skill list, with the automatic skill first and
 * then each owned skill with any charges carried over, places the ship at a cell's first waypoint,
 * and pushes its light settings to the camera's shader parameters every frame. Event-bus handlers
 * rebuild the skills on level-up, store the charges of each used skill by skill line so a rebuild
 * keeps them, and on a boss summon reset cooldowns, refill HP and change the speed. A coroutine
 * keeps a trail of past positions that GetRespawnPosition searches for a point far enough back.
 */
using Torrobex;
using Torrobex.Game;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

public class Ship : MonoBehaviour
{
	[SerializeField] private Transform lightPos = null;
	[SerializeField] public GameObject reviveVfxPrefab;
	[SerializeField] public float reviveVfxDuration;

    PathMover pathMover;
    ActorBehaviour behaviour;
    Actor actor;
	WorldCell currentCell = null;
	ShipCamera shipCamera = null;
	ShaderParameters shaderParams;

	[SerializeField] private float respawnDistance = 50;

	/// <summary>
	/// The trail holds at most 20 points, each added only when the ship is more than 5 units from
	/// the previous point.
	/// </summary>
	const int historyLength = 20;
	const float distanceStep = 5;
	readonly List<Vector3> positionHistory = new List<Vector3>();
	/// <summary>
	/// Keyed by skill line rather than by skill object, so InitSkills can find the charges again
	/// for the newly generated skills of the same line.
	/// </summary>
	readonly Dictionary<SkillLineInfo, List<SkillCharge>> chargesPerLine = new Dictionary<SkillLineInfo, List<SkillCharge>>();

	[Range(0f,1f)]
	public float lightIntencity = 1.0f;

	public Color lightColor = Color.white;

	public float lightDistance = 10f;

    public ActorBehaviour Behaviour
    {
        get { return behaviour; }
    }

    public Actor Actor
	{
		get { return actor; }
	}

	public WorldCell CurrentCell
	{
		get { return currentCell; }
	}

	public float Speed
    {
        set
        {
            pathMover.SetFullSpeed(value);
        }
    }

    void Awake()
	{
		shipCamera = Camera.main.GetComponent<ShipCamera>();
		shaderParams = Camera.main.GetComponent<ShaderParameters>();

		actor = GetComponent<Actor>();

        behaviour = GetComponent<ActorBehaviour>();
        pathMover = GetComponent<PathMover>();
	}

	void Start()
	{
		InitSkills();
		StartCoroutine(PositionHistoryCR());
	}

	void OnEnable()
	{
		EventBus bus = EventBus.Instance;
		if (bus == null)
			return;
		
        bus.OnPlayerLevelUp += OnPlayerLevelUp;
        bus.OnBossSummoned += OnBossSummoned;
        bus.OnPlayerSkillUsed += OnPlayerSkillUsed;
	}

	void OnDisable()
	{
		EventBus bus = EventBus.Instance;
		if (bus == null)
			return;

        bus.OnPlayerLevelUp -= OnPlayerLevelUp;
        bus.OnBossSummoned -= OnBossSummoned;
        bus.OnPlayerSkillUsed -= OnPlayerSkillUsed;
	}

	void OnPlayerSkillUsed(IngameSkill skill)
	{
		if (skill == null)
			return;

		SkillLineInfo line = SkillLinesConfig.GetInstance().GetLineInfoForSkill(skill.Config);
		if (line == null)
			return;
		// A later use of a skill in the same line overwrites the stored charges.
		chargesPerLine[line] = skill.Charges;
	}

	public void InitSkills()
	{
		if (actor == null)
			return;
		PlayerData pd = PlayerData.Instance;
		if (pd == null)
			return;
		PlayerSkills skills = pd.skills;
		if (skills == null)
			return;

		// The auto skill always goes first, generated with true, where owned skills pass false.
		List<IngameSkill> ingameSkills = new List<IngameSkill>()
		{
			{ SkillLinesConfig.GetInstance().autoSkill.GenerateIngame(actor, true) }
		};
		for (int i = 0; i < skills.skills.Count; i++)
		{
			PlayerSkill skill = skills.skills[i];
			if (skill == null)
				continue;
			if (skill.Info == null)
				continue;
			
			IngameSkill ingameSkill = skill.Info.GenerateIngame(actor, false);

			List<SkillCharge> charges = null;
			SkillLineInfo line = SkillLinesConfig.GetInstance().GetLineInfoForSkill(skill.Info);
			if (line != null)
			{
				// A line with no stored charges leaves charges null, and that skill starts without
				// applied uses.
				chargesPerLine.TryGetValue(line, out charges);
			}
			
			if (charges != null)
			{
				ingameSkill.ApplyUsedTimes(charges);
			}

			ingameSkills.Add(ingameSkill);
		}
		
		actor.InitSkills(ingameSkills);
		UIBase.current.InitSkills(ingameSkills);
	}

	public void StartCell(WorldCell cell)
	{
		if (cell == null)
			return;
		if (behaviour == null)
			return;

		behaviour.Reset();

		WaypointPath path = cell.ShipPath;
		if (path != null && path.waypoints.Count > 0)
		{
			// Moves the ship to the path's first waypoint before the behaviour is given the path.
			transform.position = path.GetWaypoint(0).Position;
			behaviour.SetPath(path);
		}
		if (shipCamera != null)
		{
			shipCamera.ForceEndFly();
		}

		currentCell = cell;
	}

	void Update()
	{
		if (shaderParams != null)
		{
			shaderParams.ShipLightPos = lightPos.position;
			shaderParams.ShipLightColor = lightColor;
			shaderParams.ShipLightIntensity = lightIntencity;
			shaderParams.ShipLightDistance = lightDistance;
		}
	}

	public void DisableAI()
	{
        if (behaviour != null)
        {
            behaviour.Stop();
            behaviour.StopFSM();
        }
        if (pathMover != null)
        {
            pathMover.enabled = false;
        }
	}

	private void OnPlayerLevelUp()
	{
		InitSkills();
	}

    void OnBossSummoned()
    {
        if (actor == null)
            return;
        actor.ResetAllSkillCooldown();
        actor.RefillHP();
        // Goes through the Speed setter, which sets the path mover's full speed.
        Speed = GlobalConfig.GetInstance().shipBossSpeed;
    }

	private IEnumerator PositionHistoryCR()
	{
		// The first sample is taken half a second after Start and then every half second.
		yield return new WaitForSeconds(0.5f);
		while (true)
		{
			if (positionHistory == null)
				break;
			
			if (positionHistory.Count > 0)
			{
				// A point is added only after the ship has moved more than distanceStep since the
				// last one, so standing still adds nothing.
				if (Vector3.Distance(positionHistory.Last(), transform.position) > distanceStep)
				{
					positionHistory.Add(transform.position);
				}
			}
			else
			{
				positionHistory.Add(transform.position);
			}

			// At most one point is added per pass, so removing the single oldest point keeps the
			// list at historyLength.
			if (positionHistory.Count > historyLength)
			{
				positionHistory.RemoveAt(0);
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Walks the trail from oldest to newest, keeping the point farthest from the ship, and stops
	/// at the first one beyond respawnDistance. With respawnDistance 50 and points 80, 60 and 30
	/// units away, 80 is returned at once; with an empty trail the current position is returned.
	/// </summary>
	public Vector3 GetRespawnPosition()
	{
		Vector3 result = transform.position;
		float maxDist = 0;
		foreach (var pos in positionHistory)
		{
			float dist = Vector3.Distance(transform.position, pos);
			if (dist > maxDist)
			{
				maxDist = dist;
				result = pos;
			}

			if (maxDist > respawnDistance)
				break;
		}
		return result;
	}
}
