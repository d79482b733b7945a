/*
 * SaveManager is a lazily created singleton component that writes and reads sandbox maps, campaign
 * progress and options with BinaryFormatter. It adds ".save", ".progress" or ".options" to the
 * path it is given. Every load installs SaveBinder, so a file can only rebuild the listed save
 * types. A sandbox load accepts either a SandboxSave or the older SaveGame layout, converting the
 * latter team by team and unit by unit into spawn maps. Progress and options loads return null on
 * any failure, while sandbox loads let their exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Text.RegularExpressions;

public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Lets a save file bring back only the save classes and the types they hold.
    /// </summary>
    private class SaveBinder : SerializationBinder
    {
        /// <summary>
        /// The binder is asked about types named inside the stream as well as the root, so every
        /// type reachable from a save root must be listed here or the whole load throws.
        /// </summary>
        private static readonly Type[] SaveTypes = {
            typeof(SandboxSave), typeof(SpawnMap), typeof(SpawnMap.Entry), typeof(List<SpawnMap.Entry>),
            typeof(SpawnableUnitIdent), typeof(GameTeam), typeof(UnitType), typeof(SaveGame), typeof(SaveGameTeam),
            typeof(SaveGameUnit), typeof(SaveGameColor), typeof(ProgressSave), typeof(CampaignState),
            typeof(GameTeam?), typeof(OptionsSave) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // An unknown name gives a null type, which is not in the array, so IndexOf returns -1
            // and the type is rejected.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (Array.IndexOf(SaveTypes, type) < 0)
                throw new SerializationException("Not a save type: " + typeName);
            return type;
        }
    }

    /// <summary>
    /// Cached object for the singleton. A destroyed Unity object compares equal to null, so
    /// InstanceObject then finds or builds a new one.
    /// </summary>
    private static GameObject _Instance;
    private static GameObject CreateSaveManager()
    {
        GameObject obj = new GameObject();
        obj.name = "SaveManager";
        obj.AddComponent<SaveManager>();
        return obj;
    }

    public static GameObject InstanceObject
    {
        get
        {
            if (_Instance == null)
            {
                // An existing object named SaveManager, such as one placed in a scene, is reused
                // before a new one is created.
                _Instance = GameObject.Find("SaveManager");
                if (_Instance == null)
                {
                    _Instance = CreateSaveManager();
                }
            }

            return _Instance;
        }
    }
    public static SaveManager Instance
    {
        get
        {
            return InstanceObject.GetComponent<SaveManager>();
        }
    }

    private SpawnMap.Entry ConvertLegacySaveUnit(string teamName, SaveGameUnit legacySaveUnit)
    {
        SpawnMap.Entry unitEntry = new SpawnMap.Entry();
        // Legacy units stored an upper-left corner and a size, while entries store the center. For
        // example, X 10 with Width 3 gives 10 + 1.5 = 11.5, because the float divisor keeps the
        // half. The legacy Y becomes Z.
        unitEntry.X = legacySaveUnit.X + legacySaveUnit.Width / 2f;
        unitEntry.Z = legacySaveUnit.Y + legacySaveUnit.Height / 2f;
        unitEntry.UnitIdent = new SpawnableUnitIdent();
        // Any team name other than "Red" is treated as blue.
        if(teamName == "Red")
            unitEntry.UnitIdent.TeamIdent = GameTeam.TeamRed;
        else
            unitEntry.UnitIdent.TeamIdent = GameTeam.TeamBlue;

        Regex regex = new Regex(@"Prefabs/(Red|Blue)/(?<UnitType>\w*)/(\w*)");
        Match match = regex.Match(legacySaveUnit.PrefabAssetName);
        // A path that does not match the pattern gives an empty group value, which falls through
        // to LandMine like any unrecognised unit folder.
        string unitType = match.Groups["UnitType"].Value;
        if(unitType == "AntiTank")
            unitEntry.UnitIdent.UnitType = UnitType.AntiTank;
        else if(unitType == "Artillery")
            unitEntry.UnitIdent.UnitType = UnitType.Artillery;
        else if(unitType == "HeavyTank")
            unitEntry.UnitIdent.UnitType = UnitType.HeavyTank;
        else if(unitType == "MediumTank")
            unitEntry.UnitIdent.UnitType = UnitType.MediumTank;
        else if(unitType == "LightTank")
            unitEntry.UnitIdent.UnitType = UnitType.LightTank;
        else
            unitEntry.UnitIdent.UnitType = UnitType.LandMine;
        return unitEntry;
    }

    private SpawnMap ConvertLegacySaveTeam(SaveGameTeam legacySaveTeam)
    {
        SpawnMap map = new SpawnMap();
        map.Clear(50, 50);
        foreach(SaveGameUnit legacySaveUnit in legacySaveTeam.Units)
        {
            SpawnMap.Entry unitEntry = ConvertLegacySaveUnit(legacySaveTeam.TeamName, legacySaveUnit);
            map.AddUnit(unitEntry);
        }
        return map;
    }

    public SandboxSave ConvertLegacySave(SaveGame legacySave)
    {
        SaveGameTeam redLegacyTeam, blueLegacyTeam;
        // Exactly two teams are expected. If the first is not named "Red", it becomes blue and the
        // second becomes red. Fewer than two teams throws on the index.
        if (legacySave.Teams[0].TeamName == "Red")
        {
            redLegacyTeam = legacySave.Teams[0];
            blueLegacyTeam = legacySave.Teams[1];
        }
        else
        {
            redLegacyTeam = legacySave.Teams[1];
            blueLegacyTeam = legacySave.Teams[0];
        }

        SandboxSave save = new SandboxSave();
        save.RedMap = ConvertLegacySaveTeam(redLegacyTeam);
        save.BlueMap = ConvertLegacySaveTeam(blueLegacyTeam);
        return save;
    }

    public void SaveSandbox(string saveName, SandboxSave sandboxSave)
    {
        FileStream fileStream = null;
        try
        {
            // FileMode.Create overwrites a file with the same name. The finally block closes the
            // stream even when serialization throws.
            fileStream = File.Open(saveName + ".save", FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(fileStream, sandboxSave);
        }
        finally
        {
            if(fileStream != null)
                fileStream.Close();
        }
    }

    public SandboxSave LoadSandbox(string saveName)
    {
        FileStream fileStream = null;
        try
        {
            fileStream = File.Open(saveName + ".save", FileMode.Open);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveBinder();
            object deserialObject = formatter.Deserialize(fileStream);
            // Only a root of exactly SandboxSave is returned as is. Any other permitted root is
            // cast to SaveGame, so passing a progress or options file here throws.
            if(deserialObject.GetType() == typeof(SandboxSave))
            {
                return (SandboxSave)deserialObject;
            }
            else
            {
                SaveGame legacySave = (SaveGame)deserialObject;
                return ConvertLegacySave(legacySave);
            }
        }
        finally
        {
            if(fileStream != null)
                fileStream.Close();
        }
    }

    public void SaveProgress(string saveName, ProgressSave progressSave)
    {
        FileStream fileStream = null;
        try
        {
            // The write uses the same pattern as SaveSandbox: overwrite the file and always close
            // the stream.
            fileStream = File.Open(saveName + ".progress", FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(fileStream, progressSave);
        }
        finally
        {
            if(fileStream != null)
                fileStream.Close();
        }
    }

    public ProgressSave LoadProgress(string saveName)
    {
        FileStream fileStream = null;
        try
        {
            fileStream = File.Open(saveName + ".progress", FileMode.Open);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveBinder();
            object deserialObject = formatter.Deserialize(fileStream);
            // A missing file, a type rejected by the binder, or a failed cast all end in the catch
            // and return null. GameManager's campaign setup takes null to mean no saved progress.
            return (ProgressSave)deserialObject;
        }
        catch(System.Exception)
        {
            return null;
        }
        finally
        {
            if(fileStream != null)
                fileStream.Close();
        }
    }

    public void SaveOptions(string saveName, OptionsSave optionsSave)
    {
        FileStream fileStream = null;
        try
        {
            fileStream = File.Open(saveName + ".options", FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(fileStream, optionsSave);
        }
        finally
        {
            if(fileStream != null)
                fileStream.Close();
        }
    }

    public OptionsSave LoadOptions(string saveName)
    {
        FileStream fileStream = null;
        try
        {
            fileStream = File.Open(saveName + ".options", FileMode.Open);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveBinder();
            object deserialObject = formatter.Deserialize(fileStream);
            // As with progress, any failure returns null, so every caller must handle a missing
            // options save.
            return (OptionsSave)deserialObject;
        }
        catch(System.Exception)
        {
            return null;
        }
        finally
        {
            if(fileStream != null)
                fileStream.Close();
        }
    }
}
