/*
 * Rebuilds a whole game state from a level's XML, read either from a bundled text asset or from a
 * file in the saves or editor folder. Load checks the map header, resets the map on the shared
 * Game object and reads its settings. It then builds the players, makes two passes over the tile
 * records (terrain and resources first, buildings second), and loads projectiles, timers and
 * events. Last it derives adjacency, territory and the map meshes. The Get helpers read a named
 * value from either a child element or an attribute, so a file may use either form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class MapLoader
{
    /// <summary>
    /// Returns true only after the whole state is built; a missing file, an unknown type, a bad
    /// header or a bad record returns false. The first two also switch to the Menu scene.
    /// "Campaign" reads from Resources, while "Skirmish", "Save" and "Editor-New" share the saves
    /// folder and "Editor" uses the editor folder.
    /// </summary>
    public static bool Load(Game game, string fileName, string type)
    {
        // float.Parse and int.Parse in the helpers use the thread culture, so fixing it to en-US
        // makes "0.2" parse with a dot on any system locale; the setting stays on this thread
        // after Load returns.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
        XmlDocument input = new XmlDocument();
        // With no resolver, external DTDs or entities named in the document are not fetched while
        // it loads.
        input.XmlResolver = null;
        switch (type)
        {
            case "Campaign":
                {
                    // The path is relative to a Resources folder and is given without a file
                    // extension.
                    TextAsset textAsset = Resources.Load<TextAsset>("Campaign/" + fileName);
                    input.LoadXml(textAsset.text);
                    break;
                }
            case "Skirmish":
            case "Save":
            case "Editor-New":
                // The full path is rebuilt for the check, the log line and the load; all three
                // must stay the same.
                if (!File.Exists(FileManager.BuildLevelFilePath(FileManager.GetFolderSaves(), fileName)))
                {
                    Debug.Log("File not found: " + FileManager.BuildLevelFilePath(FileManager.GetFolderSaves(), fileName));
                    SceneManager.LoadScene("Menu");
                    return false;
                }
                input.Load(FileManager.BuildLevelFilePath(FileManager.GetFolderSaves(), fileName));
                break;
            case "Editor":
                if (!File.Exists(FileManager.BuildLevelFilePath(FileManager.GetFolderEditor(), fileName)))
                {
                    Debug.Log("File not found: " + FileManager.BuildLevelFilePath(FileManager.GetFolderEditor(), fileName));
                    SceneManager.LoadScene("Menu");
                    return false;
                }
                input.Load(FileManager.BuildLevelFilePath(FileManager.GetFolderEditor(), fileName));
                break;
            // Any other type string is rejected before anything on the Game object is touched.
            default:
                game.ui.console.Output("Invalid save file type \"" + type + "\"", "white");
                SceneManager.LoadScene("Menu");
                return false;
        }

        // Valid only checks that these values are present; a value that is present but not numeric
        // throws later in GetInt.
        XmlNode node = input.SelectSingleNode("/Data/Map");
        if (!Valid(node, "mapX") || !Valid(node, "mapZ"))
        {
            game.ui.console.Output("Load Error: Invalid map size provided", game.ui.console.consoleColor4);
            return false;
        }
        if (!Valid(node, "playerCount"))
        {
            game.ui.console.Output("Load Error: Invalid playerCount", game.ui.console.consoleColor4);
            return false;
        }
        if (!Valid(node, "gameMode"))
        {
            game.ui.console.Output("Load Error: Invalid gameMode", game.ui.console.consoleColor4);
            return false;
        }

        // mapX, mapZ and playerCount are read twice, here with default 0 and below with other
        // defaults, but Valid has already required them, so both reads give the file's value and
        // the defaults never apply.
        game.ClearMap();
        game.mapX = GetInt(node, "mapX", 0);
        game.mapZ = GetInt(node, "mapZ", 0);
        game.playerCount = GetInt(node, "playerCount", 0);
        // The file's gameMode can only switch the game into "Campaign", and never while editing;
        // any other value leaves game.gameMode as it was.
        if (game.gameMode != "Editor")
        {
            if (GetString(node, "gameMode", "") == "Campaign")
                game.gameMode = "Campaign";
        }
        game.missionID = GetInt(node, "missionID", -1);
        game.mapGenerationWater = GetInt(node, "mapGenerationWater", 1);
        game.elapsedTime = GetFloat(node, "elapsedTime", 1f);
        // Clamped to the index range of difficultyName: with 5 names a stored 9 becomes 4 and -2
        // becomes 0. Campaign and Editor loads then replace it with the user's setting.
        game.campaignDifficulty = Mathf.Clamp(GetInt(node, "campaignDifficulty", 1), 0, Game.difficultyName.Count - 1);
        if (type == "Campaign" || type == "Editor")
            game.campaignDifficulty = game.settings.campaignDifficulty;
        game.mapGenerationSeed = GetInt(node, "mapGenerationSeed", 0);
        game.mapX = GetInt(node, "mapX", 25);
        game.mapZ = GetInt(node, "mapZ", 25);
        game.tileMaxHeight = GetInt(node, "tileMaxHeight", 7);
        game.mapGenerationWater = GetInt(node, "mapGenerationWater", 1);
        game.mapGenerationScale = GetFloat(node, "mapGenerationScale", 0.2f);
        game.mapGenerationHexagon = GetBool(node, "mapGenerationHexagon", true);
        game.mapGenerationIsland = GetBool(node, "mapGenerationIsland", false);
        game.mapGenerationEnvironmentObjects = GetInt(node, "mapGenerationEnvironmentObjects", 4);
        game.mapGenerationMetalFrequency = GetFloat(node, "mapGenerationMetalFrequency", 10);
        game.mapGenerationSteamFrequency = GetFloat(node, "mapGenerationSteamFrequency", 5);
        game.mapGenerationRockFrequency = GetFloat(node, "mapGenerationRockFrequency", 0);
        game.mapGenerationRivers = GetInt(node, "mapGenerationRivers", 0);
        game.mapGenerationRiverSize = GetInt(node, "mapGenerationRiverSize", 1);
        game.mapGenerationMountains = GetInt(node, "mapGenerationMountains", 0);
        // With no stored placement seed, it falls back to the generation seed read just above.
        game.mapPlacementSeed = GetInt(node, "mapPlacementSeed", game.mapGenerationSeed);
        game.mapPlacementRandom = GetBool(node, "mapPlacementRandom", false);
        game.playerCount = GetInt(node, "playerCount", 2);
        game.difficulty = Mathf.Clamp(GetInt(node, "difficulty", 4), 0, Game.difficultyName.Count - 1);
        // Every slot gets a fresh Player before the records fill it, so the records can index any
        // slot below playerCount.
        game.players = new Player[game.playerCount];
        for (int index = 0; index < game.playerCount; ++index)
            game.players[index] = new Player();

        game.activeTiles = new List<Tile>();
        // The grid has a one-cell border on every side: indices run 0..mapX+1, so mapX 25 gives 27
        // columns. Every cell starts at height 0 and is overwritten only where a tile record
        // exists.
        game.tiles = new Tile[game.mapX + 2, game.mapZ + 2];
        for (int cx = 0; cx <= game.mapX + 1; ++cx)
            for (int cz = 0; cz <= game.mapZ + 1; ++cz)
                game.tiles[cx, cz] = new Tile(game, cx, 0, cz, -1);
        // Scaled time stops while records are read. The saved scale is put back before returning
        // true and on the player-count and tile-location errors below.
        float timeScale = Time.timeScale;
        Time.timeScale = 0.0f;
        game.activeTiles = new List<Tile>();
        game.activeDebrisTiles = new List<Tile>();
        game.activeDebrisTilesRemove = new List<Tile>();
        XmlNodeList playerNodes = input.SelectNodes("/Data/Players/Player");
        // Each player slot needs exactly one record; 3 records for a playerCount of 2 fail here.
        if (playerNodes.Count != game.playerCount)
        {
            game.ui.console.Output("Load Error: Invalid number of player records: " + playerNodes.Count + "/" + game.playerCount, game.ui.console.consoleColor4);
            Time.timeScale = timeScale;
            return false;
        }
        foreach (XmlNode playerNode in playerNodes)
        {
            // The slot comes from the record's own "player" value, not from its position in the
            // list.
            int playerIndex = GetInt(playerNode, "player", 0);
            game.players[playerIndex].Setup(game, playerIndex, GetInt(playerNode, "difficulty", 0));
            game.players[playerIndex].SetColor(GetFloat(playerNode, "colorR", 0.0f), GetFloat(playerNode, "colorG", 0.0f), GetFloat(playerNode, "colorB", 0.0f));
            game.players[playerIndex].targetUpgrade = GetInt(playerNode, "targetUpgrade", -1);
            // Each group lists its tiles by x/z, and each pair is turned into a Tile through
            // GetTileFromC with y 0.
            foreach (XmlNode groupNode in playerNode.SelectNodes("groups/group"))
            {
                int group = GetInt(groupNode, "n", 0);
                foreach (XmlNode groupTileNode in groupNode.SelectNodes("t"))
                    game.players[playerIndex].controlGroups[group].Add(game.GetTileFromC(new Vector3(GetInt(groupTileNode, "x", 0), 0.0f, GetInt(groupTileNode, "z", 0))));
            }
            // Both lists are cleared and refilled in step, so index i in baseSize and baseType
            // describes the same base.
            game.players[playerIndex].baseSize.Clear();
            game.players[playerIndex].baseType.Clear();
            foreach (XmlNode baseNode in playerNode.SelectNodes("bases/base"))
            {
                game.players[playerIndex].baseSize.Add(GetInt(baseNode, "size", 1));
                game.players[playerIndex].baseType.Add(GetInt(baseNode, "type", (int)BaseType.Core));
            }
            // Flag "a" is availability and "u" is unlocked; upgrades that are not listed keep the
            // values the Player started with.
            foreach (XmlNode upgradeNode in playerNode.SelectNodes("upgrades/u"))
            {
                int upgradeID = GetInt(upgradeNode, "id", 0);
                game.players[playerIndex].upgrades[upgradeID].available = GetBool(upgradeNode, "a", false);
                game.players[playerIndex].upgrades[upgradeID].unlocked = GetBool(upgradeNode, "u", false);
            }
            // Building data is refreshed once after upgrades are applied and again below after
            // building availability changes.
            game.players[playerIndex].UpdateBuildingDataUpgrades();
            XmlNodeList xmlBuildings = playerNode.SelectNodes("buildings/b");
            // A campaign first disables every building, so only those listed with a="true" become
            // available. Other load types keep the Player's own defaults for buildings not listed.
            if (type == "Campaign")
                for (int buildingID = 0; buildingID < game.players[playerIndex].buildingAvailable.Length; ++buildingID)
                    game.players[playerIndex].buildingAvailable[buildingID] = false;
            foreach (XmlNode xmlBuilding in xmlBuildings)
            {
                int buildingID = GetInt(xmlBuilding, "id", 0);
                game.players[playerIndex].buildingAvailable[buildingID] = GetBool(xmlBuilding, "a", false);
            }
            game.players[playerIndex].UpdateBuildingDataUpgrades();
            game.players[playerIndex].aiDensity = GetInt(playerNode, "aiDensity", 0);
            game.players[playerIndex].aiBuildDelay = GetFloat(playerNode, "aiBuildDelay", 0.0f);
            game.players[playerIndex].aiBuildDelayRemaining = GetFloat(playerNode, "aiBuildDelayRemaining", 0.0f);
            game.players[playerIndex].rebuildOnly = GetBool(playerNode, "rebuildOnly", false);
            // Each weight is stored at the index given by its record's id.
            foreach (XmlNode weightNode in playerNode.SelectNodes("aiBuildingBuildWeights/aiBuildingBuildWeight"))
                game.players[playerIndex].aiBuildingBuildWeight[GetInt(weightNode, "id", 0)] = GetFloat(weightNode, "aiBuildingBuildWeight", 0.0f);
        }
        // The first player becomes the local player.
        game.currentPlayer = 0;
        if (game.players == null)
        {
            Debug.Log("Map load error");
            SceneManager.LoadScene("Menu");
            game.ui.console.Output("Load Error: Invalid number of player records: 0", game.ui.console.consoleColor4);
            return false;
        }
        game.player = game.players[game.currentPlayer];
        // First pass: terrain, resources, environment objects and last-built IDs. Buildings wait
        // for the second pass, so each tile's height and type are set by then.
        foreach (XmlNode tileNode in input.SelectNodes("/Data/Tiles/T"))
        {
            int cx = GetInt(tileNode, "x", -1);
            int cz = GetInt(tileNode, "z", -1);
            // Border cells are valid locations: x may run from 0 to mapX+1. A missing coordinate
            // reads as -1 and fails here.
            if (cx < 0 || cx > game.mapX + 1 || (cz < 0 || cz > game.mapZ + 1))
            {
                game.ui.console.Output("Load Error: Invalid tile location: " + cx + "," + cz + " with map size " + game.mapX + "," + game.mapZ, game.ui.console.consoleColor4);
                Time.timeScale = timeScale;
                return false;
            }

            Tile tile = game.tiles[cx, cz];
            // The first argument is the height from "y" and the second the tile type from "t".
            tile.SetY(GetInt(tileNode, "y", -1), GetInt(tileNode, "t", -1));
            tile.AddRock(false);
            tile.AddMetal(false);
            // Metal is restored from the "m" flag, using prefab slot 1 turned about Y by "mr"
            // degrees; steam below does the same with "s", "sr" and slot 4.
            if (GetBool(tileNode, "m", false))
            {
                tile.hasMetal = true;
                tile.metalObject = UnityEngine.Object.Instantiate(game.environmentObjects[1], tile.p, Quaternion.Euler(0.0f, GetFloat(tileNode, "mr", 0.0f), 0.0f), game.folderEnvironment.transform);
            }
            tile.AddSteam(false);
            if (GetBool(tileNode, "s", false))
            {
                tile.hasSteam = true;
                tile.steamObject = UnityEngine.Object.Instantiate(game.environmentObjects[4], tile.p, Quaternion.Euler(0.0f, GetFloat(tileNode, "sr", 0.0f), 0.0f), game.folderEnvironment.transform);
            }
            // Objects already on the tile are destroyed and the list is cleared, so the "E"
            // records replace them rather than add to them.
            foreach (GameObject environmentObject in tile.environmentObjects)
                UnityEngine.Object.Destroy(environmentObject);
            tile.environmentObjects.Clear();
            // The positions are world coordinates from the record, and the prefab is picked by the
            // tile's environmentType.
            foreach (XmlNode environmentNode in tileNode.SelectNodes("E"))
                tile.environmentObjects.Add(UnityEngine.Object.Instantiate(game.environmentObjects[tile.tileData.environmentType], new Vector3(GetFloat(environmentNode, "x", 0.0f), GetFloat(environmentNode, "y", 0.0f), GetFloat(environmentNode, "z", 0.0f)), Quaternion.Euler(0.0f, GetFloat(environmentNode, "r", 0.0f), 0.0f), game.folderEnvironment.transform));
            // Each "L" record stores, for player "p", the building ID "b".
            foreach (XmlNode lastBuildingNode in tileNode.SelectNodes("L"))
                tile.lastBuildingID[GetInt(lastBuildingNode, "p", 0)] = GetInt(lastBuildingNode, "b", 0);
        }
        // Second pass over the same records, repeating the bounds check, because a record is only
        // looked at again here if it has a building.
        foreach (XmlNode tileNode in input.SelectNodes("/Data/Tiles/T"))
        {
            int cx = GetInt(tileNode, "x", -1);
            int cz = GetInt(tileNode, "z", -1);
            if (cx < 0 || cx > game.mapX + 1 || (cz < 0 || cz > game.mapZ + 1))
            {
                game.ui.console.Output("Load Error: Invalid tile location: " + cx + "," + cz + " with map size " + game.mapX + "," + game.mapZ, game.ui.console.consoleColor4);
                Time.timeScale = timeScale;
                return false;
            }
            Tile tile = game.tiles[cx, cz];
            // Construction state is restored before tile.Update() runs. Metal, energy, health,
            // shield and cooldowns are written after that call, so the saved values are the ones
            // that remain.
            if (Valid(tileNode, "buildingID"))
            {
                tile.AddBuilding(GetInt(tileNode, "player", 0), GetInt(tileNode, "buildingID", 0), false);
                tile.constructing = true;
                tile.constructionTimeRemaining = GetFloat(tileNode, "constructionTimeRemaining", 0.0f);
                tile.Update();
                tile.metal = GetFloat(tileNode, "metal", 0.0f);
                tile.energy = GetFloat(tileNode, "energy", 0.0f);
                tile.health = GetFloat(tileNode, "health", 0.0f);
                tile.shield = GetFloat(tileNode, "shield", 0.0f);
                tile.shieldSize = GetFloat(tileNode, "shieldSize", 0.0f);
                tile.healCooldown = GetFloat(tileNode, "healCooldown", 0.0f);
                tile.shockedTimeRemaining = GetFloat(tileNode, "shockedTimeRemaining", 0.0f);
                // A tile with player -1 is skipped, because -1 would be out of range for
                // playerTerritory.
                if (tile.player != -1)
                    tile.playerTerritory[tile.player] = GetBool(tileNode, "territory", false);
                // Turret state is read only when the building's prefab marks it as a turret; other
                // buildings ignore these values.
                if (game.prefabBuildings[tile.buildingID].GetComponent<Building>().isTurret)
                {
                    tile.reloadRemaining = GetFloat(tileNode, "reloadRemaining", 0.0f);
                    tile.roamTime = GetFloat(tileNode, "roamTime", 0.0f);
                    tile.nextCannon = GetInt(tileNode, "nextCannon", 0);
                    // A target is restored only when both of its coordinates are present;
                    // otherwise it stays unset.
                    if (Valid(tileNode, "roamTargetX") && Valid(tileNode, "roamTargetZ"))
                        tile.roamTarget = game.tiles[GetInt(tileNode, "roamTargetX", 0), GetInt(tileNode, "roamTargetZ", 0)];
                    if (Valid(tileNode, "weaponTargetX") && Valid(tileNode, "weaponTargetZ"))
                        tile.weaponTarget = game.tiles[GetInt(tileNode, "weaponTargetX", 0), GetInt(tileNode, "weaponTargetZ", 0)];
                    // The stored angles are applied as Rotate steps to the newly made parts:
                    // rotation1 about Y, rotation2 about Z.
                    tile.building.turretRotate1.transform.Rotate(new Vector3(0.0f, GetFloat(tileNode, "rotation1", 0.0f), 0.0f));
                    tile.building.turretRotate2.transform.Rotate(new Vector3(0.0f, 0.0f, GetFloat(tileNode, "rotation2", 0.0f)));
                }
                tile.DamageBuilding(0.0f);
                // Shield buildings get ManageShield called once their shield values are loaded.
                if (tile.isShield)
                    tile.ManageShield();
                // With no stored value, modeTarget defaults to 3 and modePriority to 0.
                tile.modeTarget = GetInt(tileNode, "modeTarget", 3);
                tile.modePriority = GetInt(tileNode, "modePriority", 0);
                // The shocked flag is not stored; it comes from the remaining shock time, so 0.5
                // seconds left marks the tile as shocked.
                if (tile.shockedTimeRemaining > 0.0f)
                    tile.shocked = true;
            }
        }
        // Each projectile is made from prefabProjectiles[type] at x/y/z with the stored rotation
        // quaternion (rx, ry, rz, rw). Setup gets the origin and target tiles.
        foreach (XmlNode projectileNode in input.SelectNodes("/Data/Projectiles/P"))
        {
            GameObject projectileObject = UnityEngine.Object.Instantiate(game.prefabProjectiles[GetInt(projectileNode, "type", 0)], new Vector3(GetFloat(projectileNode, "x", 0.0f), GetFloat(projectileNode, "y", 0.0f), GetFloat(projectileNode, "z", 0.0f)), new Quaternion(GetFloat(projectileNode, "rx", 0.0f), GetFloat(projectileNode, "ry", 0.0f), GetFloat(projectileNode, "rz", 0.0f), GetFloat(projectileNode, "rw", 0.0f)), game.folderProjectiles.transform);
            Projectile projectile = projectileObject.GetComponent<Projectile>();
            projectile.Setup(game, GetInt(projectileNode, "player", -1), game.tiles[GetInt(projectileNode, "tileX", 0), GetInt(projectileNode, "tileZ", 0)], game.tiles[GetInt(projectileNode, "tileTargetX", 0), GetInt(projectileNode, "tileTargetZ", 0)], GetFloat(projectileNode, "damage", 0.0f), GetFloat(projectileNode, "range", 0.0f), true);
            // These fields are assigned after Setup, so the saved flight state replaces whatever
            // Setup set; range is passed to Setup and written again.
            projectile.style = GetInt(projectileNode, "style", 0);
            projectile.speed = GetFloat(projectileNode, "speed", 0.0f);
            projectile.range = GetFloat(projectileNode, "range", 0.0f);
            projectile.target = new Vector3(GetFloat(projectileNode, "targetX", 0.0f), GetFloat(projectileNode, "targetY", 0.0f), GetFloat(projectileNode, "targetZ", 0.0f));
            projectile.distance = GetFloat(projectileNode, "distance", 0.0f);
            projectile.missleAngle = GetFloat(projectileNode, "missleAngle", 0.0f);
            projectile.health = GetFloat(projectileNode, "health", 0.0f);
        }
        // Each timer value goes to the index given by "i".
        foreach (XmlNode timerNode in input.SelectNodes("/Data/Timers/Timer"))
            game.timer[GetInt(timerNode, "i", 0)] = GetFloat(timerNode, "t", 0f);
        // Existing events are cleared. AddEvent and AddElement each append, so the new item is
        // always the last entry of its list.
        game.events.events.Clear();
        foreach (XmlNode eventNode in input.SelectNodes("/Data/Events/Event"))
        {
            game.events.AddEvent();
            Event ev = game.events.events[game.events.events.Count - 1];
            ev.name = GetString(eventNode, "name", "Event");
            ev.active = GetBool(eventNode, "active", false);
            ev.log = GetBool(eventNode, "log", true);
            foreach (XmlNode triggerNode in eventNode.SelectNodes("Triggers/Trigger"))
            {
                ev.AddElement("Trigger");
                Element element = ev.triggers[ev.triggers.Count - 1];
                // The element's template is picked by id from eventElements before its variables
                // are filled; the variables are kept as raw strings at their ids.
                element.SetEventElement(game.events.eventElements[GetInt(triggerNode, "id", 0)]);
                foreach (XmlNode varNode in triggerNode.SelectNodes("Variables/var"))
                    element.var[GetInt(varNode, "id", 0)] = GetString(varNode, "v", string.Empty);
            }
            foreach (XmlNode actionNode in eventNode.SelectNodes("Actions/Action"))
            {
                ev.AddElement("Action");
                Element element = ev.actions[ev.actions.Count - 1];
                element.SetEventElement(game.events.eventElements[GetInt(actionNode, "id", 0)]);
                foreach (XmlNode varNode in actionNode.SelectNodes("Variables/var"))
                    element.var[GetInt(varNode, "id", 0)] = GetString(varNode, "v", string.Empty);
            }
        }

        // Normal time resumes before the derived data is built.
        Time.timeScale = timeScale;
        // Adjacency is built for every cell, border included, from the tiles within range 1.
        for (int cx = 0; cx <= game.mapX + 1; ++cx)
            for (int cz = 0; cz <= game.mapZ + 1; ++cz)
                game.tiles[cx, cz].adjacentTiles = game.GetTilesInRange(game.tiles[cx, cz].cc, 1, 1, true, true, false, false);
        // The number of mesh sections along each axis is computed from the playable size, without
        // the border cells.
        game.mapMeshSizeX = Mathf.CeilToInt(game.mapX / game.mapMeshSectionSize);
        game.mapMeshSizeZ = Mathf.CeilToInt(game.mapZ / game.mapMeshSectionSize);

        // The map is marked complete before the territory update and the mesh steps run.
        game.mapGenerationComplete = true;

        game.UpdateTileTerritory();
        game.GenerateMapMesh("top", -1);
        game.GenerateMapMesh("side", -1);
        // The bottom plane sits just below the water level: with water 1 and a tileHeight of 0.5
        // it lands at 0.49.
        game.mapBottom.transform.position = new Vector3(0.0f, game.mapGenerationWater * game.tileHeight - 0.01f, 0.0f);
        game.FinalizeMap();
        game.ui.console.Output("Game loaded", game.ui.console.consoleColor1);
        return true;
    }

    /// <summary>
    /// True when a child element or an attribute has this name; it checks only that the value is
    /// present, not its content.
    /// </summary>
    public static bool Valid(XmlNode node, string value)
    {
        return node[value] != null || node.Attributes[value] != null;
    }

    /// <summary>
    /// A child element takes precedence over an attribute: &lt;T
    /// x="3"&gt;&lt;x&gt;5&lt;/x&gt;&lt;/T&gt; gives 5. The default is used only when both are
    /// missing; text that is not a number throws.
    /// </summary>
    public static int GetInt(XmlNode node, string value, int def = 0)
    {
        return node[value] != null ? int.Parse(node[value].InnerText) : (node.Attributes[value] != null ? int.Parse(node.Attributes[value].InnerText) : def);
    }

    /// <summary>
    /// Parsing uses the current thread culture, which Load sets to en-US first.
    /// </summary>
    public static float GetFloat(XmlNode node, string value, float def = 0.0f)
    {
        return node[value] != null ? float.Parse(node[value].InnerText) : (node.Attributes[value] != null ? float.Parse(node.Attributes[value].InnerText) : def);
    }

    /// <summary>
    /// bool.Parse accepts "true" or "false" in any letter case; "1" or "yes" throws.
    /// </summary>
    public static bool GetBool(XmlNode node, string value, bool def = false)
    {
        return node[value] != null ? bool.Parse(node[value].InnerText) : (node.Attributes[value] != null ? bool.Parse(node.Attributes[value].InnerText) : def);
    }

    /// <summary>
    /// Returns the text unparsed, with the same element-then-attribute order as the other helpers.
    /// </summary>
    public static string GetString(XmlNode node, string value, string def = "")
    {
        return node[value] != null ? node[value].InnerText : (node.Attributes[value] != null ? node.Attributes[value].InnerText : def);
    }
}
