using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One sea area of a level: the ship's path through it, its port and its spawn points. Scenery
/// points spawn the prop listed for them here.
/// </summary>
public class WorldCell : MonoBehaviour
{
	[Serializable]
	public class Prop
	{
		public SpawnPoint point;
		public GameObject prefab;
	}

	[SerializeField]
	private WaypointPath shipPath = null;
	[SerializeField]
	private Transform portNode = null;
	[SerializeField]
	private List<Prop> props = new List<Prop>();

	public WaypointPath ShipPath
	{
		get { return shipPath; }
	}

	public Transform PortNode
	{
		get { return portNode; }
	}

	/// <summary>
	/// Every prop prefab of the cell, once per scenery point, so a prefab can appear more than
	/// once.
	/// </summary>
	public List<GameObject> AllProps
	{
		get { return props.ConvertAll(x => x.prefab); }
	}

	/// <summary>
	/// The prop prefab for a scenery point, or null when none is listed.
	/// </summary>
	public GameObject GetProp(SpawnPoint point)
	{
		Prop prop = props.Find(x => x.point == point);
		return prop != null ? prop.prefab : null;
	}
}
