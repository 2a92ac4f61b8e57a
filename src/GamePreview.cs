using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skirmish map preview in the Menu scene: a small generated map with the same parameters, tables
/// and defaults as Game, shown beside the skirmish settings panel.
/// </summary>
public class GamePreview : MonoBehaviour
{
    public Menu menu;

    // Skirmish settings panel, shown together with the preview
    public GameObject editor;
    public InputField editorSeedInput;
    public InputField editorMapXInput;
    public InputField editorMapZInput;
    public InputField editorMapYInput;
    public InputField editorWaterLevelInput;
    public InputField editorPerlinScaleInput;
    public Toggle editorHexagonToggle;
    public Toggle editorIslandToggle;
    public InputField editorFoliageInput;
    public InputField editorMetalInput;
    public InputField editorRockInput;
    public InputField editorSteamInput;
    public InputField editorRiversInput;
    public InputField editorRiverSizeInput;
    public InputField editorMountainsInput;
    public InputField editorMaxPlayersInput;
    public InputField editorDifficultyInput;

    // Map parameters (same defaults as Game and Settings)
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
    public float tileHeight = 0.25f;   // World height of one height step, as in Game

    // Data tables (the same tables as Game)
    public List<TileData> tileData;
    public List<BuildingData> buildingData;

    // Map
    public TilePreview[,] tiles;   // [mapX + 2, mapZ + 2]; the outer ring is always void
    public GameObject folderMap;   // Parent of the map meshes, at this transform's origin
    public Material materialMapTop, materialMapSide;

    // Players
    public Player[] players;

    // Prefabs and folders
    public GameObject[] prefabBuildings;      // Indexed by building id
    public GameObject[] environmentObjects;   // 1 metal, 4 steam, foliage by tile type
    public GameObject folderEnvironment;
    public GameObject folderBuildings;

    // Setup is called by Menu every frame while the preview is shown, also before this object's
    // Start: only the first call takes the saved skirmish settings and builds the preview
    public void Setup(Menu m)
    {
        menu = m;
        if (tiles != null)
            return;

        tileData = Game.CreateTileData();
        buildingData = Game.CreateBuildingData();
        Settings s = menu.settings;
        mapX = s.mapX;
        mapZ = s.mapZ;
        tileMaxHeight = s.tileMaxHeight;
        mapGenerationWater = s.mapGenerationWater;
        mapGenerationSeed = s.mapGenerationSeed;
        mapGenerationScale = s.mapGenerationScale;
        mapGenerationHexagon = s.mapGenerationHexagon;
        mapGenerationIsland = s.mapGenerationIsland;
        mapGenerationEnvironmentObjects = s.mapGenerationEnvironmentObjects;
        mapGenerationMetalFrequency = s.mapGenerationMetalFrequency;
        mapGenerationSteamFrequency = s.mapGenerationSteamFrequency;
        mapGenerationRockFrequency = s.mapGenerationRockFrequency;
        mapGenerationRivers = s.mapGenerationRivers;
        mapGenerationRiverSize = s.mapGenerationRiverSize;
        mapGenerationMountains = s.mapGenerationMountains;
        playerCount = s.playerCount;
        difficulty = s.difficulty;
        GeneratePreview();
        UpdateEditor();
    }

