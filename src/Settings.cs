/*
 * Holds user options, skirmish map settings, the selected mission and campaign progress, and keeps
 * them in two XML files at paths from FileManager. LoadData first writes a file from the current
 * fields when one is missing, then reads each value back, falling back to a default for any absent
 * key. Every setter changes one field, sometimes clamped, and rewrites the whole settings file.
 * Campaign progress lives in two parallel lists indexed by mission, and values in them only ever
 * rise. Reading and writing both set the thread culture to en-US first, so numbers use a dot and
 * parse back the same way.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using System;
using System.Threading;
using System.Globalization;

public class Settings : MonoBehaviour
{
    // Version
    public static string version = "1.01";

    // Settings
    public int musicVolume = 50, effectsVolume = 50;
    /// <summary>
    /// UI scale factor; SetUIScale keeps it in 0.5 to 2.
    /// </summary>
    public float uiScale = 1;
    public string resolution = "";
    public bool fullscreen = true, shadows = true, autopause = false, hideDisplay = false;
    public bool showHealthBars = true, moveMapScreenEdge = true;
    public int zoomSpeed = 100, rotateSpeed = 100, panSpeed = 100;

    // Campaign
    public int campaignDifficulty = 1;
    /// <summary>
    /// Parallel lists: index m is the mission, one holds the highest difficulty completed, the
    /// other the highest tech shown.
    /// </summary>
    public List<int> campaignCompletedDifficulty, campaignTechShownDifficulty;

    // Skirmish Game
    public int mapX = 25, mapZ = 25, tileMaxHeight = 7;
    public int mapGenerationWater = 1, mapGenerationSeed = 0;
    public float mapGenerationScale = 0.2f;
    public bool mapGenerationHexagon = true;
    public bool mapGenerationIsland = false;
    public int mapGenerationEnvironmentObjects = 4;
    public float mapGenerationMetalFrequency = 10;
    public float mapGenerationSteamFrequency = 5;
    public float mapGenerationRockFrequency = 0;
    public int mapGenerationRivers = 0;
    public int mapGenerationRiverSize = 1;
    public int mapGenerationMountains = 0;
    public int playerCount = 2;
    public int difficulty = 1;

    // Selected Mission
    public string missionType = "";
    public int missionID = 0;
    public string missionName, missionFileName;

    public void LoadData()
    {
        // Fresh lists mean a reload replaces any earlier progress; they must exist before
        // SetCampaignProgress runs.
        campaignCompletedDifficulty = new List<int>();
        campaignTechShownDifficulty = new List<int>();

        // Create new settings file if one does not exist
        if (!File.Exists(FileManager.GetFileSettings()))
        {
            // Writes the current field values, so the first run saves defaults and the Load below
            // always finds a file.
            SaveData();
        }

        // Set Number formatting
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        // Applies to the whole thread, so float.Parse below reads "0.2" with a dot and later
        // formatting on this thread follows it too.
        Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

        // Settings
        XmlDocument doc = new XmlDocument();
        // With no resolver the loader does not fetch external DTDs or entities.
        doc.XmlResolver = null;
        doc.Load(FileManager.GetFileSettings());
        // If the file has no /Data/Settings element, node is null and the reads below throw.
        XmlNode node = doc.SelectSingleNode("/Data/Settings");
        // Clamps to a valid index of difficultyName, e.g. a stored 9 with 4 names becomes 3.
        campaignDifficulty = Mathf.Clamp(GetInt(node, "campaignDifficulty", campaignDifficulty), 0, Game.difficultyName.Count - 1);
        musicVolume = GetInt(node, "musicVolume", musicVolume);
        effectsVolume = GetInt(node, "effectsVolume", effectsVolume);
        uiScale = GetFloat(node, "uiScale", uiScale);
        resolution = GetString(node, "resolution", resolution);
        fullscreen = GetBool(node, "fullscreen", fullscreen);
        shadows = GetBool(node, "shadows", shadows);
        autopause = GetBool(node, "autopause", autopause);
        hideDisplay = GetBool(node, "hideDisplay", hideDisplay);
        showHealthBars = GetBool(node, "showHealthBars", showHealthBars);
        moveMapScreenEdge = GetBool(node, "moveMapScreenEdge", moveMapScreenEdge);
        // From here the defaults are fixed literals, not the current fields, so a missing key
        // resets the value instead of keeping it.
        rotateSpeed = GetInt(node, "rotateSpeed", 100);
        zoomSpeed = GetInt(node, "zoomSpeed", 100);
        panSpeed = GetInt(node, "panSpeed", 100);

        // Skirmish Game
        mapGenerationSeed = GetInt(node, "mapGenerationSeed", 0);
        mapX = GetInt(node, "mapX", 25);
        mapZ = GetInt(node, "mapZ", 25);
        tileMaxHeight = GetInt(node, "tileMaxHeight", 7);
        mapGenerationWater = GetInt(node, "mapGenerationWater", 1);
        mapGenerationScale = GetFloat(node, "mapGenerationScale", 0.2f);
        mapGenerationHexagon = GetBool(node, "mapGenerationHexagon", true);
        mapGenerationIsland = GetBool(node, "mapGenerationIsland", false);
        mapGenerationEnvironmentObjects = GetInt(node, "mapGenerationEnvironmentObjects", 4);
        // Frequencies are saved from floats and read back as floats, so a fractional value like 2.5
        // keeps its fraction.
        mapGenerationMetalFrequency = GetFloat(node, "mapGenerationMetalFrequency", 10);
        mapGenerationSteamFrequency = GetFloat(node, "mapGenerationSteamFrequency", 5);
        mapGenerationRockFrequency = GetFloat(node, "mapGenerationRockFrequency", 0);
        mapGenerationRivers = GetInt(node, "mapGenerationRivers", 0);
        mapGenerationRiverSize = GetInt(node, "mapGenerationRiverSize", 1);
        mapGenerationMountains = GetInt(node, "mapGenerationMountains", 0);
        playerCount = GetInt(node, "playerCount", 2);
        difficulty = Mathf.Clamp(GetInt(node, "difficulty", difficulty), 0, Game.difficultyName.Count - 1);

        // Mission
        missionType = GetString(node, "missionType", "skirmish");
        missionID = GetInt(node, "missionID", 0);
        missionName = GetString(node, "missionName", "");
        missionFileName = GetString(node, "missionFileName", "");

        // Create new campaign file if one does not exist
        if (!File.Exists(FileManager.GetFileCampaign()))
        {
            SaveCampaignData();
        }

        // Campaign Missions
        doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(FileManager.GetFileCampaign());
        // Each Mission element carries i, d and t attributes; a missing one reads as 0.
        XmlNodeList nodeList = doc.SelectNodes("/Data/Missions/Mission");
        foreach (XmlNode missionNode in nodeList)
        {
            // save is false so loading does not rewrite the file; since progress only rises,
            // duplicate entries for one mission keep the highest values.
            SetCampaignProgress(GetInt(missionNode, "i"), GetInt(missionNode, "d"), GetInt(missionNode, "t"), false);
        }

        // Applies the loaded fullscreen flag to the display.
        Screen.fullScreen = fullscreen;
    }

    /// <summary>
    /// Both lists grow together so index m is always valid in each; new missions start at -1 (not
    /// won, below Easy) completed and 0 tech shown. A negative m throws.
    /// </summary>
    public void SetCampaignProgress(int m, int d, int t, bool save = false)
    {
        // Grows both lists together, e.g. m = 3 with Count 1 adds three entries, giving Count 4.
        while(campaignTechShownDifficulty.Count <= m)
        {
            campaignTechShownDifficulty.Add(0);
            campaignCompletedDifficulty.Add(-1);
        }

        bool changed = false;

        // Only raises progress; a lower or equal value changes nothing.
        if(d > campaignCompletedDifficulty[m])
        {
            campaignCompletedDifficulty[m] = d;
            changed = true;
        }
            
        if(t > campaignTechShownDifficulty[m])
        {
            campaignTechShownDifficulty[m] = t;
            changed = true;
        }

        // The campaign file is written only when asked and only if something rose.
        if (changed && save)
            SaveCampaignData();
    }

    public void SaveData()
    {
        // Empty namespace for the elements created below.
        string nullString = "";

        // Set Number formatting
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

        XmlDocument doc = new XmlDocument();
        XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
        // A new document has no root yet, so this is null and InsertBefore appends the declaration
        // as the first node.
        XmlElement root = doc.DocumentElement;
        doc.InsertBefore(dec, root);

        XmlElement docE = doc.CreateElement(nullString, "Data", nullString);
        doc.AppendChild(docE);

        XmlElement node = doc.CreateElement(nullString, "Settings", nullString);
        docE.AppendChild(node);

        // version is written out but LoadData never reads it back.
        AddElement(node, "version", version);
        AddElement(node, "campaignDifficulty", campaignDifficulty.ToString());
        AddElement(node, "musicVolume", musicVolume.ToString());
        AddElement(node, "effectsVolume", effectsVolume.ToString());
        AddElement(node, "uiScale", uiScale.ToString());
        AddElement(node, "resolution", resolution);
        // bool.ToString gives "True" or "False", which bool.Parse in GetBool accepts.
        AddElement(node, "fullscreen", fullscreen.ToString());
        AddElement(node, "shadows", shadows.ToString());
        AddElement(node, "autopause", autopause.ToString());
        AddElement(node, "hideDisplay", hideDisplay.ToString());
        AddElement(node, "showHealthBars", showHealthBars.ToString());
        AddElement(node, "moveMapScreenEdge", moveMapScreenEdge.ToString());
        AddElement(node, "rotateSpeed", rotateSpeed.ToString());
        AddElement(node, "zoomSpeed", zoomSpeed.ToString());
        AddElement(node, "panSpeed", panSpeed.ToString());

        AddElement(node, "mapGenerationSeed", mapGenerationSeed.ToString());
        AddElement(node, "mapX", mapX.ToString());
        AddElement(node, "mapZ", mapZ.ToString());
        AddElement(node, "tileMaxHeight", tileMaxHeight.ToString());
        AddElement(node, "mapGenerationWater", mapGenerationWater.ToString());
        AddElement(node, "mapGenerationScale", mapGenerationScale.ToString());
        AddElement(node, "mapGenerationHexagon", mapGenerationHexagon.ToString());
        AddElement(node, "mapGenerationIsland", mapGenerationIsland.ToString());
        AddElement(node, "mapGenerationEnvironmentObjects", mapGenerationEnvironmentObjects.ToString());
        AddElement(node, "mapGenerationMetalFrequency", mapGenerationMetalFrequency.ToString());
        AddElement(node, "mapGenerationSteamFrequency", mapGenerationSteamFrequency.ToString());
        AddElement(node, "mapGenerationRockFrequency", mapGenerationRockFrequency.ToString());
        AddElement(node, "mapGenerationRivers", mapGenerationRivers.ToString());
        AddElement(node, "mapGenerationRiverSize", mapGenerationRiverSize.ToString());
        AddElement(node, "mapGenerationMountains", mapGenerationMountains.ToString());
        AddElement(node, "playerCount", playerCount.ToString());
        AddElement(node, "difficulty", difficulty.ToString());

        AddElement(node, "missionType", missionType);
        AddElement(node, "missionID", missionID.ToString());
        AddElement(node, "missionName", missionName);
        AddElement(node, "missionFileName", missionFileName);

        string fileLocation = FileManager.GetFileSettings();
        // Overwrites the whole file each time.
        doc.Save(fileLocation);
    }

    public void SaveCampaignData()
    {
        string nullString = "";

        // Set Number formatting
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

        XmlDocument doc = new XmlDocument();
        XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
        XmlElement root = doc.DocumentElement;
        doc.InsertBefore(dec, root);

        XmlElement docE = doc.CreateElement(nullString, "Data", nullString);
        doc.AppendChild(docE);

        XmlElement missions = doc.CreateElement(nullString, "Missions", nullString);
        docE.AppendChild(missions);

        // One Mission element per list index, with i set to that index so SetCampaignProgress can
        // rebuild the same slots.
        for (int i = 0; i < campaignCompletedDifficulty.Count; i++)
        {
            XmlElement node = doc.CreateElement("Mission");
            node.SetAttribute("i", i.ToString());
            node.SetAttribute("d", campaignCompletedDifficulty[i].ToString());
            node.SetAttribute("t", campaignTechShownDifficulty[i].ToString());
            missions.AppendChild(node);
        }

        string fileLocation = FileManager.GetFileCampaign();
        doc.Save(fileLocation);
    }

    public static void AddElement(XmlElement currentNode, string elementName, string elementValue)
    {
        // Builds an element holding one text node with the value.
        XmlElement newNode = currentNode.OwnerDocument.CreateElement(elementName);
        XmlText textNode = currentNode.OwnerDocument.CreateTextNode(elementValue);
        newNode.AppendChild(textNode);
        currentNode.AppendChild(newNode);
    }

    public static bool Valid(XmlNode node, string value)
    {
        // True if the key exists either as a child element or as an attribute.
        return (node[value] != null || node.Attributes[value] != null);
    }

    public static int GetInt(XmlNode node, string value, int def = 0)
    {
        // A child element wins over an attribute of the same name; with neither present, def is
        // returned; text that does not parse throws FormatException.
        return (node[value] != null) ? int.Parse(node[value].InnerText) : ((node.Attributes[value] != null) ? int.Parse(node.Attributes[value].InnerText) : def);
    }

    public static float GetFloat(XmlNode node, string value, float def = 0)
    {
        return (node[value] != null) ? float.Parse(node[value].InnerText) : ((node.Attributes[value] != null) ? float.Parse(node.Attributes[value].InnerText) : def);
    }

    public static bool GetBool(XmlNode node, string value, bool def = false)
    {
        return (node[value] != null) ? bool.Parse(node[value].InnerText) : ((node.Attributes[value] != null) ? bool.Parse(node.Attributes[value].InnerText) : def);
    }

    public static string GetString(XmlNode node, string value, string def = "")
    {
        // Returns the raw inner text, so an empty element gives an empty string, not def.
        return (node[value] != null) ? node[value].InnerText : ((node.Attributes[value] != null) ? node.Attributes[value].InnerText : def);
    }

    /// <summary>
    /// Volume is clamped to 0 to 100, e.g. 130 saves as 100.
    /// </summary>
    public void SetMusicVolume(int v) { musicVolume = Mathf.Clamp(v, 0, 100); SaveData(); }
    public void SetEffectsVolume(int v) { effectsVolume = Mathf.Clamp(v, 0, 100); SaveData(); }
    public void SetResolution(string v) { resolution = v; SaveData(); }
    public void SetUIScale(float v) { uiScale = Mathf.Clamp(v, 0.5f, 2); SaveData(); }
    /// <summary>
    /// Saved first, then applied to the display.
    /// </summary>
    public void SetFullScreen(bool v) { fullscreen = v; SaveData(); Screen.fullScreen = fullscreen; }
    public void SetShadows(bool v) { shadows = v; SaveData(); }
    public void SetAutoPause(bool v) { autopause = v; SaveData(); }
    public void SetHideDisplay(bool v) { hideDisplay = v; SaveData(); }
    public void SetShowHealthBars(bool v) { showHealthBars = v; SaveData(); }
    public void SetMoveMapScreenEdge(bool v) { moveMapScreenEdge = v; SaveData(); }
    /// <summary>
    /// Camera speeds are kept in 20 to 300, e.g. 10 saves as 20.
    /// </summary>
    public void SetZoomSpeed(int v) { zoomSpeed = Mathf.Clamp(v, 20, 300); SaveData(); }
    public void SetPanSpeed(int v) { panSpeed = Mathf.Clamp(v, 20, 300); SaveData(); }
    public void SetRotateSpeed(int v) { rotateSpeed = Mathf.Clamp(v, 20, 300); SaveData(); }

    public void SaveSkirmishSettings(GamePreview game)
    {
        // Copies every skirmish map option from the preview, then writes them in one save.
        mapGenerationSeed = game.mapGenerationSeed;
        mapX = game.mapX;
        mapZ = game.mapZ;
        tileMaxHeight = game.tileMaxHeight;
        mapGenerationWater = game.mapGenerationWater;
        mapGenerationScale = game.mapGenerationScale;
        mapGenerationHexagon = game.mapGenerationHexagon;
        mapGenerationIsland = game.mapGenerationIsland;
        mapGenerationEnvironmentObjects = game.mapGenerationEnvironmentObjects;
        mapGenerationMetalFrequency = game.mapGenerationMetalFrequency;
        mapGenerationSteamFrequency = game.mapGenerationSteamFrequency;
        mapGenerationRockFrequency = game.mapGenerationRockFrequency;
        mapGenerationRivers = game.mapGenerationRivers;
        mapGenerationRiverSize = game.mapGenerationRiverSize;
        mapGenerationMountains = game.mapGenerationMountains;
        playerCount = game.playerCount;
        difficulty = game.difficulty;
        SaveData();
    }

    public void SetMission(string type, int id = 0, string name = "", string fileName = "")
    {
        // Fields left out default to 0 and empty strings, replacing earlier mission details.
        missionType = type;
        missionID = id;
        missionName = name;
        missionFileName = fileName;
        SaveData();
    }
}
