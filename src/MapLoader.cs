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
    public static bool Load(Game game, string fileName, string type)
    {
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
        XmlDocument input = new XmlDocument();
        input.XmlResolver = null;
        switch (type)
        {
            case "Campaign":
                {
                    TextAsset textAsset = Resources.Load<TextAsset>("Campaign/" + fileName);
                    input.LoadXml(textAsset.text);
                    break;
                }
            case "Skirmish":
            case "Save":
            case "Editor-New":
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
            default:
                game.ui.console.Output("Invalid save file type \"" + type + "\"", "white");
                SceneManager.LoadScene("Menu");
                return false;
        }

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

        game.ClearMap();
        game.mapX = GetInt(node, "mapX", 0);
        game.mapZ = GetInt(node, "mapZ", 0);
        game.playerCount = GetInt(node, "playerCount", 0);
        if (game.gameMode != "Editor")
        {
            string str = GetString(node, "gameMode", "");
            if (str == "Campaign")
                game.gameMode = "Campaign";
        }
        game.missionID = GetInt(node, "missionID", -1);
        game.mapGenerationWater = GetInt(node, "mapGenerationWater", 1);
        game.elapsedTime = GetFloat(node, "elapsedTime", 1f);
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
        game.mapPlacementSeed = GetInt(node, "mapPlacementSeed", game.mapGenerationSeed);
        game.mapPlacementRandom = GetBool(node, "mapPlacementRandom", false);
        game.playerCount = GetInt(node, "playerCount", 2);
        game.difficulty = Mathf.Clamp(GetInt(node, "difficulty", 4), 0, Game.difficultyName.Count - 1);
        game.players = new Player[game.playerCount];
        for (int index = 0; index < game.playerCount; ++index)
            game.players[index] = new Player();

        game.activeTiles = new List<Tile>();
        game.tiles = new Tile[game.mapX + 2, game.mapZ + 2];
        for (int cx = 0; cx <= game.mapX + 1; ++cx)
            for (int cz = 0; cz <= game.mapZ + 1; ++cz)
                game.tiles[cx, cz] = new Tile(game, cx, 0, cz, -1);
        float timeScale = Time.timeScale;
        Time.timeScale = 0.0f;
        game.activeTiles = new List<Tile>();
        game.activeDebrisTiles = new List<Tile>();
        game.activeDebrisTilesRemove = new List<Tile>();
        XmlNodeList xmlNodeList1 = input.SelectNodes("/Data/Players/Player");
        if (xmlNodeList1.Count != game.playerCount)
        {
            game.ui.console.Output("Load Error: Invalid number of player records: " + xmlNodeList1.Count + "/" + game.playerCount, game.ui.console.consoleColor4);
            Time.timeScale = timeScale;
            return false;
        }
        foreach (XmlNode xmlNode1 in xmlNodeList1)
        {
            int index1 = GetInt(xmlNode1, "player", 0);
            game.players[index1].Setup(game, index1, GetInt(xmlNode1, "difficulty", 0));
            game.players[index1].SetColor(GetFloat(xmlNode1, "colorR", 0.0f), GetFloat(xmlNode1, "colorG", 0.0f), GetFloat(xmlNode1, "colorB", 0.0f));
            game.players[index1].targetUpgrade = GetInt(xmlNode1, "targetUpgrade", -1);
            XmlNodeList xmlNodeList2 = xmlNode1.SelectNodes("groups/group");
            foreach (XmlNode xmlNode2 in xmlNodeList2)
            {
                int index2 = GetInt(xmlNode2, "n", 0);
                XmlNodeList xmlNodeList3 = xmlNode2.SelectNodes("t");
                foreach (XmlNode xmlNode3 in xmlNodeList3)
                    game.players[index1].controlGroups[index2].Add(game.GetTileFromC(new Vector3(GetInt(xmlNode3, "x", 0), 0.0f, GetInt(xmlNode3, "z", 0))));
            }
            game.players[index1].baseSize.Clear();
            game.players[index1].baseType.Clear();
            XmlNodeList xmlNodeList4 = xmlNode1.SelectNodes("bases/base");
            foreach (XmlNode xmlNode4 in xmlNodeList4)
            {
                game.players[index1].baseSize.Add(GetInt(xmlNode4, "size", 1));
                game.players[index1].baseType.Add(GetInt(xmlNode4, "type", 0));
            }
            xmlNodeList4 = xmlNode1.SelectNodes("upgrades/u");
            foreach (XmlNode xmlNode4 in xmlNodeList4)
            {
                int index2 = GetInt(xmlNode4, "id", 0);
                game.players[index1].upgrades[index2].available = GetBool(xmlNode4, "a", false);
                game.players[index1].upgrades[index2].unlocked = GetBool(xmlNode4, "u", false);
            }
            game.players[index1].UpdateBuildingDataUpgrades();
            XmlNodeList xmlBuildings = xmlNode1.SelectNodes("buildings/b");
            if (type == "Campaign")
                for (int index2 = 0; index2 < game.players[index1].buildingAvailable.Length; ++index2)
                    game.players[index1].buildingAvailable[index2] = false;
            foreach (XmlNode xmlBuilding in xmlBuildings)
            {
                int index2 = GetInt(xmlBuilding, "id", 0);
                game.players[index1].buildingAvailable[index2] = GetBool(xmlBuilding, "a", false);
            }
            game.players[index1].UpdateBuildingDataUpgrades();
            game.players[index1].aiDensity = GetInt(xmlNode1, "aiDensity", 0);
            game.players[index1].aiBuildDelay = GetFloat(xmlNode1, "aiBuildDelay", 0.0f);
            game.players[index1].aiBuildDelayRemaining = GetFloat(xmlNode1, "aiBuildDelayRemaining", 0.0f);
            game.players[index1].rebuildOnly = GetBool(xmlNode1, "rebuildOnly", false);
            xmlNodeList4 = xmlNode1.SelectNodes("aiBuildingBuildWeights/aiBuildingBuildWeight");
            foreach (XmlNode xmlNode4 in xmlNodeList4)
                game.players[index1].aiBuildingBuildWeight[GetInt(xmlNode4, "id", 0)] = GetFloat(xmlNode4, "aiBuildingBuildWeight", 0.0f);
        }
        game.currentPlayer = 0;
        if (game.players == null)
        {
            Debug.Log("Map load error");
            SceneManager.LoadScene("Menu");
            game.ui.console.Output("Load Error: Invalid number of player records: 0", game.ui.console.consoleColor4);
            return false;
        }
        game.player = game.players[game.currentPlayer];
        XmlNodeList xmlNodeList5 = input.SelectNodes("/Data/Tiles/T");
        foreach (XmlNode xmlNode5 in xmlNodeList5)
        {
            int cx = GetInt(xmlNode5, "x", -1);
            int cz = GetInt(xmlNode5, "z", -1);
            if (cx < 0 || cx > game.mapX + 1 || (cz < 0 || cz > game.mapZ + 1))
            {
                game.ui.console.Output("Load Error: Invalid tile location: " + cx + "," + cz + " with map size " + game.mapX + "," + game.mapZ, game.ui.console.consoleColor4);
                Time.timeScale = timeScale;
                return false;
            }

            Tile tile = game.tiles[cx, cz];
            tile.SetY(GetInt(xmlNode5, "y", -1), GetInt(xmlNode5, "t", -1));
            tile.AddRock(false);
            tile.AddMetal(false);
            if (GetBool(xmlNode5, "m", false))
            {
                tile.hasMetal = true;
                tile.metalObject = UnityEngine.Object.Instantiate(game.environmentObjects[1], tile.p, Quaternion.Euler(0.0f, GetFloat(xmlNode5, "mr", 0.0f), 0.0f), game.folderEnvironment.transform);
            }
            tile.AddSteam(false);
            if (GetBool(xmlNode5, "s", false))
            {
                tile.hasSteam = true;
                tile.steamObject = UnityEngine.Object.Instantiate(game.environmentObjects[4], tile.p, Quaternion.Euler(0.0f, GetFloat(xmlNode5, "sr", 0.0f), 0.0f), game.folderEnvironment.transform);
            }
            foreach (GameObject environmentObject in tile.environmentObjects)
                UnityEngine.Object.Destroy(environmentObject);
            tile.environmentObjects.Clear();
            XmlNodeList xmlNodeList2 = xmlNode5.SelectNodes("E");
            foreach (XmlNode xmlNode2 in xmlNodeList2)
                tile.environmentObjects.Add(UnityEngine.Object.Instantiate(game.environmentObjects[tile.tileData.environmentType], new Vector3(GetFloat(xmlNode2, "x", 0.0f), GetFloat(xmlNode2, "y", 0.0f), GetFloat(xmlNode2, "z", 0.0f)), Quaternion.Euler(0.0f, GetFloat(xmlNode2, "r", 0.0f), 0.0f), game.folderEnvironment.transform));
            xmlNodeList2 = xmlNode5.SelectNodes("L");
            foreach (XmlNode xmlNode2 in xmlNodeList2)
                tile.lastBuildingID[GetInt(xmlNode2, "p", 0)] = GetInt(xmlNode2, "b", 0);
        }
        xmlNodeList5 = input.SelectNodes("/Data/Tiles/T");
        foreach (XmlNode xmlNode5 in xmlNodeList5)
        {
            int cx = GetInt(xmlNode5, "x", -1);
            int cz = GetInt(xmlNode5, "z", -1);
            if (cx < 0 || cx > game.mapX + 1 || (cz < 0 || cz > game.mapZ + 1))
            {
                game.ui.console.Output("Load Error: Invalid tile location: " + cx + "," + cz + " with map size " + game.mapX + "," + game.mapZ, game.ui.console.consoleColor4);
                Time.timeScale = timeScale;
                return false;
            }
            Tile tile = game.tiles[cx, cz];
            if (Valid(xmlNode5, "buildingID"))
            {
                tile.AddBuilding(GetInt(xmlNode5, "player", 0), GetInt(xmlNode5, "buildingID", 0), false);
                tile.constructing = true;
                tile.constructionTimeRemaining = GetFloat(xmlNode5, "constructionTimeRemaining", 0.0f);
                tile.Update();
                tile.metal = GetFloat(xmlNode5, "metal", 0.0f);
                tile.energy = GetFloat(xmlNode5, "energy", 0.0f);
                tile.health = GetFloat(xmlNode5, "health", 0.0f);
                tile.shield = GetFloat(xmlNode5, "shield", 0.0f);
                tile.shieldSize = GetFloat(xmlNode5, "shieldSize", 0.0f);
                tile.healCooldown = GetFloat(xmlNode5, "healCooldown", 0.0f);
                tile.shockedTimeRemaining = GetFloat(xmlNode5, "shockedTimeRemaining", 0.0f);
                if (tile.player != -1)
                    tile.playerTerritory[tile.player] = GetBool(xmlNode5, "territory", false);
                if (game.prefabBuildings[tile.buildingID].GetComponent<Building>().isTurret)
                {
                    tile.reloadRemaining = GetFloat(xmlNode5, "reloadRemaining", 0.0f);
                    tile.roamTime = GetFloat(xmlNode5, "roamTime", 0.0f);
                    tile.nextCannon = GetInt(xmlNode5, "nextCannon", 0);
                    if (Valid(xmlNode5, "roamTargetX") && Valid(xmlNode5, "roamTargetZ"))
                        tile.roamTarget = game.tiles[GetInt(xmlNode5, "roamTargetX", 0), GetInt(xmlNode5, "roamTargetZ", 0)];
                    if (Valid(xmlNode5, "weaponTargetX") && Valid(xmlNode5, "weaponTargetZ"))
                        tile.weaponTarget = game.tiles[GetInt(xmlNode5, "weaponTargetX", 0), GetInt(xmlNode5, "weaponTargetZ", 0)];
                    tile.building.turretRotate1.transform.Rotate(new Vector3(0.0f, GetFloat(xmlNode5, "rotation1", 0.0f), 0.0f));
                    tile.building.turretRotate2.transform.Rotate(new Vector3(0.0f, 0.0f, GetFloat(xmlNode5, "rotation2", 0.0f)));
                }
                tile.DamageBuilding(0.0f);
                if (tile.isShield)
                    tile.ManageShield();
                tile.modeTarget = GetInt(xmlNode5, "modeTarget", 3);
                tile.modePriority = GetInt(xmlNode5, "modePriority", 0);
                if (tile.shockedTimeRemaining > 0.0f)
                    tile.shocked = true;
            }
        }
        XmlNodeList xmlNodeList6 = input.SelectNodes("/Data/Projectiles/P");
        foreach (XmlNode xmlNode in xmlNodeList6)
        {
            GameObject gameObject = UnityEngine.Object.Instantiate(game.prefabProjectiles[GetInt(xmlNode, "type", 0)], new Vector3(GetFloat(xmlNode, "x", 0.0f), GetFloat(xmlNode, "y", 0.0f), GetFloat(xmlNode, "z", 0.0f)), new Quaternion(GetFloat(xmlNode, "rx", 0.0f), GetFloat(xmlNode, "ry", 0.0f), GetFloat(xmlNode, "rz", 0.0f), GetFloat(xmlNode, "rw", 0.0f)), game.folderProjectiles.transform);
            Projectile component = gameObject.GetComponent<Projectile>();
            component.Setup(game, GetInt(xmlNode, "player", -1), game.tiles[GetInt(xmlNode, "tileX", 0), GetInt(xmlNode, "tileZ", 0)], game.tiles[GetInt(xmlNode, "tileTargetX", 0), GetInt(xmlNode, "tileTargetZ", 0)], GetFloat(xmlNode, "damage", 0.0f), GetFloat(xmlNode, "range", 0.0f), true);
            component.style = GetInt(xmlNode, "style", 0);
            component.speed = GetFloat(xmlNode, "speed", 0.0f);
            component.range = GetFloat(xmlNode, "range", 0.0f);
            component.target = new Vector3(GetFloat(xmlNode, "targetX", 0.0f), GetFloat(xmlNode, "targetY", 0.0f), GetFloat(xmlNode, "targetZ", 0.0f));
            component.distance = GetFloat(xmlNode, "distance", 0.0f);
            component.missleAngle = GetFloat(xmlNode, "missleAngle", 0.0f);
            component.health = GetFloat(xmlNode, "health", 0.0f);
        }
        XmlNodeList xmlNodeList7 = input.SelectNodes("/Data/Timers/Timer");
        foreach (XmlNode xmlNode7 in xmlNodeList7)
            game.timer[GetInt(xmlNode7, "i", 0)] = GetFloat(xmlNode7, "t", 0f);
        game.events.events.Clear();
        xmlNodeList7 = input.SelectNodes("/Data/Events/Event");
        foreach (XmlNode xmlNode in xmlNodeList7)
        {
            game.events.AddEvent();
            Event ev = game.events.events[game.events.events.Count - 1];
            ev.name = GetString(xmlNode, "name", "Event");
            ev.active = GetBool(xmlNode, "active", false);
            ev.log = GetBool(xmlNode, "log", true);
            XmlNodeList xmlNodeList2 = xmlNode.SelectNodes("Triggers/Trigger");
            foreach (XmlNode xmlNode2 in xmlNodeList2)
            {
                ev.AddElement("Trigger");
                Element element = ev.triggers[ev.triggers.Count - 1];
                element.SetEventElement(game.events.eventElements[GetInt(xmlNode2, "id", 0)]);
                foreach (XmlNode selectNode in xmlNode2.SelectNodes("Variables/var"))
                    element.var[GetInt(selectNode, "id", 0)] = GetString(selectNode, "v", string.Empty);
            }
            xmlNodeList2 = xmlNode.SelectNodes("Actions/Action");
            foreach (XmlNode xmlNode2 in xmlNodeList2)
            {
                ev.AddElement("Action");
                Element element = ev.actions[ev.actions.Count - 1];
                element.SetEventElement(game.events.eventElements[GetInt(xmlNode2, "id", 0)]);
                foreach (XmlNode selectNode in xmlNode2.SelectNodes("Variables/var"))
                    element.var[GetInt(selectNode, "id", 0)] = GetString(selectNode, "v", string.Empty);
            }
        }

        Time.timeScale = timeScale;
        for (int cx = 0; cx <= game.mapX + 1; ++cx)
            for (int cz = 0; cz <= game.mapZ + 1; ++cz)
                game.tiles[cx, cz].adjacentTiles = game.GetTilesInRange(game.tiles[cx, cz].cc, 1, 1, true, true, false, false);
        game.mapMeshSizeX = Mathf.CeilToInt(game.mapX / game.mapMeshSectionSize);
        game.mapMeshSizeZ = Mathf.CeilToInt(game.mapZ / game.mapMeshSectionSize);

        game.mapGenerationComplete = true;

        game.UpdateTileTerritory();
        game.GenerateMapMesh("top", -1);
        game.GenerateMapMesh("side", -1);
        game.mapBottom.transform.position = new Vector3(0.0f, game.mapGenerationWater * game.tileHeight - 0.01f, 0.0f);
        game.FinalizeMap();
        game.ui.console.Output("Game loaded", game.ui.console.consoleColor1);
        return true;
    }

    public static bool Valid(XmlNode node, string value)
    {
        return node[value] != null || node.Attributes[value] != null;
    }

    public static int GetInt(XmlNode node, string value, int def = 0)
    {
        return node[value] != null ? int.Parse(node[value].InnerText) : (node.Attributes[value] != null ? int.Parse(node.Attributes[value].InnerText) : def);
    }

    public static float GetFloat(XmlNode node, string value, float def = 0.0f)
    {
        return node[value] != null ? float.Parse(node[value].InnerText) : (node.Attributes[value] != null ? float.Parse(node.Attributes[value].InnerText) : def);
    }

    public static bool GetBool(XmlNode node, string value, bool def = false)
    {
        return node[value] != null ? bool.Parse(node[value].InnerText) : (node.Attributes[value] != null ? bool.Parse(node.Attributes[value].InnerText) : def);
    }

    public static string GetString(XmlNode node, string value, string def = "")
    {
        return node[value] != null ? node[value].InnerText : (node.Attributes[value] != null ? node.Attributes[value].InnerText : def);
    }
}
