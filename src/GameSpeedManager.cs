using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Controls the speed of the game.
/// </summary>
public class GameSpeedManager : MonoBehaviour
{
    /// <summary>
    /// Captured in Awake, so they hold the values from before this manager first changed them.
    /// </summary>
    private float OriginalFixedDeltaTime;
    private int OriginalTargetFrameRate;

    /// <summary>
    /// Counts the path callbacks that are still pending.
    /// </summary>
    public int PathCallbackCount = 0;

    /// <summary>
    /// Creates the game speed manager object.
    /// </summary>
    /// <returns>The game speed manager object.</returns>
    private static GameObject CreateGameSpeedManager()
    {
        GameObject result = new GameObject();
        result.name = "GameSpeedManager";
        result.AddComponent<GameSpeedManager>();
        return result;
    }

    /// <summary>
    /// Since this is a manager we can do a singleton form.
    /// </summary>
    private static GameObject _Instance = null;

    /// <summary>
    /// Gets the singleton instance.
    /// </summary>
    public static GameObject InstanceObject
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = GameObject.Find("GameSpeedManager");
                if (_Instance == null)
                {
                    _Instance = CreateGameSpeedManager();
                }
            }

            return _Instance;
        }
    }

    /// <summary>
    /// Gets the singleton instance.
    /// </summary>
    public static GameSpeedManager Instance
    {
        get
        {
            return InstanceObject.GetComponent<GameSpeedManager>();
        }
    }

    /// <summary>
    /// Requests that the game go in highest speed mode.
    /// </summary>
    public bool SuperSpeed
    {
        get
        {
            GameManager manager = GameManager.Instance;
            // Super speed applies only to sandbox runs whose option is on, never to campaign
            // battles.
            return manager.PlayState == PlayState.Sandbox &&
                manager.SandboxSuperSpeed;
        }
    }

    /// <summary>
    /// Allows for wrapping a pathfinder callback with
    /// one that takes the currenctly queued parallel
    /// callbacks into account.
    /// </summary>
    /// <param name="callback">The callback function which fires for all path requests.</param>
    /// <returns>Returns the new wrapped path pathfinder callback.</returns>
    public OnPathDelegate WrapPathCallback(OnPathDelegate callback)
    {
        // Each finished path lowers the pending count, and when the last pending path finishes the
        // game speeds up again.
        return new OnPathDelegate((Pathfinding.Path p) =>
        {
            PathCallbackCount--;
            if (PathCallbackCount == 0 && SuperSpeed)
            {
                SetSuperSpeed();
            }
            callback(p);
        });
    }

    /// <summary>
    /// Starts the path pathfinding from the seeker just like the
    /// version that comes from Seeker, but this version uses
    /// the wrapped callback.
    /// </summary>
    /// <param name="seeker"></param>
    /// <param name="path"></param>
    /// <param name="callback"></param>
    public void StartPath(Seeker seeker, Pathfinding.Path path,
        OnPathDelegate callback)
    {
        if (SuperSpeed)
        {
            // The count rises before the request is started, so a callback that runs at once
            // cannot push it below zero.
            PathCallbackCount++;
            seeker.StartPath(path, WrapPathCallback(callback), -1);
            // Normal speed is kept while any path is pending, so units move only after their paths
            // are found.
            if (PathCallbackCount > 0)
            {
                SetOriginalSpeed();
            }
        }
        else
        {
            seeker.StartPath(path, callback, -1);
        }
    }

    /// <summary>
    /// Returns the game equivalent of setting the speed
    /// to a high value.
    /// </summary>
    private void SetSuperSpeed()
    {
        // A low frame cap combined with a tenfold time scale pushes simulation time ahead faster
        // than rendering.
        Application.targetFrameRate = 3;
        Time.timeScale = 10.0f;
    }

    /// <summary>
    /// Sets the original speed to normal.
    /// </summary>
    private void SetOriginalSpeed()
    {
        // fixedDeltaTime and the frame cap are put back from the backup, while timeScale is always
        // set to 1.
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = OriginalFixedDeltaTime;
        Application.targetFrameRate = OriginalTargetFrameRate;
    }

    /// <summary>
    /// Backs up the speed as it was originally.
    /// </summary>
    private void BackupSpeed()
    {
        OriginalFixedDeltaTime = Time.fixedDeltaTime;
        OriginalTargetFrameRate = Application.targetFrameRate;
    }

    /// <summary>
    /// Restores the speed as it was backed up.
    /// </summary>
    private void RestoreSpeed()
    {
        SetOriginalSpeed();
    }

    private void Awake()
    {
        BackupSpeed();
    }

    private void OnDestroy()
    {
        // Restoring on destroy keeps a raised time scale from lasting after this manager is gone.
        RestoreSpeed();
    }
}
