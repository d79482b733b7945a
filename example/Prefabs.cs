/*
 * Builds, in code, the inactive template objects that spawners, cannons and effects clone: shared
 * shell, explosion, smoke, tree and map-pixel templates, plus six unit prefabs for each of two
 * teams. The unit prefabs are kept in Units and registered with Host, both under the key that
 * ResourcePath returns. The shared pieces are created first because the unit builders copy those
 * static fields into their components. Build expects the Unit and Environment layer names to exist
 * already, as Game.Setup arranges. Brushes must come after Build, because Brush looks each unit up
 * in Units and uses the prefab's object name as its ident.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefab assets of the game as Unity would load them: one unit prefab per unit type and team,
/// their shells, the tree and effect prefabs and the map pixel, built from the game's own components.
/// The art is blank: plain materials, no meshes, silent clips.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// NameToLayer runs on every read, so this returns -1 until some layer is named Unit;
    /// Game.Setup names layer 8 before Build runs.
    /// </summary>
    public static int UnitLayer { get { return LayerMask.NameToLayer("Unit"); } }
    public static int EnvironmentLayer { get { return LayerMask.NameToLayer("Environment"); } }

    /// <summary>
    /// These are filled by Build and replaced by each later Build. The unit builders store the
    /// current objects in their components, so these fields must be set before any unit is built.
    /// </summary>
    public static GameObject Shell;
    public static GameObject Explosion;
    public static GameObject Smoke;
    public static GameObject Tree;
    public static GameObject Pixel;
    public static Material DamageMaterial;
    public static Material WreckMaterial;
    public static AudioClip Blank;

    /// <summary>Unit prefabs by resource path, as SpawnableUnit.PrefabResourcePath names them.</summary>
    public static readonly Dictionary<string, GameObject> Units = new Dictionary<string, GameObject>();

    /// <summary>
    /// The template starts inactive, so components added to it do not run Awake or OnEnable while
    /// it is being assembled.
    /// </summary>
    public static GameObject NewPrefab(string name, int layer)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.layer = layer;
        return go;
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the given local position relative to the
    /// parent. Copying the parent's layer lets wheels, turrets and barrels fall under the same
    /// layer masks as their unit.
    /// </summary>
    public static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = localPosition;
        child.layer = parent.layer;
        return child;
    }

    /// <summary>
    /// Makes a mono, non-streamed, silent clip at 44100 Hz. The sample count is seconds times the
    /// rate, truncated: Clip("Engine", 4) holds 176400 samples.
    /// </summary>
    public static AudioClip Clip(string name, float seconds)
    {
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    /// <summary>
    /// Adds a MeshRenderer whose shared material has no shader and only a colour. Each call makes a
    /// separate Material object.
    /// </summary>
    public static Material Paint(GameObject go, Color color)
    {
        Material material = new Material((Shader)null);
        material.color = color;
        go.AddComponent<MeshRenderer>().sharedMaterial = material;
        return material;
    }

    /// <summary>Builds every prefab and registers the unit prefabs as resources.</summary>
    public static void Build()
    {
        // Clearing first means a repeated Build leaves only this run's prefabs in Units.
        Units.Clear();
        // Blank and the two materials go first because BuildUnitBase copies them into every unit.
        Blank = Clip("Blank", 1);
        DamageMaterial = new Material((Shader)null) { color = Color.red };
        WreckMaterial = new Material((Shader)null) { color = Color.gray };

        // Layer 0 is Unity's Default layer, so effects stay outside the Unit and Environment masks
        // used below for collision avoidance and the path grid.
        Explosion = NewPrefab("Explosion", 0);
        Explosion.AddComponent<ParticleSystem>().duration = 1;
        Explosion.AddComponent<DestroyAfterDelay>().DestroyDelay = 2;
        Host.MarkPrefab(Explosion);

        Smoke = NewPrefab("Smoke", 0);
        Smoke.AddComponent<ParticleSystem>().duration = 3;
        Host.MarkPrefab(Smoke);

        // Shell must exist before the tanks and guns are built, since AddCannon hands it to each
        // fire controller as BulletPrefab. Tree must exist before Scenes.Field uses it as a tree
        // prototype.
        Shell = BuildShell();
        Tree = BuildTree();
        Pixel = BuildPixel();

        // Both teams get the same types and numbers; only the display name differs. That name
        // becomes the prefab's object name, which Brush later reads as the unit ident. The tank
        // figures are armour and striking distance: light 100/45, medium 200/55, heavy 400/65.
        foreach (GameTeam team in new[] { GameTeam.TeamRed, GameTeam.TeamBlue })
        {
            bool red = team == GameTeam.TeamRed;
            Register(team, UnitType.LightTank, BuildTank(red ? "T-60" : "Panzer II", UnitType.LightTank, 100, 45));
            Register(team, UnitType.MediumTank, BuildTank(red ? "T-34" : "Panzer IV", UnitType.MediumTank, 200, 55));
            Register(team, UnitType.HeavyTank, BuildTank(red ? "KV-1" : "Tiger", UnitType.HeavyTank, 400, 65));
            Register(team, UnitType.AntiTank, BuildAntiTank(red ? "ZiS-3" : "Pak 40"));
            Register(team, UnitType.Artillery, BuildArtillery(red ? "ML-20" : "sFH 18"));
            Register(team, UnitType.LandMine, BuildLandMine(red ? "TM-41" : "Teller"));
        }
    }

    /// <summary>
    /// The enum name is used twice, as folder and as file: (TeamRed, HeavyTank) gives
    /// "Prefabs/Red/HeavyTank/HeavyTank". Any team other than TeamRed maps to Blue.
    /// </summary>
    public static string ResourcePath(GameTeam team, UnitType type)
    {
        return "Prefabs/" + (team == GameTeam.TeamRed ? "Red" : "Blue") + "/" + type + "/" + type;
    }

    /// <summary>
    /// The dictionary indexer overwrites an existing key instead of throwing, so registering the
    /// same team and type twice keeps the last prefab in Units.
    /// </summary>
    private static void Register(GameTeam team, UnitType type, GameObject prefab)
    {
        Host.MarkPrefab(prefab);
        Units[ResourcePath(team, type)] = prefab;
        Host.RegisterResource(ResourcePath(team, type), prefab);
    }

    /// <summary>
    /// direction 2 lays the capsule along local z, making the shell 0.4 long and 0.1 across. The 10
    /// kg mass matters against the 100 recoil force and the unit masses set below.
    /// </summary>
    private static GameObject BuildShell()
    {
        GameObject shell = NewPrefab("Shell", 0);
        Rigidbody body = shell.AddComponent<Rigidbody>();
        body.mass = 10;
        CapsuleCollider capsule = shell.AddComponent<CapsuleCollider>();
        capsule.radius = 0.05f;
        capsule.height = 0.4f;
        capsule.direction = 2;
        // Each shell is set for a single hit worth 100. Its DestroyOnBulletCollision gets a delay
        // of 0.1 and turns kinematic, while DestroyAfterDelay carries the longer delay of 10.
        shell.AddComponent<BulletCollisionController>().MultiHit = false;
        shell.AddComponent<AddDamageOnBulletCollision>().DamageAmount = 100;
        DestroyOnBulletCollision destroy = shell.AddComponent<DestroyOnBulletCollision>();
        destroy.MakeKinematic = true;
        destroy.DestroyDelay = 0.1f;
        shell.AddComponent<DestroyAfterDelay>().DestroyDelay = 10;
        Host.MarkPrefab(shell);
        return shell;
    }

    /// <summary>
    /// The rigidbody is kinematic, so physics does not push the tree around. The trunk's centre
    /// sits at half its 8 m height, so the capsule runs from the object's origin at y 0 up to y 8.
    /// </summary>
    private static GameObject BuildTree()
    {
        GameObject tree = NewPrefab("Tree", EnvironmentLayer);
        tree.tag = "Tree";
        Rigidbody body = tree.AddComponent<Rigidbody>();
        body.isKinematic = true;
        CapsuleCollider trunk = tree.AddComponent<CapsuleCollider>();
        trunk.radius = 0.4f;
        trunk.height = 8;
        trunk.center = new Vector3(0, 4, 0);
        Paint(tree, new Color(0.2f, 0.5f, 0.2f));
        tree.AddComponent<TreeFallController>();
        tree.AddComponent<DetachOnTreeFall>();
        Host.MarkPrefab(tree);
        return tree;
    }

    private static GameObject BuildPixel()
    {
        // "UI" is Unity's built-in layer 5. Scenes.Editor gives this template to each
        // SpawnMapPainter as PixelPrefab.
        GameObject pixel = NewPrefab("Pixel", LayerMask.NameToLayer("UI"));
        pixel.AddComponent<RectTransform>();
        pixel.AddComponent<Image>();
        pixel.AddComponent<SpawnMapPainterPixel>();
        Host.MarkPrefab(pixel);
        return pixel;
    }

    /// <summary>The parts every unit has: class, team, damage, death, explosion and its effects.</summary>
    private static GameObject BuildUnitBase(string name, UnitType type, MobilityType mobility, float armour, Vector3 size, float mass)
    {
        // The box centre is raised by half the height so the hull rests on the origin. A 3 × 2.4 ×
        // 6 tank hull spans y 0 to 2.4 with its centre at 1.2, and the explosion position is set
        // to that same centre.
        GameObject unit = NewPrefab(name, UnitLayer);
        Rigidbody body = unit.AddComponent<Rigidbody>();
        body.mass = mass;
        BoxCollider hull = unit.AddComponent<BoxCollider>();
        hull.size = size;
        hull.center = new Vector3(0, size.y / 2, 0);
        // Every unit is painted white; team colour is not set on the prefab.
        Paint(unit, Color.white);
        UnitClass unitClass = unit.AddComponent<UnitClass>();
        unitClass._UnitType = type;
        unitClass._MobilityType = mobility;
        unit.AddComponent<IdentTeamAssignment>();
        unit.AddComponent<UnitDamageController>().Armour = armour;
        unit.AddComponent<UnitDeathController>();
        unit.AddComponent<UnitExplosiveController>().ExplosionPosition = new Vector3(0, size.y / 2, 0);
        unit.AddComponent<ChangeColorOnDamage>().DamageMaterial = DamageMaterial;
        unit.AddComponent<ExplodeOnDeath>();
        unit.AddComponent<InstantiateOnExplosion>().ExplosionPrefab = Explosion;
        unit.AddComponent<ChangeMaterialOnExplosion>().Material = WreckMaterial;
        // This single source is shared by the hit and explosion sounds and later by the cannon
        // sound, which AddCannon finds with GetComponent.
        AudioSource source = unit.AddComponent<AudioSource>();
        PlayOnBulletHit hit = unit.AddComponent<PlayOnBulletHit>();
        hit.AudioSource = source;
        hit.AudioClip = Blank;
        PlayOnExplosion boom = unit.AddComponent<PlayOnExplosion>();
        boom.AudioSource = source;
        boom.AudioClip = Blank;
        return unit;
    }

    /// <summary>A turret on a vertical hinge, and the cannon steering, aim and fire controllers.</summary>
    private static GameObject AddCannon(GameObject unit, float height, ICannonAimController aim, float muzzleSpeed, float reload)
    {
        // The turret is a child with its own 100 kg rigidbody, hinged about the vertical axis to
        // the unit's rigidbody. BuildUnitBase must therefore have run first, or connectedBody
        // would be null.
        GameObject turret = Child(unit, "Turret", new Vector3(0, height, 0));
        Paint(turret, Color.white);
        turret.AddComponent<Rigidbody>().mass = 100;
        HingeJoint hinge = turret.AddComponent<HingeJoint>();
        hinge.axis = Vector3.up;
        hinge.connectedBody = unit.GetComponent<Rigidbody>();
        unit.AddComponent<CannonSteeringController>();
        CannonFireController fire = unit.AddComponent<CannonFireController>();
        fire.Cannon = turret;
        fire.BulletPrefab = Shell;
        // fire.Cannon is the turret here; BuildArtillery later repoints it to its barrel. The
        // barrel offset is 0.3 up and 2.5 along local z.
        fire._BarrelPosition = new Vector3(0, 0.3f, 2.5f);
        fire._MuzzleSpeed = muzzleSpeed;
        fire.ReloadTime = reload;
        fire.RecoilForce = 100;
        HingeJointCannonTurnController turn = unit.AddComponent<HingeJointCannonTurnController>();
        turn.Cannon = turret;
        turn.MaxSpinSpeed = 30;
        AudioSource source = unit.GetComponent<AudioSource>();
        PlayOnFireCannon shot = unit.AddComponent<PlayOnFireCannon>();
        shot.AudioSource = source;
        shot.AudioClip = Blank;
        return turret;
    }

    /// <summary>
    /// Builds three wheels on one side, at x = side and 0.5 up, spaced length/3 apart along z
    /// around the centre. For length 6, i = 0, 1, 2 give z = 2, 0 and -2. The 0.5 radius puts each
    /// wheel's bottom at the unit origin.
    /// </summary>
    private static WheelCollider[] Wheels(GameObject unit, float side, float length)
    {
        WheelCollider[] wheels = new WheelCollider[3];
        for (int i = 0; i < wheels.Length; i++)
        {
            GameObject wheel = Child(unit, "Wheel", new Vector3(side, 0.5f, (1 - i) * length / 3));
            wheels[i] = wheel.AddComponent<WheelCollider>();
            wheels[i].radius = 0.5f;
            wheels[i].suspensionDistance = 0.1f;
        }
        return wheels;
    }

    /// <summary>
    /// Each side's array is one set of WheelCollider objects, shared by the engine, brake and wheel
    /// controllers. The hull is 3 wide, so wheels at ±1.4 sit just inside its ±1.5 sides.
    /// </summary>
    private static GameObject BuildTank(string name, UnitType type, float armour, float striking)
    {
        GameObject tank = BuildUnitBase(name, type, MobilityType.Mobile, armour, new Vector3(3, 2.4f, 6), 20000);
        WheelCollider[] left = Wheels(tank, -1.4f, 6);
        WheelCollider[] right = Wheels(tank, 1.4f, 6);
        tank.AddComponent<Seeker>();
        tank.AddComponent<UnitVehicleController>();
        UnitEngineController engine = tank.AddComponent<UnitEngineController>();
        engine.LeftWheels = left;
        engine.RightWheels = right;
        tank.AddComponent<UnitGearboxController>();
        tank.AddComponent<UnitGearSwitchController>();
        UnitBrakeController brake = tank.AddComponent<UnitBrakeController>();
        brake.LeftWheels = left;
        brake.RightWheels = right;
        TankWheelController wheels = tank.AddComponent<TankWheelController>();
        wheels.LeftWheels = left;
        wheels.RightWheels = right;
        tank.AddComponent<UnitSteeringController>();
        // Avoidance looks at units and environment objects such as trees, not at layer-0 effects.
        tank.AddComponent<CollisionAvoidanceEnhancement>().CollisionLayerMask = LayerMask.GetMask("Unit", "Environment");
        tank.AddComponent<UnitPathfinderUpdate>();
        CannonDirectAimController aim = tank.AddComponent<CannonDirectAimController>();
        aim._StrikingDistance = striking;
        // Every tank gun is mounted 1.4 up, with muzzle speed 700 and reload 3, whatever the tank
        // type; only armour and striking distance vary.
        AddCannon(tank, 1.4f, aim, 700, 3);
        tank.AddComponent<TankIntelligence>();
        tank.AddComponent<UnitCollisionController>();
        // This second source carries the engine and wreck sounds. It is held by reference because
        // GetComponent<AudioSource> would not single it out from the source BuildUnitBase added.
        AudioSource engineSource = tank.AddComponent<AudioSource>();
        EngineAudioController engineAudio = tank.AddComponent<EngineAudioController>();
        engineAudio._AudioSource = engineSource;
        engineAudio.AudioClip = Clip("Engine", 4);
        engineAudio.OwnOnStart = true;
        WreckAudioController wreckAudio = tank.AddComponent<WreckAudioController>();
        wreckAudio._AudioSource = engineSource;
        wreckAudio.AudioClip = Clip("Wreck", 4);
        PlayOnImmobilized immobilizedAudio = tank.AddComponent<PlayOnImmobilized>();
        immobilizedAudio.AudioSource = tank.GetComponent<AudioSource>();
        immobilizedAudio.AudioClip = Clip("Immobilized", 1);
        tank.AddComponent<InstantiateOnImmobilize>().SmokePrefab = Smoke;
        return tank;
    }

    /// <summary>
    /// The anti-tank gun is stationary, so it gets no wheels or driving controllers. Its gun has
    /// muzzle speed 800 and reload 2.5, against a tank's 700 and 3.
    /// </summary>
    private static GameObject BuildAntiTank(string name)
    {
        GameObject gun = BuildUnitBase(name, UnitType.AntiTank, MobilityType.Stationary, 80, new Vector3(2, 1.8f, 3), 1500);
        CannonDirectAimController aim = gun.AddComponent<CannonDirectAimController>();
        aim._StrikingDistance = 60;
        AddCannon(gun, 1, aim, 800, 2.5f);
        gun.AddComponent<AntiTankIntelligence>();
        return gun;
    }

    /// <summary>
    /// Adds a second hinge on top of the turret: the barrel turns about local x, while the turret
    /// turns about y. After AddCannon, the fire controller's Cannon is switched from the turret to
    /// the barrel. The horizontal turn controller still holds the turret, and the vertical one gets
    /// the barrel.
    /// </summary>
    private static GameObject BuildArtillery(string name)
    {
        GameObject gun = BuildUnitBase(name, UnitType.Artillery, MobilityType.Stationary, 80, new Vector3(2.5f, 2, 4), 5000);
        CannonArtilleryAimController aim = gun.AddComponent<CannonArtilleryAimController>();
        aim._StrikingDistance = 150;
        aim._BlindSpotDistance = 10;
        GameObject turret = AddCannon(gun, 1.2f, aim, 150, 5);
        GameObject barrel = Child(turret, "Barrel", Vector3.zero);
        barrel.AddComponent<Rigidbody>().mass = 50;
        HingeJoint hinge = barrel.AddComponent<HingeJoint>();
        hinge.axis = Vector3.right;
        hinge.useLimits = true;
        hinge.connectedBody = turret.GetComponent<Rigidbody>();
        gun.GetComponent<CannonFireController>().Cannon = barrel;
        HingeJointCannonVerticalTurnController vertical = gun.AddComponent<HingeJointCannonVerticalTurnController>();
        vertical.Cannon = barrel;
        vertical.MaxSpinSpeed = 10;
        gun.AddComponent<ArtilleryIntelligence>();
        return gun;
    }

    /// <summary>
    /// Mines bypass BuildUnitBase, so they have no renderer, sound, death controller or damage
    /// colouring, and they use their own damage controller. The kinematic 0.6 × 0.2 × 0.6 plate
    /// rests on the origin. Blast damage is 300 within radius 4, with land mines listed in
    /// SkipUnitTypes.
    /// </summary>
    private static GameObject BuildLandMine(string name)
    {
        GameObject mine = NewPrefab(name, UnitLayer);
        Rigidbody body = mine.AddComponent<Rigidbody>();
        body.isKinematic = true;
        BoxCollider plate = mine.AddComponent<BoxCollider>();
        plate.size = new Vector3(0.6f, 0.2f, 0.6f);
        plate.center = new Vector3(0, 0.1f, 0);
        UnitClass unitClass = mine.AddComponent<UnitClass>();
        unitClass._UnitType = UnitType.LandMine;
        unitClass._MobilityType = MobilityType.Stationary;
        mine.AddComponent<IdentTeamAssignment>();
        mine.AddComponent<LandMineDamageController>();
        mine.AddComponent<UnitExplosiveController>();
        mine.AddComponent<UnitCollisionController>();
        mine.AddComponent<ExplodeOnUnitCollision>();
        AddDamageOnExplosion damage = mine.AddComponent<AddDamageOnExplosion>();
        damage.Radius = 4;
        damage.DamageAmount = 300;
        damage.SkipUnitTypes = new[] { UnitType.LandMine };
        mine.AddComponent<InstantiateOnExplosion>().ExplosionPrefab = Explosion;
        return mine;
    }

    /// <summary>The twelve brushes of GameManager: six unit types for each team.</summary>
    public static GameManager.BrushAssignment[] Brushes()
    {
        // Must run after Build, because Brush reads Units. The order is red's six, then blue's
        // six. Scenes.Editor places brushes by index % 6, so each team lands in slots 0 to 5 of
        // its own row. Size and cost: light 2/100, medium 2/200, heavy 3/400, anti-tank 2/150,
        // artillery 2/300, mine 1/25.
        List<GameManager.BrushAssignment> brushes = new List<GameManager.BrushAssignment>();
        foreach (GameTeam team in new[] { GameTeam.TeamRed, GameTeam.TeamBlue })
        {
            brushes.Add(Brush(team, UnitType.LightTank, 2, 100));
            brushes.Add(Brush(team, UnitType.MediumTank, 2, 200));
            brushes.Add(Brush(team, UnitType.HeavyTank, 3, 400));
            brushes.Add(Brush(team, UnitType.AntiTank, 2, 150));
            brushes.Add(Brush(team, UnitType.Artillery, 2, 300));
            brushes.Add(Brush(team, UnitType.LandMine, 1, 25));
        }
        return brushes.ToArray();
    }

    private static GameManager.BrushAssignment Brush(GameTeam team, UnitType type, int size, int cost)
    {
        // The ident is the prefab's object name, for example "T-34" for the red medium tank. The
        // indexer throws KeyNotFoundException if Build has not registered this team and type. The
        // asset name reads like "TeamRed MediumTank".
        string ident = Units[ResourcePath(team, type)].name;
        SpawnMapBrush brush = ScriptableObject.CreateInstance<SpawnMapBrush>();
        brush.name = team + " " + type;
        brush.Name = ident;
        brush.UnitIdent = new SpawnableUnitIdent { TeamIdent = team, UnitType = type, UnitIdent = ident };
        brush.Width = size;
        brush.Height = size;
        brush.Cost = cost;
        brush.Color = team == GameTeam.TeamRed ? Color.red : Color.blue;
        // The unit gets its own ident with the same fields as the brush's. Its path is the same
        // key Register used, so loading by PrefabResourcePath reaches the prefab registered with
        // Host.
        SpawnableUnit unit = ScriptableObject.CreateInstance<SpawnableUnit>();
        unit.UnitIdent = new SpawnableUnitIdent { TeamIdent = team, UnitType = type, UnitIdent = ident };
        unit.PrefabResourcePath = ResourcePath(team, type);
        return new GameManager.BrushAssignment { Brush = brush, Unit = unit };
    }
}
