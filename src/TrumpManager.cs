/*
 * Decides when a red-versus-blue battle ends and reports its statistics. Units enter through
 * RegisterWithTeam, which adds each object to both TeamUsed and TeamLeft. Each tick, from
 * FixedUpdate under super speed and from Update otherwise, UpdateWinning runs CheckWinning once
 * CheckFrequency seconds have passed until the result leaves InProgress and WinningTime is
 * recorded. After Delay more seconds ProclaimWinner fills per-team stats and calls every
 * ITrumpListener on the manager's own GameObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Implemented by components on the manager's GameObject; OnGamePlayEnded gets CurrentGamePlayStats
/// after both teams' stats are filled.
/// </summary>
public interface ITrumpListener {
    void OnGamePlayEnded(GamePlayStats stats);
}

public class TrumpManager : MonoBehaviour {
    /// <summary>
    /// Cached manager object; Unity's null check treats a destroyed object as null, sending
    /// InstanceObject back to its lookup.
    /// </summary>
    private static GameObject _Instance;
    /// <summary>
    /// Names the object WinningManager, the first name InstanceObject searches for, so later
    /// lookups find it.
    /// </summary>
    public static GameObject CreateTrumpManager() {
        var singleton = new GameObject();
        singleton.name = "WinningManager";
        singleton.AddComponent<TrumpManager>();

        return singleton;
    }
    
    /// <summary>
    /// Looks up WinningManager, then TrumpManager, and creates an object only if neither exists;
    /// the result is cached in _Instance.
    /// </summary>
    public static GameObject InstanceObject {
        get {
            if (_Instance == null) {
                _Instance = GameObject.Find("WinningManager");
                if (_Instance == null) {
                    _Instance = GameObject.Find("TrumpManager");
                }
                if (_Instance == null) {
                    _Instance = CreateTrumpManager();
                }
            }

            return _Instance;
        }
    }

    /// <summary>
    /// Calls GetComponent on every access; returns null if the found object has no TrumpManager
    /// component.
    /// </summary>
    public static TrumpManager Instance {
        get { return InstanceObject.GetComponent<TrumpManager>(); }
    }

    /// <summary>
    /// Minimum seconds between checks; UpdateWinning checks only when Time.time minus LastChecked
    /// exceeds it.
    /// </summary>
    public float CheckFrequency = 0.5f;
    /// <summary>
    /// Starting at -1 lets the first tick check at once: at Time.time 0, 0 - (-1) = 1 exceeds the
    /// default 0.5.
    /// </summary>
    public float LastChecked = -1;
    /// <summary>
    /// Time.time when the result left InProgress; proclamation waits until Time.time passes
    /// WinningTime plus Delay.
    /// </summary>
    public float WinningTime = -1;
    public float StartTime = -1;
    /// <summary>
    /// Seconds after StartTime before a still-running battle ends as NoWin; zero or negative
    /// disables it.
    /// </summary>
    public float Timeout = -1;
    /// <summary>
    /// Set before stats are gathered, so DoProclaimWinner calls ProclaimWinner only once.
    /// </summary>
    public bool AlreadyProclaimed;
    public GamePlayStats CurrentGamePlayStats;
    /// <summary>
    /// Extra seconds between a settled result and the proclamation.
    /// </summary>
    public float Delay;

    /// <summary>
    /// Read every tick, so a super speed change moves checks between FixedUpdate and Update on the
    /// next tick.
    /// </summary>
    private bool UseFixedUpdate {
        get {
            return GameSpeedManager.Instance.SuperSpeed;
        }

    }
    /// <summary>
    /// Per team, objects CheckWinning counts and GatherTeamStats scans for immobilized and killed
    /// units.
    /// </summary>
    private Dictionary<GameTeam, List<GameObject>> TeamLeft;
    /// <summary>
    /// Per team, objects GatherTeamStats scans for okay units and armour and damage totals.
    /// </summary>
    private Dictionary<GameTeam, List<GameObject>> TeamUsed;

    /// <summary>
    /// Null or destroyed objects, dead units and land mines never count; a unit lacking a death
    /// controller or unit class still counts.
    /// </summary>
    private bool CountsInWinning(GameObject g) {
        if (g == null) {
            return false;
        }

        var deathController = g.GetComponent<IDeathController>();
        var unitClass = g.GetComponent<IUnitClass>();
        
        return (deathController == null || !deathController.IsDead) && 
            (unitClass == null || unitClass.UnitType != UnitType.LandMine);
    }

    /// <summary>
    /// Both counts zero gives NoWin, one zero makes the other team win, otherwise an expired
    /// Timeout gives NoWin; e.g. Timeout 300, StartTime 10, Time.time 311 gives 301 &gt; 300, so
    /// NoWin.
    /// </summary>
    public WinningResult CheckWinning(GameTeam firstTeam, GameTeam secondTeam, out GameTeam? winner) {
        // Guarantees both team entries exist, since the indexers below throw KeyNotFoundException
        // on a missing key.
        EnsureTeamList();

        var first = TeamLeft[firstTeam];
        var second = TeamLeft[secondTeam];
        
        var firstWinners = first.Where(g => CountsInWinning(g)).Count();
        var secondWinners = second.Where(g => CountsInWinning(g)).Count();

        if (firstWinners == 0) {
            if (secondWinners == 0) {
                winner = null;
                return WinningResult.NoWin;
            }
            
            winner = secondTeam;
            return WinningResult.TeamWon;
        }

        if (secondWinners == 0) {
            winner = firstTeam;
            return WinningResult.TeamWon;
        }

        if (Timeout > 0) {
            if(Time.time - StartTime > Timeout) {
                winner = null;
                return WinningResult.NoWin;
            }
        }
        
        winner = null;
        return WinningResult.InProgress;
    }

    /// <summary>
    /// Adds to both lists without a duplicate check, so registering an object twice counts it
    /// twice; the ContainsKey checks cover any team value.
    /// </summary>
    public void RegisterWithTeam(GameObject g, GameTeam team) {
        EnsureTeamList();

        if (!TeamUsed.ContainsKey(team)) {
            TeamUsed[team] = new List<GameObject>();
        }

        if (!TeamLeft.ContainsKey(team)) {
            TeamLeft[team] = new List<GameObject>();
        }

        TeamUsed[team].Add(g);
        TeamLeft[team].Add(g);
    }

    /// <summary>
    /// Red is CheckWinning's first team; TotalTime is set only once a result is settled.
    /// </summary>
    private void DoCheckWinning() {
        var currentStat = CurrentGamePlayStats;

        currentStat.Result = CheckWinning(GameTeam.TeamRed, GameTeam.TeamBlue, out currentStat.Winner);
        if (currentStat.Result != WinningResult.InProgress) {
            WinningTime = Time.time;
            currentStat.TotalTime = WinningTime - StartTime;
        }
        LastChecked = Time.time;
    }

    /// <summary>
    /// True when the unit class has the given type and the team assignment matches team.
    /// </summary>
    private bool IsTeamStatUnit(GameObject target, GameTeam team, GameTeam opponent, UnitType unitType) {
        var unitClass = target.GetComponent<IUnitClass>();
        var teamAssignment = target.GetComponent<ITeamAssignment>();

        return unitClass != null && unitClass.UnitType == unitType &&
            teamAssignment != null && teamAssignment.Team == team;
    }

    /// <summary>
    /// Units without a UnitDamageController add 0 to the armour total.
    /// </summary>
    private float GetTotalArmour(GameObject g) {
        var damageController = g.GetComponent<UnitDamageController>();
        if (damageController == null) {
            return 0;
        }

        return damageController.Armour;            
    }
    
    /// <summary>
    /// Units without a UnitDamageController add 0 to the damage total.
    /// </summary>
    private float GetTotalDamage(GameObject g) {
        var damageController = g.GetComponent<UnitDamageController>();
        if (damageController == null) {
            return 0;
        }

        return damageController.Damage;            
    }
    
    /// <summary>
    /// Alive mobile units of the type with Damage at or above ImmobilizeDamage; e.g.
    /// ImmobilizeDamage 50 and Damage 60 give true, and stationary units always give false.
    /// </summary>
    private bool GetImmobilized(GameObject g, UnitType unitType) {
        var unitClass = g.GetComponent<IUnitClass>();
        var deathController = g.GetComponent<IDeathController>();
        var damageController = g.GetComponent<UnitDamageController>();
        if (damageController == null || unitClass == null) {
            return false;
        }

        if (unitClass.MobilityType == MobilityType.Stationary) {
            return false;
        }

        return unitClass.UnitType == unitType &&
               damageController != null && damageController.Damage >= damageController.ImmobilizeDamage && 
               (deathController == null || !deathController.IsDead); 
    }
    
    /// <summary>
    /// Stationary units need only be alive and unexploded; mobile units also need Damage below
    /// ImmobilizeDamage, and a missing damage controller counts as undamaged.
    /// </summary>
    private bool GetIsOkay(GameObject g, UnitType unitType) {
        var unitClass = g.GetComponent<IUnitClass>();
        var deathController = g.GetComponent<IDeathController>();
        var damageController = g.GetComponent<UnitDamageController>();
        var explosive = g.GetComponent<IExplosive>();
        if (unitClass == null) {
            return false;
        }

        if (unitClass.MobilityType == MobilityType.Stationary) {
            return (unitClass.UnitType == unitType &&
                       (deathController == null || !deathController.IsDead) && 
                       (explosive == null || !explosive.IsExploded));
        }

        return unitClass.UnitType == unitType &&
                (damageController == null || damageController.Damage < damageController.ImmobilizeDamage) && 
                (deathController == null || !deathController.IsDead) && 
                (explosive == null || !explosive.IsExploded);        
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this means type match and either dead or exploded; a
    /// missing unit class gives false.
    /// </summary>
    private bool GetIsKilled(GameObject g, UnitType unitType) {
        var unitClass = g.GetComponent<IUnitClass>();
        var deathController = g.GetComponent<IDeathController>();
        var explosive = g.GetComponent<IExplosive>();
        if (unitClass == null) {
            return false;
        }
        return unitClass.UnitType == unitType && 
               (deathController != null && deathController.IsDead || 
                (explosive != null && explosive.IsExploded));        
    }
    
    /// <summary>
    /// Builds per-UnitType counts for one team. UnitsUsed is okay plus immobilized plus killed for
    /// that type, while armour and damage are summed over all of the team's units regardless of
    /// type. Destroyed units are left out.
    /// </summary>
    private void GatherTeamStats(GameTeam team, GameTeam opponent) {
        // A new stats object per call, replacing the team's earlier entry in TeamStats.
        var teamStats = new GamePlayTeamStats();

        teamStats.UnitsOkay = new Dictionary<UnitType, int>();
        teamStats.UnitsImmobilized = new Dictionary<UnitType, int>();
        teamStats.UnitsKilled = new Dictionary<UnitType, int>();
        teamStats.UnitsUsed = new Dictionary<UnitType, int>();

        // Covers every UnitType value, LandMine included.
        foreach (UnitType unitType in Enum.GetValues(typeof(UnitType))) {
            var okayUnits = TeamUsed[team].Where(g => g != null && GetIsOkay(g, unitType)).Count();
            var immobilizedUnits = TeamLeft[team].Where(g => g != null && GetImmobilized(g, unitType)).Count();
            var killedUnits = TeamLeft[team].Where(g => g != null && GetIsKilled(g, unitType)).Count();
            teamStats.UnitsOkay[unitType] = okayUnits;
            teamStats.UnitsImmobilized[unitType] = immobilizedUnits;
            teamStats.UnitsKilled[unitType] = killedUnits;
            // Sum of the three categories, e.g. 2 okay, 1 immobilized and 1 killed give 4.
            teamStats.UnitsUsed[unitType] = okayUnits + immobilizedUnits + killedUnits;

            // These totals ignore unitType, so every iteration computes the same sums.
            float totalArmour = TeamUsed[team].Where(g => g != null).Select(g => GetTotalArmour(g)).Sum();
            float totalDamage = TeamUsed[team].Where(g => g != null).Select(g => GetTotalDamage(g)).Sum();
            teamStats.TotalArmour = totalArmour;
            teamStats.TotalDamage = totalDamage;
        }
        
        // TeamStats must already exist; StartStats creates it.
        CurrentGamePlayStats.TeamStats[team] = teamStats;
    }
    
    /// <summary>
    /// Red stats are gathered before blue, and both before any listener is called.
    /// </summary>
    private void ProclaimWinner() {
        AlreadyProclaimed = true;
        var listeners = gameObject.GetComponents<ITrumpListener>();

        GatherTeamStats(GameTeam.TeamRed, GameTeam.TeamBlue);
        GatherTeamStats(GameTeam.TeamBlue, GameTeam.TeamRed);
        
        foreach(var listener in listeners) {
            listener.OnGamePlayEnded(CurrentGamePlayStats);
        }
    }

    private void DoProclaimWinner() {
        if (CurrentGamePlayStats.Result == WinningResult.InProgress) {
            return;
        }
        
        // E.g. WinningTime 100 and Delay 3 proclaim on the first tick after Time.time passes 103.
        if (WinningTime + Delay < Time.time && !AlreadyProclaimed) {
            ProclaimWinner();
        }
    }

    /// <summary>
    /// Once settled, no further checks run; each tick only tests whether the delay has passed.
    /// </summary>
    private void UpdateWinning() {
        if (CurrentGamePlayStats.Result != WinningResult.InProgress) {
            DoProclaimWinner(); 
            return;
        }
        
        if ((Time.time - LastChecked) > CheckFrequency) {
            DoCheckWinning();
            DoProclaimWinner(); 
        }
    }

    /// <summary>
    /// Keeps both team lists present before stats gathering indexes them.
    /// </summary>
    private void DoUpdate() {
        EnsureTeamList();        
        UpdateWinning();
	}

    /// <summary>
    /// Drives checks only under super speed, when Update does not.
    /// </summary>
    private void FixedUpdate() {
        if (UseFixedUpdate) {
            DoUpdate();
        }
    }
    
    private void Update() {
        if (!UseFixedUpdate) {
            DoUpdate();
        }
    }

    /// <summary>
    /// Adds an empty list for the team wherever either dictionary lacks one.
    /// </summary>
    private void EnsureTeam(GameTeam team) {
        if (!TeamLeft.ContainsKey(team)) {
            TeamLeft[team] = new List<GameObject>();
        }
        
        if (!TeamUsed.ContainsKey(team)) {
            TeamUsed[team] = new List<GameObject>();
        }
    }
    
    /// <summary>
    /// Lazy creation lets RegisterWithTeam and CheckWinning run whether or not Awake has.
    /// </summary>
    private void EnsureTeamList() {
        if (TeamLeft == null) {
            TeamLeft = new Dictionary<GameTeam, List<GameObject>>();
        }

        if (TeamUsed == null) {
            TeamUsed = new Dictionary<GameTeam, List<GameObject>>();
        }
        
        EnsureTeam(GameTeam.TeamRed);
        EnsureTeam(GameTeam.TeamBlue);
    }

    /// <summary>
    /// TotalTime -1 marks it unset; InProgress keeps UpdateWinning checking.
    /// </summary>
    private void StartStats() {
        CurrentGamePlayStats = new GamePlayStats();
        CurrentGamePlayStats.TotalTime = -1f;
        CurrentGamePlayStats.TeamStats = new Dictionary<GameTeam, GamePlayTeamStats>();
        CurrentGamePlayStats.Result = WinningResult.InProgress;
    }
    
    private void StartTeams() {
        EnsureTeamList();
    }

    /// <summary>
    /// Reads GameManager.Instance; the 300-second limit applies only in sandbox with
    /// SandboxSuperSpeed, otherwise -1 disables it.
    /// </summary>
    private void StartTimeout() {
        var gameManager = GameManager.Instance;
        if (gameManager.PlayState == PlayState.Sandbox && gameManager.SandboxSuperSpeed) {
            Timeout = 300f;
        } else {
            Timeout = -1f;
        }
    }
    
    /// <summary>
    /// Sets timing, team lists, stats and timeout before the first Update or FixedUpdate reads
    /// them.
    /// </summary>
    private void Awake() {
        StartTime = Time.time;
        StartTeams();
        StartStats();
        StartTimeout();
	}
}
