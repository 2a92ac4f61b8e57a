/*
 * Holds per-type tile settings and builds one preview tile on a grid. A tile's height decides its
 * type, and its type plus the map-generation settings decide which scenery objects it spawns; a
 * building can be placed on the tile or cleared from it. Constructing a tile calls SetY, which
 * calls SetType, which calls GenerateObjects, so position, type and scenery are all set before the
 * constructor returns.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Describes one tile type. SetType turns a type into d.id and then uses that id as an index into
/// game.tileData, so an id and its position there must agree.
/// </summary>
public class TileData{
    public int id;
    public string name;
    public int standardHeight;
    public bool isLand, isWater, isVoid;
    public float textureX, textureY;
    public int environmentType;
    public Color color;
    public TileData(int i, string n, int h, bool l, bool w, bool v, float tx, float ty, int f, Color c){
        id = i;
        name = n;
        standardHeight = h;
        isLand = l;
        isWater = w;
        isVoid = v;
        textureX = tx;
        textureY = ty;
        environmentType = f;
        color = c;
    }
}
public class TilePreview{
    public GamePreview game;
    public int x, y, z, t;
    /// <summary>
    /// -1 means no owner. AddBuilding refuses a tile whose player or buildingID is set, and Destroy
    /// resets both to -1.
    /// </summary>
    public int player = -1;
    public int buildingID = -1;
    /// <summary>
    /// p is the world position (grid offset plus the game's transform), c is the raw grid
    /// coordinates, and cc is Game.CtoCC applied to c.
    /// </summary>
    public Vector3 p, c, cc;
    public List<GameObject> environmentObjects;
    public GameObject metalObject;
    public bool hasMetal;
    public GameObject steamObject;
    public bool hasSteam;
    public bool hasDebris;
    public GameObject buildingObject;
    public int[] playerNetworkID;
    public List<TilePreview> adjacentTiles;
    public bool[] playerTerritory;
    public TileData tileData;
    public Vector2 txy;
    public Building building;
    public BuildingData buildingData;
    public TilePreview(GamePreview g, int X, int Y, int Z, int T = -1){
        game = g;
        environmentObjects = new List<GameObject>();
        playerNetworkID = new int[game.playerCount];
        adjacentTiles = new List<TilePreview>();
        x = X;
        z = Z;
        // game must already be assigned here, because SetY reads its height settings and transform
        // and goes on through SetType to GenerateObjects.
        SetY(Y, T);
        playerTerritory = new bool[game.playerCount];
        for(int i = 0; i < game.playerCount; i ++){
            playerTerritory[i] = false;
        }
    }
    public void SetY(int Y, int T = -1){
        y = Y;
        // Columns are 0.75 apart and rows 0.866 apart, and even columns shift back half a row:
        // x=2, z=3 gives (3 - 0.5) * 0.866 ≈ 2.165, while x=1, z=3 gives 3 * 0.866 ≈ 2.598.
        p = new Vector3(x * 0.75f, y * game.tileHeight, (z - (1f - x %2) / 2f) * 0.866f) + game.transform.position;
        c = new Vector3(x, y, z);
        cc = Game.CtoCC(c);
        SetType(T);
    }
    public void SetType(int T){
        t = T;
            // A tile below water level is lifted to it. The nested SetY call sets t to 1, so this
            // call then carries on with that type instead of deriving one.
            if(t == -1 && y > 0 && y < game.mapGenerationWater){
                SetY(game.mapGenerationWater);
            }
            if(t == -1 && y == game.mapGenerationWater){
                t = 1;
            }
            else if(t == -1){
                t = y;
                // When the height range is wide enough, heights above 1 are rescaled onto 2..7.
                // With water 2, max 20 and y 11: (11 - 2) / 18 * 6 = 3, which clamps to 3, plus 1
                // gives 4.
                if(t > 1 && game.tileMaxHeight > 7 - game.mapGenerationWater){
                    t = Mathf.Clamp(Mathf.RoundToInt(((float)t - game.mapGenerationWater)/(game.tileMaxHeight - game.mapGenerationWater) * 6f), 1, 6) + 1;
                }
                // The first type whose standardHeight equals the value supplies the id. If none
                // matches, the value itself is used as the index.
                foreach(TileData d in game.tileData){
                    if(d.standardHeight == t){
                        t = d.id;
                        break;
                    }
                }
            }
            if(game.mapGenerationWater == 0 && t == 1){
                t = 2;
            }
            tileData = game.tileData[t];
            txy.x = tileData.textureX;
            txy.y = tileData.textureY;
            GenerateObjects();
    }
    public void GenerateObjects(){
        if(environmentObjects != null){
            foreach(GameObject g in environmentObjects){
                Object.Destroy(g);
            }
            environmentObjects.Clear();
        }
        environmentObjects = new List<GameObject>();
        if(metalObject != null){
            Object.Destroy(metalObject);
        }
        if(steamObject != null){
            Object.Destroy(steamObject);
        }
        // Clears building 14, which the rock roll below may place again, before rerolling.
        if(buildingID == 14){
            Destroy(true);
        }
        // Each InitState reseeds Unity's shared generator from the seed, x, z and scale, so every
        // roll repeats for the same tile and settings.
        Random.InitState(game.mapGenerationSeed * 91288 + (int)((x * 100 + z) * game.mapGenerationScale * 42) * 42);
        if(Random.value < game.mapGenerationRockFrequency / 100f && t > 0){
            // AddBuilding does nothing if an owner or another building already holds the tile.
            AddBuilding(-1, 14, true);
        }
        Random.InitState(game.mapGenerationSeed * 10000 + (int)((x * 100 + z) * game.mapGenerationScale * 100) * 100);
        hasMetal = t > 1 && Random.value < game.mapGenerationMetalFrequency / 100f;
        // Steam is rolled only when metal was not, so the second Random.value is drawn only in
        // that case.
        hasSteam = t > 1 && !hasMetal && Random.value < game.mapGenerationSteamFrequency / 100f;
        Random.InitState(game.mapGenerationSeed * 10000 + x * 100 + z);
        // Random.Range with int bounds excludes its upper bound, so the count runs from 0 to
        // mapGenerationEnvironmentObjects inclusive.
        int count = Random.Range(0, game.mapGenerationEnvironmentObjects + 1);
        if(t > 0 && y > game.mapGenerationWater){
            if(hasMetal){
                count = 1;
                for(int i = count; i > 0; i --){
                    metalObject = Object.Instantiate(game.environmentObjects[1], p, Quaternion.Euler(0, Random.value * 360f, 0), game.folderEnvironment.transform);
                }
            }
            else if(hasSteam){
                count = 1;
                for(int i = count; i > 0; i --){
                    steamObject = Object.Instantiate(game.environmentObjects[4], p, Quaternion.Euler(0, Random.value * 360f, 0), game.folderEnvironment.transform);
                }
            }
            else{
                if(t == 2 || t == 3 || t == 7){
                    // Types 2, 3 and 7 get half as many objects, rounded down, so 5 becomes 2.
                    count /= 2;
                }
                if(tileData.environmentType != -1){
                    for(int i = count; i > 0; i --){
                        // Each object sits within a third of a unit of the tile centre and gets a
                        // random turn about the vertical axis.
                        Vector2 offset = Random.insideUnitCircle/3;
                        environmentObjects.Add(Object.Instantiate(game.environmentObjects[tileData.environmentType], new Vector3(offset.x, 0, offset.y) + p, Quaternion.Euler(0, Random.value * 360f, 0), game.folderEnvironment.transform));
                    }
                }
            }
        }
        // Any building on the tile, including one just placed by the rock roll, removes the
        // scenery in the same frame.
        if(buildingID != -1){
            foreach(GameObject g in environmentObjects){
                Object.DestroyImmediate(g);
            }
            environmentObjects.Clear();
        }
    }
    public void Destroy(bool explosion = true){
        if(buildingObject != null){
            Object.Destroy(buildingObject);
        }
        player = -1;
        buildingID = -1;
    }
    /// <summary>
    /// A pl of -1 places an unowned building using the game's shared building data; otherwise the
    /// player's own data and colour are used. Existing scenery is removed, and the building's
    /// meshes neither cast nor receive shadows.
    /// </summary>
    public void AddBuilding(int pl, int b, bool instant = false){
        if(player != -1 || buildingID != -1){
            return;
        }
        player = pl;
        buildingID = b;
        buildingData = pl == -1 ? game.buildingData[buildingID] : game.players[pl].buildingData[buildingID];
        buildingObject = Object.Instantiate(game.prefabBuildings[b], p, Quaternion.Euler(0, 0, 0), game.folderBuildings.transform);
        building = buildingObject.GetComponent<Building>();
        if(pl > -1){
            building.SetColor(game.players[player].color);
        }
        if(environmentObjects.Count > 0){
            foreach(GameObject g in environmentObjects){
                Object.Destroy(g);
            }
            environmentObjects.Clear();
        }
        foreach(MeshRenderer mr in buildingObject.GetComponentsInChildren<MeshRenderer>()){
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            mr.receiveShadows = false;
        }
    }
}
