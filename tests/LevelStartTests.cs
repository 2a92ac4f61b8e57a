/*
 * Checks how the Level scene generates and lays out its map. Skirmish sets a skirmish's size,
 * seed, player count and water before each test loads Level. The tests then read Game's tile
 * array, players, networks and UI folders: border and height rules, starting terminals and
 * networks, sameness by seed, regeneration on restart, the hex coordinate conversions and range
 * queries, and the splitting of territory into networks. Map joins every tile's height, type,
 * building and owner into one string, so two generated maps can be compared as a whole.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelStartTests : Play
{
    // Settings.xml for a skirmish level, as the menu's Play leaves it
    static void Skirmish(int size, int seed, int players)
    {
        Settings s = new GameObject("Settings").AddComponent<Settings>();
        s.LoadData();
        s.mapX = s.mapZ = size;
        s.mapGenerationSeed = seed;
        s.playerCount = players;
        s.mapGenerationWater = 2;
        s.SetMission("Skirmish", 0, "", "");
    }

    static string Map(Game game)
    {
        return string.Join(",", game.tiles.Cast<Tile>().Select(t => t.y + "/" + t.t + "/" + t.buildingID + "/" + t.player));
    }

    [Fact]
    public void SkirmishLevelGeneratesTheMapBasesNetworksAndMeshes()
    {
        Skirmish(12, 7, 3);
        Load("Level");
        Game game = Find<Game>();
        // A size of 12 gives a 14 by 14 array: a ring of void tiles at index 0 and 13 on each
        // side.
        Assert.Equal(new[] { 14, 14 }, new[] { game.tiles.GetLength(0), game.tiles.GetLength(1) });
        foreach (Tile t in game.tiles)
        {
            if (t.x == 0 || t.z == 0 || t.x == 13 || t.z == 13)
                Assert.True(t.y == 0 && t.tileData.isVoid);
            else if (t.y > 0)
                Assert.True(t.y <= 2 ? t.tileData.isWater && t.y == 2 : t.tileData.isLand);
        }
        Assert.Contains(game.tiles.Cast<Tile>(), t => t.tileData.isWater);

        foreach (Player p in game.players)
        {
            // Each player's terminal (building 0) is finished, lies in that player's territory and
            // belongs to a network of more than one tile.
            Tile terminal = p.activeTiles.First(t => t.buildingID == 0);
            Assert.True(terminal.playerTerritory[p.player] && !terminal.constructing);
            Assert.Contains(p.networks, n => n.activeTiles.Contains(terminal) && n.tileCount > 1);
            // The top mesh picks the tile under a ray, and the territory shows in the player's colour
            Assert.True(Physics.Raycast(new Ray(terminal.p + Vector3.up * 5, Vector3.down), out RaycastHit hit));
            // PtoC of the hit point equals the tile's c with its height removed, so the downward
            // ray lands on this tile's top.
            Assert.Equal(terminal.c - Vector3.up * terminal.y, Game.PtoC(hit.point));
            Assert.Equal(p.color, p.mapTops[0].GetComponent<MeshRenderer>().material.color);
        }
        // The network folder holds one UI row per network of the local player.
        Assert.Equal(game.player.networks.Count, game.ui.folderUINetworks.transform.childCount);
        Assert.Equal("Network 1", game.ui.folderUINetworks.GetComponentInChildren<UINetwork>().displayName.text);
        Assert.NotEmpty(game.folderMapSides.GetComponentInChildren<MeshFilter>().mesh.triangles);
    }

    [Fact]
    public void SameSeedGivesTheSameMapAndAnotherSeedAnother()
    {
        Skirmish(12, 7, 2);
        Load("Level");
        string map = Map(Find<Game>());
        // Deposits are rolled per tile: tiles with swapped coordinates do not all share them
        Tile[,] tiles = Find<Game>().tiles;
        Assert.Contains(tiles.Cast<Tile>(), t => t.x < t.z && t.t > 1 && tiles[t.z, t.x].t > 1 && t.hasMetal != tiles[t.z, t.x].hasMetal);
        // Loading again from the same saved settings yields an identical map string.
        Load("Level");
        Assert.Equal(map, Map(Find<Game>()));
        // SaveData writes seed 8, which the next load reads, so that map must differ.
        Find<Game>().settings.mapGenerationSeed = 8;
        Find<Game>().settings.SaveData();
        Load("Level");
        Assert.NotEqual(map, Map(Find<Game>()));
    }

    [Fact]
    public void RestartGeneratesTheLevelAgain()
    {
        Skirmish(10, 4, 2);
        Load("Level");
        Game game = Find<Game>();
        Tile[,] tiles = game.tiles;
        string map = Map(game);
        int tops = game.folderMapTops.transform.childCount;
        // Restart(true) followed by one frame replaces the tiles array, while the same settings
        // give the same map string.
        game.ui.Restart(true);
        Frames(1);
        Assert.NotSame(tiles, game.tiles);
        Assert.Equal(map, Map(game));
        // The old map's objects are gone
        Assert.Equal(game.activeTiles.Count, game.folderBuildings.transform.childCount);
        Assert.Equal(tops, game.folderMapTops.transform.childCount);
    }

    [Fact]
    public void CoordinatesAndRangesFollowTheHexLayout()
    {
        Skirmish(10, 3, 2);
        Load("Level");
        Game game = Find<Game>();
        foreach (Tile t in game.tiles)
        {
            Vector3 c = new Vector3(t.x, 0, t.z);
            // Both the world position p and the cube coordinate cc of each tile convert back to
            // (x, 0, z).
            Assert.Equal(c, Game.PtoC(t.p));
            Assert.Equal(c, Game.CCtoC(t.cc));
            // The adjacent tiles are exactly those one hex away in the world
            Assert.Equal(game.tiles.Cast<Tile>().Where(o => Mathf.Abs(Vector2.Distance(new Vector2(o.p.x, o.p.z), new Vector2(t.p.x, t.p.z)) - 0.866f) < 0.01f).ToHashSet(), t.adjacentTiles.ToHashSet());
        }
        Tile centre = game.tiles[5, 5];
        // A radius-2 hex holds 19 tiles, and a minimum distance of 1 drops only the centre, which
        // gives 18.
        Assert.Equal(18, game.GetTilesInRange(centre.cc, 2, 1, true).Count);
        Assert.Equal(new[] { centre }, game.GetTilesInRange(centre.cc, 0, 0, true));
        // From the corner tile only 7 of the 19 tiles in radius 2 lie inside the array.
        Assert.Equal(7, game.GetTilesInRange(game.tiles[0, 0].cc, 2, 0, true).Count);
        // With the extra false argument, no height-0 tile is returned.
        Assert.DoesNotContain(game.GetTilesInRange(game.tiles[1, 1].cc, 2, 0, true, false), t => t.y == 0);
        Assert.Equal(new Vector3(-3, 0, 4), Game.CCtoC(Game.CtoCC(new Vector3(-3, 0, 4))));
        // A coordinate outside the array has no tile, and GetTileFromCC returns null.
        Assert.Null(game.GetTileFromCC(Game.CtoCC(new Vector3(-1, 0, 3))));
        // x = 12 is past the last index (11) of a 12-wide array, so the type is -1.
        Assert.Equal(-1, game.GetTileType(new Vector3(12, 0, 3)));
    }

    [Fact]
    public void UpdateNetworksMakesOneNetworkPerSeparateTerritory()
    {
        Skirmish(10, 3, 2);
        Load("Level");
        Game game = Find<Game>();
        foreach (Tile t in game.tiles)
            t.playerTerritory[0] = t.x <= 2 || t.x >= 8;
        game.UpdateNetworks();
        // Each strip spans 12 rows: 3 columns make 36 tiles and 4 columns make 48.
        Assert.Equal(new[] { 36, 48 }, game.player.networks.Select(n => n.tileCount));
        // Each network's networkID equals its index in game.networks.
        Assert.All(game.networks, n => Assert.Equal(game.networks.IndexOf(n), n.networkID));
        // Tile (5, 5) lies between the strips, so player 0 has no network there.
        Assert.Equal(-1, game.tiles[5, 5].playerNetworkID[0]);
        Assert.Equal(2, game.ui.folderUINetworks.transform.childCount);
    }
}
