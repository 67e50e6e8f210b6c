/*
 * Lays out an island from tile prefabs, using a grid of corner points kept in local space, and
 * runs in the editor as well. World positions are snapped to the nearest corner before a corner is
 * added or removed, and each change calls Rebuild. Rebuild destroys the old clones, counts the set
 * corners of every grid cell, places the prefab for that count and turns it in quarter turns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class IslandConstructor : MonoBehaviour
{
	[Serializable]
	struct IntPoint
	{
		public int x;
		public int y;
		
	}

	[NonSerialized]
	public bool editMode = false;

	[SerializeField]
	public IslandConfig config;
	
	[SerializeField]
	public Material material;

	[SerializeField]
	private List<IntPoint> cornerPoints = new List<IntPoint>() ;

	const float cellSize = 2f;

	class ShorePoint
	{
		public IntPoint point;
		public IntPoint parentCorner;
	}

	class ShoreLine
	{
		public List<ShorePoint> points;
	}

	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;

	private void Awake()
	{
		meshFilter = GetComponent<MeshFilter>();
		meshRenderer = GetComponent<MeshRenderer>();
	}
		
	public Vector3 SnapPointToWorld(Vector3 rawPoint)
	{
		Vector3 localPoint = transform.InverseTransformPoint(rawPoint);
		IntPoint cellPoint = SnapPoint(localPoint);
        return transform.TransformPoint(CornerToPos(cellPoint.x, cellPoint.y));
	}	

	public void AddPoint(Vector3 point)
	{
		Vector3 localPoint = transform.InverseTransformPoint(point);
		IntPoint cellPoint = SnapPoint(localPoint);
		AddPoint(cellPoint.x, cellPoint.y);
	}
		
	public void DeletePoint(Vector3 point)
	{
		Vector3 localPoint = transform.InverseTransformPoint(point);
		IntPoint cellPoint = SnapPoint(localPoint);
		DeletePoint(cellPoint.x, cellPoint.y);
	}

    private void AddPoint(int x, int y)
    {
		// A corner that is already present is ignored, so the list never holds duplicates and no
		// rebuild happens.
		if (HasCornerPoint(x, y))
		{
			return;
		}
		
		IntPoint newPoint = new IntPoint();
		newPoint.x = x;
		newPoint.y = y;

		cornerPoints.Add(newPoint);
		Rebuild();
    }

	private void DeletePoint(int x, int y)
	{
		cornerPoints.RemoveAll(p => p.x == x && p.y == y);
		Rebuild();
	}


	public void Rebuild()
	{
		// Without config there are no prefabs, and the old clones are left in place.
		if (config == null)
		{
			return;
		}
		ClearClones();

		int minX = GetMinX();
        int maxX = GetMaxX();
        int minY = GetMinY();
        int maxY = GetMaxY();
		// Cell (i,j) spans corners i..i+1 and j..j+1, so starting one below the minimum reaches
		// cells touching the lowest corners; with no points the range is -1..0 and nothing spawns.
		for (int i = minX-1; i <= maxX;i++)
		{
			for (int j = minY-1; j <= maxY;j++)
			{
				CornersInfo(i,j,out int count, out int rotation, out bool diagonal);
				if (count == 0)
				{
					continue;
				}
				GameObject go = Instantiate<GameObject>(config.piecePrefabs[count - 1]);
				go.transform.SetParent(transform,false);
				go.transform.localPosition = CellToPos(i,j);
				go.transform.Rotate(Vector3.up *  -90 * rotation);
				Torrobex.Game.Util.SetStaticRecursively(go,true);

				// The diagonal case was counted as one corner, so a second copy turned another 180
				// degrees covers the opposite corner.
				if (diagonal)
				{
					go = Instantiate<GameObject>(config.piecePrefabs[count - 1]);
					go.transform.SetParent(transform,false);
					go.transform.localPosition = CellToPos(i,j);
					go.transform.Rotate(Vector3.up, -90f * rotation + 180f);
					Torrobex.Game.Util.SetStaticRecursively(go,true);
				}

			}
		}		
	}

	private IntPoint SnapPoint(Vector3 localPos)
	{
		// Adding half a cell with the coordinate's sign and then truncating rounds to the nearest
		// corner: 3.1 gives 4.1/2 = 2.05, so 2; -3.1 gives -2.05, so -2.
		int ipX = (int)((localPos.x + Mathf.Sign(localPos.x) * cellSize * 0.5f)/cellSize);
		int ipY = (int)((localPos.z + Mathf.Sign(localPos.z) * cellSize * 0.5f)/cellSize);													
		return new IntPoint { x = ipX ,y = ipY};
	}

	private Vector3 CornerToPos(int x,int y)
	{
		return new Vector3(x * cellSize,0,y * cellSize);
	}

	private Vector3 CellToPos(int x,int y)
	{
		// The added 1 is half of cellSize, which centres the piece in the cell whose lower corner
		// is (x, y).
		return new Vector3(x * cellSize + 1,0,y * cellSize + 1);
	}



    public void ClearClones()
    {
		Torrobex.Game.Util.DestroyAllChildrenClones(gameObject);
    }

    public void ClearAll()
    {
        ClearClones();
		cornerPoints.Clear();
    }

    private void CornersInfo(int cellX,int cellY,out int cornersCount,out int rotation,out bool diagonal)
    {
        cornersCount = 0;

		bool b00 = HasCornerPoint(cellX,cellY);
		bool b01 = HasCornerPoint(cellX+1,cellY);
		bool b11 = HasCornerPoint(cellX+1,cellY+1);
		bool b10 = HasCornerPoint(cellX,cellY+1);
		Vector2 rVector = default(Vector2);

		
		// Exactly two opposite corners form a diagonal, and one of them is dropped below so the
		// piece is built for a single corner.
		bool db1 = b00 && b11 && !b10 && !b01;
		bool db2 = b10 && b01 && !b00 && !b11;


		diagonal = db1 || db2;

		if (db1)
		{
			b11 = false;
		}

		if (db2)
		{
			b01 = false;
		}
		
		

        if (b00)
        {
            cornersCount++;
			// Each set corner adds a vector pointing from that corner toward the cell centre, and
			// their sum sets the turn.
			rVector += new Vector2(1,1);
        }

        if (b01)
        {       
            cornersCount++;
			rVector += new Vector2(-1,1);
        }

        if (b10)
        {
            cornersCount++;
			rVector += new Vector2(1,-1);
        }

        if (b11)
        {
            cornersCount++;
			rVector += new Vector2(-1,-1);
        }
		
		// Subtracting one degree keeps exact quarter angles in the lower quarter: 90 becomes 89
		// and gives rotation 0, while 0 wraps to 359 and gives rotation 3.
		float angle = rVector.Angle360() - 1;
		if (angle < 0)
		{
			angle += 360;
		}
		rotation = (int)(angle / 90);
    }

	private bool HasCornerPoint(int x,int y)
	{
        return cornerPoints.Any(p => p.x == x && p.y == y);
	}

	private int GetMaxX()
	{
		if (cornerPoints.Count == 0)
		{
			return 0;
		}
		
		return cornerPoints.Max(p => p.x);
	}

	private int GetMinX()
	{
		if (cornerPoints.Count == 0)
		{
			return 0;
		}
		
		return cornerPoints.Min(p => p.x);
	}

	private int GetMaxY()
	{
		if (cornerPoints.Count == 0)
		{
			return 0;
		}
		
		return cornerPoints.Max(p => p.y);
	}

	private int GetMinY()
	{
		if (cornerPoints.Count == 0)
		{
			return 0;
		}
		
		return cornerPoints.Min(p => p.y);
	}
}
