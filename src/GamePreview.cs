using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skirmish map preview in the Menu scene: a small generated map with the same parameters, tables
/// and defaults as Game, shown beside the skirmish settings panel.
/// </summary>
public class GamePreview : MonoBehaviour
{
    // Skirmish settings panel, shown together with the preview
    public GameObject editor;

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

    // Players
    public Player[] players;

    // Prefabs and folders
    public GameObject[] prefabBuildings;      // Indexed by building id
    public GameObject[] environmentObjects;   // 1 metal, 4 steam, foliage by tile type
    public GameObject folderEnvironment;
    public GameObject folderBuildings;

    // Setup is called by Menu every frame while the preview is shown
    public void Setup(Menu m)
    {
        throw new System.NotImplementedException();
    }
}