    /// <summary>
    /// Builds the map that Game.GenerateMap builds from the same settings: the same heights, tile
    /// objects and first Terminals (the skirmish placement seed is the generation seed), with its
    /// mesh under this transform, centred on the menu's rotation pivot.
    /// </summary>
    public void GeneratePreview()
    {
        Game.DestroyAllChildren(folderBuildings);
        Game.DestroyAllChildren(folderEnvironment);
        Game.DestroyAllChildren(folderMap);
        // TilePreview.p adds this position, so it is set before the tiles are made
        transform.position = menu.cameraPosition.transform.position - new Vector3((mapX + 1) * 0.375f, 0, (mapZ * 0.5f + 0.25f) * 0.866f);

        players = new Player[playerCount];
        for (int i = 0; i < playerCount; i++)
        {
            players[i] = new Player();
            players[i].SetupPreview(this, i, difficulty);
            // Player.SetColor needs a Game, so the colour is set directly
            players[i].color = Game.playerColors[i % Game.playerColors.Length];
        }

        tiles = new TilePreview[mapX + 2, mapZ + 2];
        int[,] heights = Game.GenerateHeights(mapX, mapZ, tileMaxHeight, mapGenerationWater, mapGenerationSeed, mapGenerationScale, mapGenerationHexagon, mapGenerationIsland, mapGenerationRivers, mapGenerationRiverSize, mapGenerationMountains);
        for (int x = 0; x <= mapX + 1; x++)
            for (int z = 0; z <= mapZ + 1; z++)
                tiles[x, z] = new TilePreview(this, x, heights[x, z], z);

        // A base centre is empty land above the water without metal or steam, as in the level
        List<Vector3> centres = Game.GetBaseCentres(mapX, mapZ, mapGenerationSeed, false, playerCount, (x, z) =>
        {
            TilePreview t = tiles[x, z];
            return t.y > mapGenerationWater && t.tileData.isLand && !t.hasMetal && !t.hasSteam && t.buildingID == -1;
        });
        for (int p = 0; p < playerCount; p++)
        {
            if (centres[p].x >= 0)
                tiles[(int)centres[p].x, (int)centres[p].z].AddBuilding(p, 0, true);
        }

        // Tops and walls in sections of 10 tiles, as the level's, in this transform's space
        for (int type = 0; type < 2; type++)
        {
            for (int sx = 0; sx * 10 < mapX; sx++)
            {
                for (int sz = 0; sz * 10 < mapZ; sz++)
                {
                    List<Vector3> vertices = new List<Vector3>();
                    List<int> triangles = new List<int>();
                    List<Vector2> uv = new List<Vector2>();
                    for (int x = 1 + sx * 10; x <= Mathf.Min(mapX, (sx + 1) * 10); x++)
                    {
                        for (int z = 1 + sz * 10; z <= Mathf.Min(mapZ, (sz + 1) * 10); z++)
                        {
                            TilePreview t = tiles[x, z];
                            if (t.y == 0)
                                continue;
                            if (type == 0)
                                Game.AddTop(t.p - transform.position, t.txy, 0, vertices, triangles, uv);
                            else
                                Game.AddSides(t.p - transform.position, t.y, tileHeight, c => c.x < 0 || c.z < 0 || c.x > mapX + 1 || c.z > mapZ + 1 ? 0 : tiles[(int)c.x, (int)c.z].y, vertices, triangles, uv);
                        }
                    }
                    Game.CreateMapMesh(type == 0 ? "Map Top" : "Map Side", folderMap, vertices, triangles, uv, type == 0 ? materialMapTop : materialMapSide);
                }
            }
        }
    }

    // Every change regenerates the preview and saves the skirmish settings, which Play's level reads
    void Regenerate()
    {
        GeneratePreview();
        menu.settings.SaveSkirmishSettings(this);
        UpdateEditor();
    }

    public void UpdateEditor()
    {
        editorSeedInput.text = mapGenerationSeed.ToString();
        editorMapXInput.text = mapX.ToString();
        editorMapZInput.text = mapZ.ToString();
        editorMapYInput.text = tileMaxHeight.ToString();
        editorWaterLevelInput.text = mapGenerationWater.ToString();
        editorPerlinScaleInput.text = Mathf.RoundToInt(mapGenerationScale * 100f).ToString();
        editorHexagonToggle.isOn = mapGenerationHexagon;
        editorIslandToggle.isOn = mapGenerationIsland;
        editorFoliageInput.text = mapGenerationEnvironmentObjects.ToString();
        editorMetalInput.text = Mathf.RoundToInt(mapGenerationMetalFrequency).ToString();
        editorRockInput.text = Mathf.RoundToInt(mapGenerationRockFrequency).ToString();
        editorSteamInput.text = Mathf.RoundToInt(mapGenerationSteamFrequency).ToString();
        editorRiversInput.text = mapGenerationRivers.ToString();
        editorRiverSizeInput.text = mapGenerationRiverSize.ToString();
        editorMountainsInput.text = mapGenerationMountains.ToString();
        editorMaxPlayersInput.text = playerCount.ToString();
        // The difficulty field shows the name, as in the level's editor
        editorDifficultyInput.text = Game.difficultyName[difficulty];
    }

    /// <summary>
    /// value is "UI", which reads the setting's field, or a signed step such as "1" or "-1" added to
    /// the current value (times step), as in UI's editor setters. Text that is not a whole number
    /// resets the panel and gives null, so the integral settings, the frequencies included, stay
    /// whole numbers.
    /// </summary>
    int? Value(string value, InputField input, int current, int step = 1)
    {
        if (value != "UI")
            return int.Parse(value) * step + current;
        int v;
        if (int.TryParse(input.text, out v))
            return v;
        UpdateEditor();
        return null;
    }

    public void RandomizeSeed()
    {
        Random.InitState((int)(System.DateTime.Now.Millisecond * System.DateTime.Now.Second * 1000f));
        SetSeed(Random.Range(0, 999999999).ToString());
    }
    // The seed itself, or "UI"; the preview is regenerated only when it changes
    public void SetSeed(string seed)
    {
        if (seed == "UI")
            seed = editorSeedInput.text;

        int s;
        if (int.TryParse(seed, out s) && s != mapGenerationSeed)
        {
            mapGenerationSeed = s;
            Regenerate();
        }
        UpdateEditor();
    }

    public void SetMapHexagonUI()
    {
        mapGenerationHexagon = editorHexagonToggle.isOn;
        Regenerate();
    }

    public void SetMapIslandUI()
    {
        if (mapGenerationIsland != editorIslandToggle.isOn)
        {
            mapGenerationIsland = editorIslandToggle.isOn;
            Regenerate();
        }
    }

