// Replacement for the A* pathfinding library's Seeker: makes paths for its unit and has the active
// AstarPath search them; the callback comes once per request, also for a path that fails.
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour
{
    public ABPath GetNewPath(Vector3 start, Vector3 end)
    {
        return ABPath.Construct(start, end);
    }

    /// <summary>Queues the path on the active AstarPath, which searches it and calls back on its next update.</summary>
    public Path StartPath(Path p, OnPathDelegate callback, int graphMask)
    {
        if (AstarPath.active == null)
        {
            // No AstarPath object in the scene.
            p.Fail();
            if (callback != null)
            {
                callback(p);
            }
        }
        else
        {
            AstarPath.active.Queue(p, callback);
        }
        return p;
    }

    /// <summary>Paths are not pooled here, so there is no claim to drop.</summary>
    public void ReleaseClaimedPath()
    {
    }
}
