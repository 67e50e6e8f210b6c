/*
 * A serialized waypoint whose position is stored in its parent WaypointPath's local space. Its
 * derived values are cached until SetDirty marks them stale: world position, distance along the
 * path, turn distance and maximum corner radius. Each getter rebuilds the cache on first use after
 * that. The calculations reach neighbouring waypoints through parentPath, so points must be marked
 * dirty whenever any point moves or the list changes.
 */
using UnityEngine;

[System.Serializable]
public class Waypoint
{
    public WaypointPath parentPath;
    public float radius;

    [SerializeField]
    private Vector3 localPosition;
    /// <summary>
    /// Starts dirty so the first read computes the cache. While parentPath is null, RecalcCached
    /// leaves it dirty and the getters return defaults.
    /// </summary>
    private bool isDirty = true;
    private Vector3 cachedWorldPosition;
    private float cachedTurnDistance;
    private float cachedMaxRadius;
    private float cachedPathDistance;

    public Vector3 Position
    {
        get
        {
            if (isDirty)
            {
                RecalcCached();
            }

            return cachedWorldPosition;
        }
        set
        {
            // The setter converts to local space but does not mark the cache stale, so Position
            // keeps returning the old world point until SetDirty is called.
            localPosition = parentPath.transform.InverseTransformPoint(value);
        }
    }

    public float PathDistance
    {
        get
        {
            if (isDirty)
            {
                RecalcCached();
            }

            return cachedPathDistance;
        }
    }

    public float GetTurnDistance()
    {
        if (isDirty)
        {
            RecalcCached();
        }

        return cachedTurnDistance;
    }

    public float GetMaxRadius()
    {
        if (isDirty)
        {
            RecalcCached();
        }

        return cachedMaxRadius;
    }

    private void RecalcCached()
    {
        if (parentPath == null)
        {
            return;
        }

        isDirty = false;

        // Max radius and path distance read the previous waypoint's cached values, so rebuilding
        // one point can rebuild each dirty point before it.
        CalcMaxRadius();
        CalcTurnDistance();

        cachedWorldPosition = parentPath.transform.TransformPoint(localPosition);

        CalcPathDistance();
    }

    private void CalcPathDistance()
    {
        var prevWp = parentPath.GetWaypoint(parentPath.waypoints.IndexOf(this) - 1);

        if (prevWp == null)
        {
            cachedPathDistance = 0f;
            return;
        }

        // Cumulative length from the first waypoint, measured in local space, on the previous
        // waypoint's distance rebuilt if dirty; the first waypoint has 0.
        cachedPathDistance = prevWp.PathDistance + Vector3.Distance(prevWp.localPosition, localPosition);
    }

    private void CalcMaxRadius()
    {
        if (parentPath == null)
        {
            return;
        }

        if (parentPath.waypoints.Count == 0)
        {
            return;
        }

        var index = parentPath.waypoints.IndexOf(this);

        var prevWp = parentPath.GetWaypoint(index - 1);

        if (prevWp == null)
        {
            return;
        }

        var nextWp = parentPath.GetWaypoint(index + 1);

        if (nextWp == null)
        {
            return;
        }

        float turnAngle = GetTurnAngle();

        // If the path does a 90 degree right angle turn, there is no max radius possible that won't cut through the previous or next waypoint
        if (Mathf.Approximately(turnAngle, 90f))
        {
            cachedMaxRadius = 0;
            return;
        }

        // The leg from the previous waypoint is shortened by the length that waypoint's own turn
        // uses. The smaller of that and the distance to the next waypoint bounds the radius.
        float prevTurnDistance = prevWp.GetTurnDistance();

        float d;
        Vector3 prevToHere;

        prevToHere = localPosition - prevWp.localPosition;

        d = Mathf.Min(prevToHere.magnitude - prevTurnDistance, (localPosition - nextWp.localPosition).magnitude);


        // Worked example: turnAngle 120 with d 4 gives 4 × tan 60° ≈ 6.93.
        cachedMaxRadius = d * Mathf.Tan(Mathf.Deg2Rad * turnAngle / 2f);
    }

    private void CalcTurnDistance()
    {
        float turnAngle = GetTurnAngle();

        // An angle of 0 would divide by tan 0. Both 0 and 90 give a turn distance of 0.
        if (Mathf.Approximately(turnAngle, 0) || Mathf.Approximately(turnAngle, 90f))
        {
            cachedTurnDistance = 0;
            return;
        }

        // Distance from the corner to where an arc of this radius meets the legs. For example,
        // radius 2 at 60 degrees gives 2 / tan 30° ≈ 3.46, and a near-straight run near 180 gives
        // almost 0.
        cachedTurnDistance = radius / Mathf.Tan(Mathf.Deg2Rad * turnAngle / 2f);
    }

    public float GetTurnAngle()
    {
        float result = 0;

        if (parentPath == null)
        {
            return result;
        }

        if (parentPath.waypoints.Count == 0)
        {
            return result;
        }

        var index = parentPath.waypoints.IndexOf(this);

        var prevWp = parentPath.GetWaypoint(index - 1);

        if (prevWp == null)
        {
            return result;
        }

        var nextWp = parentPath.GetWaypoint(index + 1);

        if (nextWp == null)
        {
            return result;
        }

        // Angle between the legs pointing back to each neighbour, so a straight line gives 180 and
        // a sharper turn gives a smaller angle. The first and last waypoints return 0.
        result = Vector3.Angle(localPosition - prevWp.localPosition, localPosition - nextWp.localPosition);

        return result;
    }

    public Vector3 GetDirection()
    {
        Vector3 result = Vector3.zero;

        if (parentPath == null)
        {
            return result;
        }

        if (parentPath.waypoints.Count == 0)
        {
            return result;
        }

        var index = parentPath.waypoints.IndexOf(this);

        var prevWp = parentPath.GetWaypoint(index - 1);

        if (prevWp == null)
        {
            return result;
        }

        // World-space vector from the previous waypoint, not normalized, so its length is the leg
        // length. The first waypoint returns zero.
        result = Position - prevWp.Position;

        return result;
    }

    public void SetDirty()
    {
        isDirty = true;
    }
}