    // Sizes are clamped to 10 to 99; on hexagon maps a step is doubled
    public void SetMapXUI(string value)
    {
        int? v = Value(value, editorMapXInput, mapX, mapGenerationHexagon ? 2 : 1);
        if (v != null && v != mapX)
        {
            mapX = Mathf.Clamp(v.Value, 10, 99);
            Regenerate();
        }
    }

    public void SetMapZUI(string value)
    {
        int? v = Value(value, editorMapZInput, mapZ, mapGenerationHexagon ? 2 : 1);
        if (v != null && v != mapZ)
        {
            mapZ = Mathf.Clamp(v.Value, 10, 99);
            Regenerate();
        }
    }

    public void SetMapYUI(string value)
    {
        int? v = Value(value, editorMapYInput, tileMaxHeight);
        if (v != null && v != tileMaxHeight)
        {
            tileMaxHeight = Mathf.Clamp(v.Value, 1, 20);
            Regenerate();
        }
    }

    // Water stays at least one level below the maximum height
    public void SetWaterLevelUI(string value)
    {
        int? v = Value(value, editorWaterLevelInput, mapGenerationWater);
        if (v != null && v != mapGenerationWater)
        {
            mapGenerationWater = Mathf.Clamp(v.Value, 0, tileMaxHeight - 1);
            Regenerate();
        }
    }

    // The field shows a percent, a step is added to the raw scale; clamped to 0.01 to 1 and
    // regenerated even when unchanged
    public void SetPerlinScaleUI(string value)
    {
        float v;
        if (value != "UI")
        {
            v = float.Parse(value) + mapGenerationScale;
        }
        else if (float.TryParse(editorPerlinScaleInput.text, out v))
        {
            v /= 100f;
        }
        else
        {
            UpdateEditor();
            return;
        }
        mapGenerationScale = Mathf.Clamp(v, 0.01f, 1f);
        Regenerate();
    }

    public void SetFoliageUI(string value)
    {
        int? v = Value(value, editorFoliageInput, mapGenerationEnvironmentObjects);
        if (v != null && v != mapGenerationEnvironmentObjects)
        {
            mapGenerationEnvironmentObjects = Mathf.Clamp(v.Value, 0, 10);
            Regenerate();
        }
    }

    // Frequencies are percents from 0 to 20
    public void SetMetalUI(string value)
    {
        int? v = Value(value, editorMetalInput, Mathf.RoundToInt(mapGenerationMetalFrequency));
        if (v != null && v != Mathf.RoundToInt(mapGenerationMetalFrequency))
        {
            mapGenerationMetalFrequency = Mathf.Clamp(v.Value, 0, 20);
            Regenerate();
        }
    }

    public void SetRockUI(string value)
    {
        int? v = Value(value, editorRockInput, Mathf.RoundToInt(mapGenerationRockFrequency));
        if (v != null && v != Mathf.RoundToInt(mapGenerationRockFrequency))
        {
            mapGenerationRockFrequency = Mathf.Clamp(v.Value, 0, 20);
            Regenerate();
        }
    }

    public void SetSteamUI(string value)
    {
        int? v = Value(value, editorSteamInput, Mathf.RoundToInt(mapGenerationSteamFrequency));
        if (v != null && v != Mathf.RoundToInt(mapGenerationSteamFrequency))
        {
            mapGenerationSteamFrequency = Mathf.Clamp(v.Value, 0, 20);
            Regenerate();
        }
    }

    public void SetRiversUI(string value)
    {
        int? v = Value(value, editorRiversInput, mapGenerationRivers);
        if (v != null && v != mapGenerationRivers)
        {
            mapGenerationRivers = Mathf.Clamp(v.Value, 0, 10);
            Regenerate();
        }
    }

    public void SetRiverSizeUI(string value)
    {
        int? v = Value(value, editorRiverSizeInput, mapGenerationRiverSize);
        if (v != null && v != mapGenerationRiverSize)
        {
            mapGenerationRiverSize = Mathf.Clamp(v.Value, 1, 5);
            Regenerate();
        }
    }

    public void SetMountainsUI(string value)
    {
        int? v = Value(value, editorMountainsInput, mapGenerationMountains);
        if (v != null && v != mapGenerationMountains)
        {
            mapGenerationMountains = Mathf.Clamp(v.Value, 0, 10);
            Regenerate();
        }
    }

    public void SetMaxPlayersUI(string value)
    {
        int? v = Value(value, editorMaxPlayersInput, playerCount);
        if (v != null && v != playerCount)
        {
            playerCount = Mathf.Clamp(v.Value, 2, 8);
            Regenerate();
        }
    }

    public void SetDifficultyUI(string value)
    {
        int? v = Value(value, editorDifficultyInput, difficulty);
        if (v != null && v != difficulty)
        {
            difficulty = Mathf.Clamp(v.Value, 0, Game.difficultyName.Count - 1);
            Regenerate();
        }
    }

    // Play starts the skirmish level, which reads the saved settings
    public void Play()
    {
        menu.PlayGame("Skirmish");
    }
}
