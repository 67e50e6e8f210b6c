using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs in edit mode so waypoint caches are invalidated while the path is being edited.
/// </summary>
[ExecuteInEditMode]
public class WaypointPath : MonoBehaviour
{
    public bool fixedY = true;
    public bool drawInPlayMode = true;
    public List<Waypoint> waypoints = new List<Waypoint>();

    private void Start()
    {
        SetDirty();
    }

    // Gets a waypoint, cycling if the list is out of bounds
    public Waypoint GetWaypoint(int idx, bool cycle = false)
    {
        Waypoint wp = null;

        if (cycle)
        {
            // With an empty list this divides by zero; negative indices stay negative and return
            // null.
            idx = idx % waypoints.Count;
        }

        if (idx >= 0 && idx < waypoints.Count)
        {
            wp = waypoints[idx];
        }

        return wp;
    }

    public Waypoint GetNext(Waypoint wp, bool cycle = false)
    {
        Waypoint result = null;

        // No waypoint passed, return first
        if (wp == null)
        {
            return GetWaypoint(0);
        }

        int idx = waypoints.IndexOf(wp);

        if (idx != -1)
        {
            // With cycle set, the last waypoint's next is the first.
            result = GetWaypoint(idx + 1, cycle);
        }

        return result;
    }

    public Waypoint GetNearest(Vector3 pos)
    {
        Waypoint nearest = null;
        float minDist = float.MaxValue;
        foreach (var wp in waypoints)
        {
            var dist = Vector3.Distance(pos, wp.Position);
            if (dist < minDist)
            {
                minDist = dist;
                nearest = wp;
            }
        }

        // Returns null for an empty path.
        return nearest;
    }

    public float ForwardDistance(Waypoint from, Waypoint to)
    {
        float result = 0;

        if (from == to)
        {
            return result;
        }

        if (from == null || to == null)
        {
            return result;
        }

        if (!waypoints.Contains(from) || !waypoints.Contains(to))
        {
            return result;
        }

        // When the target lies behind, the distance wraps past the last waypoint.
        if (to.PathDistance >= from.PathDistance)
        {
            result = to.PathDistance - from.PathDistance;
        }
        else
        {
            // The loop's length runs on from the last waypoint back to the first, in local space as
            // PathDistance is. Example: loop length 10, from at 7, to at 2 gives 10 - 7 + 2.
            Waypoint last = waypoints.Last();
            float loopLength = last.PathDistance + Vector3.Distance(transform.InverseTransformPoint(last.Position), transform.InverseTransformPoint(waypoints[0].Position));
            result = loopLength - from.PathDistance + to.PathDistance;
        }

        return result;
    }

    public float ShortestDistance(Waypoint wp1, Waypoint wp2)
    {
        return Mathf.Min(ForwardDistance(wp1, wp2), ForwardDistance(wp2, wp1));
    }

    public void AddPoint()
    {
        // On an empty list this passes -1, which inserts the first point at the path's own
        // position.
        InsertPoint(waypoints.Count - 1);
    }

    // Inserts a point between the provided index, and the index after it
    // If that index is out of bounds, it adds the point after the last index
    public void InsertPoint(int idx)
    {
        if (idx < -1 || idx > waypoints.Count - 1)
        {
            return;
        }

        Waypoint before = GetWaypoint(idx);
        Waypoint after = GetWaypoint(idx + 1);

        Waypoint point = new Waypoint { parentPath = this, Position = transform.position };

        if (before != null && after != null)
        {
            // A point inserted between two existing ones sits at their midpoint.
            point.Position = before.Position + 0.5f * (after.Position - before.Position);
        }
        else if (before != null)
        {
            // The waypoint will be 5 units in front of the last one
            point.Position = before.Position + (Vector3.right * 5f);
        }

        if (idx >= waypoints.Count - 1)
        {
            waypoints.Add(point);
        }
        else
        {
            waypoints.Insert(idx + 1, point);
        }

        // Indices shift after insertion, so every cached path distance and angle must be rebuilt.
        SetDirty();
    }

    public void DeletePoint(int idx)
    {
        if (idx >= 0 && idx < waypoints.Count)
        {
            waypoints.RemoveAt(idx);
        }

        SetDirty();
    }

    public void Clear()
    {
        waypoints.Clear();
    }

    public void SetDirty()
    {
        foreach (var waypoint in waypoints)
        {
            waypoint.SetDirty();
        }
    }

    private void OnRenderObject()
    {
    }
}
