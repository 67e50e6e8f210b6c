using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using Torrobex.Game;

/// <summary>
/// The game's helpers: number and text formatting, facing and tweening of ships, camera shake,
/// spawning of skill objects, and the server chosen at start.
/// </summary>
public static class HSUtil
{
	static readonly string[] bigSuffixes = { "", "K", "M", "B", "T" };

	//_____________________________________________________________________________________________
	/// <summary>
	/// At most two decimals, and thousands shortened with a suffix: 25 gives "25", 0.25 gives
	/// "0.25", 1500 gives "1.5K", 2340000 gives "2.34M".
	/// </summary>
	public static string BigDoubleToStr(double value)
	{
		int suffix = 0;
		while (Math.Abs(value) >= 1000 && suffix < bigSuffixes.Length - 1)
		{
			value /= 1000;
			suffix++;
		}
		return value.ToString("0.##") + bigSuffixes[suffix];
	}

	/// <summary>
	/// Common shows one star, Uncommon two, Rare three, Legendary four.
	/// </summary>
	public static int RarityToStarCount(Rarity rarity)
	{
		return (int)rarity + 1;
	}

	/// <summary>
	/// Keeps or drops an optional section of a text, written as {key}...{/key}: kept, only its
	/// markers go; dropped, the whole section goes.
	/// </summary>
	public static string FilterString(string text, string key, bool keep)
	{
		string pattern = "\\{" + Regex.Escape(key) + "\\}(.*?)\\{/" + Regex.Escape(key) + "\\}";
		return Regex.Replace(text, pattern, keep ? "$1" : "", RegexOptions.Singleline);
	}

	//_____________________________________________________________________________________________
	/// <summary>
	/// Which side of the ship the target is on, as the number of a Cannon.Side: Right or Left.
	/// </summary>
	public static int GetFacingSide(Transform ship, Vector3 target)
	{
		return ship.InverseTransformPoint(target).x > 0 ? (int)Cannon.Side.Right : (int)Cannon.Side.Left;
	}

	/// <summary>
	/// A point to look at that turns the ship broadside to the enemy, the way that needs the
	/// smaller turn.
	/// </summary>
	public static Vector3 GetSideLookAt(Transform ship, Vector3 enemyPos)
	{
		Vector3 toEnemy = enemyPos - ship.position;
		toEnemy.y = 0;
		Vector3 side = Vector3.Cross(Vector3.up, toEnemy);
		if (Vector3.Dot(side, ship.forward) < 0)
			side = -side;
		return ship.position + side;
	}

	/// <summary>
	/// Turns the transform to face the point on the horizontal plane, at speed degrees a second.
	/// </summary>
	public static Tween DoLookAt(Transform tr, Vector3 lookAt, float speed)
	{
		Vector3 dir = lookAt - tr.position;
		dir.y = 0;
		Quaternion target = dir == Vector3.zero ? tr.rotation : Quaternion.LookRotation(dir);
		float duration = speed > 0 ? Quaternion.Angle(tr.rotation, target) / speed : 0f;
		return tr.DORotate(target.eulerAngles, duration);
	}

	/// <summary>
	/// Moves the transform to the point at speed units a second.
	/// </summary>
	public static Tween DoMove(Transform tr, Vector3 dest, float speed)
	{
		float duration = speed > 0 ? Vector3.Distance(tr.position, dest) / speed : 0f;
		return tr.DOMove(dest, duration);
	}

	/// <summary>
	/// Shakes the main camera around where it stands, strength units at first, fading out over
	/// duration seconds.
	/// </summary>
	public static void ShakeMainCamera(float strength, float duration)
	{
		Camera cam = Camera.main;
		if (cam == null)
			return;

		Transform tr = cam.transform;
		Vector3 origin = tr.localPosition;
		DOTween.To(x =>
		{
			Vector2 offset = UnityEngine.Random.insideUnitCircle * strength * (1f - x);
			tr.localPosition = origin + new Vector3(offset.x, offset.y, 0f);
		}, 0f, 1f, duration).OnComplete(() => tr.localPosition = origin);
	}

	//_____________________________________________________________________________________________
	/// <summary>
	/// A point is on water when it lies on the ships' navigation mesh.
	/// </summary>
	public static bool IsOnWater(Vector3 position)
	{
		NavMeshHit hit;
		return NavMesh.SamplePosition(position, out hit, 0.5f, NavMesh.AllAreas);
	}

	/// <summary>
	/// Makes a copy of the prefab at the position; a SkillSpawned on it gets the skill.
	/// </summary>
	public static GameObject SpawnObject(GameObject prefab, Vector3 position, IngameSkill skill)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab);
		go.transform.position = position;

		SkillSpawned spawned = go.GetComponent<SkillSpawned>();
		if (spawned != null)
			spawned.Skill = skill;

		return go;
	}

	/// <summary>
	/// The player ship's perks; null outside a level.
	/// </summary>
	public static PerksSystem GetPlayerPerksSystem()
	{
		Level level = Level.current;
		if (level == null || level.TheShip == null || level.TheShip.Actor == null)
			return null;
		return level.TheShip.Actor.PerksSystem;
	}

	/// <summary>
	/// The server named on the command line as "-server name" (development, staging or
	/// production); null when none is given.
	/// </summary>
	public static string GetServer()
	{
		string[] args = Environment.GetCommandLineArgs();
		for (int i = 0; i < args.Length - 1; i++)
		{
			if (args[i] == "-server")
				return args[i + 1];
		}
		return null;
	}
}
