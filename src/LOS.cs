/*
 * Builds a table of relative tile offsets out to a fourth ring, each paired with the earlier
 * offsets lying between it and the centre, then uses it to list the tiles that can be seen from a
 * start tile within a range. The constructor fills cc, dist, tiles and d in step through AddTile,
 * so one index refers to the same offset in all four lists. GetTiles adds each offset to the
 * start, skips missing, zero-height or non-positive-type tiles, and keeps those whose sight line
 * clears every tile it crosses.
 */
using UnityEngine;
using System.Collections.Generic;

public class LOS
{
    public Game game;

    /// <summary>
    /// Offsets from the centre; entry 0 is the centre itself, and AddTile measures every later
    /// entry against it.
    /// </summary>
    public List<Vector3> cc;
    public List<int> dist;
    /// <summary>
    /// For each offset, the earlier offsets that a sight line to it crosses; d holds each one's
    /// distance from the centre in the same order.
    /// </summary>
    public List<List<Vector3>> tiles = new List<List<Vector3>>();
    public List<List<int>> d = new List<List<int>>();

    public LOS(Game g)
    {
        game = g;

        cc = new List<Vector3>();
        dist = new List<int>();
        tiles = new List<List<Vector3>>();
        d = new List<List<int>>();

        // Entries go in ring by ring (ring 1 is 1-6, ring 2 is 7-18, ring 3 is 19-36, ring 4 is
        // 37-60), so every index in a ts list already exists when AddTile reads cc[i]; an index
        // not yet added would throw.
        AddTile(0, 0, 0, new List<int>());
        AddTile(-1, 1, 0, new List<int>() {0});
        AddTile(0, 1, -1, new List<int>() {0 });
        AddTile(1, 0, -1, new List<int>() {0 });
        AddTile(1, -1, 0, new List<int>() {0 });
        AddTile(0, -1, 1, new List<int>() {0 });
        AddTile(-1, 0, 1, new List<int>() {0 });
        AddTile(-2, 2, 0, new List<int>() { 0, 1});
        AddTile(-1, 2, -1, new List<int>() { 0, 1, 2});
        AddTile(0, 2, -2, new List<int>() { 0, 2});
        AddTile(1, 1, -2, new List<int>() { 0, 2, 3});
        AddTile(2, 0, -2, new List<int>() { 0, 3});
        AddTile(2, -1, -1, new List<int>() { 0, 3, 4});
        AddTile(2, -2, 0, new List<int>() { 0, 4});
        AddTile(1, -2,  1, new List<int>() { 0, 4, 5});
        AddTile(0, -2, 2, new List<int>() { 0, 5});
        AddTile(-1, -1, 2, new List<int>() { 0, 5, 6});
        AddTile(-2, 0, 2, new List<int>() { 0, 6});
        AddTile(-2, 1, 1, new List<int>() { 0, 6, 1});
        AddTile(-3, 3, 0, new List<int>() { 0, 1, 7});
        AddTile(-2, 3, -1, new List<int>() { 0, 1, 8});
        AddTile(-1, 3, -2, new List<int>() { 0, 2, 8});
        AddTile(0, 3, -3, new List<int>() { 0, 2, 9});
        AddTile(1, 2, -3, new List<int>() { 0, 2, 10});
        AddTile(2, 1, -3, new List<int>() { 0, 3, 10});
        AddTile(3, 0, -3, new List<int>() { 0, 3, 11});
        AddTile(3, -1, -2, new List<int>() { 0, 3, 12 });
        AddTile(3, -2, -1, new List<int>() { 0, 4, 12});
        AddTile(3, -3, 0, new List<int>() { 0, 4, 13});
        AddTile(2, -3, 1, new List<int>() { 0, 4, 14});
        AddTile(1, -3, 2, new List<int>() { 0, 5, 14});
        AddTile(0, -3, 3, new List<int>() { 0, 5, 15});
        AddTile(-1, -2, 3, new List<int>() { 0, 5, 16});
        AddTile(-2, -1, 3, new List<int>() { 0, 6, 16});
        AddTile(-3, 0, 3, new List<int>() { 0, 6, 17});
        AddTile(-3, 1, 2, new List<int>() { 0, 6, 18});
        AddTile(-3, 2, 1, new List<int>() { 0, 1, 18});
        AddTile(-4, 4, 0, new List<int>() { 0, 1, 7, 19});
        AddTile(-3, 4, -1, new List<int>() { 0, 1, 7, 8, 20});
        AddTile(-2, 4, -2, new List<int>() { 0, 1, 2, 8, 20, 21});
        AddTile(-1, 4, -3, new List<int>() { 0, 2, 8, 9, 21});
        AddTile(0, 4, -4, new List<int>() { 0, 2, 9, 22});
        AddTile(1, 3, -4, new List<int>() { 0, 2, 9, 10, 23});
        AddTile(2, 2, -4, new List<int>() { 0, 2, 3, 10, 23, 24});
        AddTile(3, 1, -4, new List<int>() { 0, 3, 10, 11, 24}); 
        AddTile(4, 0, -4, new List<int>() { 0, 3, 11, 25});
        AddTile(4, -1,-3, new List<int>() { 0, 3, 11, 12, 26});
        AddTile(4, -2,-2, new List<int>() { 0, 3, 4, 12, 26, 27});
        AddTile(4, -3,-1, new List<int>() { 0, 4, 12, 13, 27});
        AddTile(4, -4, 0, new List<int>() { 0, 4, 13, 28});
        AddTile(3, -4,1, new List<int>() { 0, 4, 13, 14, 29});
        AddTile(2, -4,2, new List<int>() { 0, 4, 5, 14, 29, 30});
        AddTile(1, -4,3, new List<int>() { 0, 5, 14, 15, 30});
        AddTile(0, -4,4, new List<int>() { 0, 5, 15, 31});
        AddTile(-1, -3,4, new List<int>() { 0, 5, 15, 16, 32});
        AddTile(-2, -2,4, new List<int>() { 0, 5, 6, 16, 32, 33});
        AddTile(-3, -1,4, new List<int>() { 0, 6, 16, 17, 33});
        AddTile(-4, 0, 4, new List<int>() { 0, 6, 17, 34});
        AddTile(-4, 1,3, new List<int>() { 0, 6, 17, 18, 35});
        AddTile(-4, 2,2, new List<int>() { 0, 1, 6, 18, 35, 36});
        AddTile(-4, 3,1, new List<int>() { 0, 1, 7, 18, 36});
    }

    /// <summary>
    /// Appends one offset and its crossed-tile list; the new entry's index is its position in call
    /// order, which is what later ts lists refer to.
    /// </summary>
    public void AddTile(int x, int y, int z, List<int> ts)
    {
        cc.Add(new Vector3(x, y, z));
        dist.Add(Game.GetTileDistance(cc[cc.Count - 1], cc[0]));

        tiles.Add(new List<Vector3>());
        d.Add(new List<int>());

        foreach(int i in ts)
        {
            tiles[tiles.Count - 1].Add(cc[i]);

            d[tiles.Count - 1].Add(Game.GetTileDistance(Vector3.zero, cc[i]));
        }
    }

    public List<Vector3> GetTiles(Vector3 start, int r)
    {
        // The start tile is always in the result, even when nothing else is visible.
        List<Vector3> output = new List<Vector3> { Game.CCtoC(start) };

        // A missing or zero-height start tile sees nothing beyond itself.
        if (game.GetTileFromCC(start) == null || game.GetTileFromCC(start).y == 0)
        {
            return output;
        }

        if (game.GetTileType(Game.CCtoC(start)) > 0)
        {
            // Offsets stop at the fourth ring, so a range larger than the table reaches adds no
            // further tiles.
            for (int i = 0; i < cc.Count; i++)
            {
                float distance = dist[i];
                if (dist[i] <= r && game.GetTileType(Game.CCtoC(cc[i] + start)) > 0 && game.GetTileFromCC(cc[i] + start) != null && game.GetTileFromCC(cc[i] + start).y > 0)
                {
                    bool los = true;

                    // Eye and target points sit 1.5 above their tiles' heights, and slope is the
                    // height change per unit of distance.
                    float startHeight = game.GetTileFromCC(start).y + 1.5f;
                    float endHeight = game.GetTileFromCC(cc[i] + start).y + 1.5f;
                    float slope = (endHeight - startHeight) / distance;

                    // The start and end tiles must each stay under the line half a unit in from
                    // their own ends, which rejects steep lines: for dist 1 from height 1 to 4,
                    // the slope is 3 and the end check 4 < 2.5 + 1.5 fails.
                    los &= game.GetTileFromCC(start).y < startHeight + (slope * 0.5f);
                    los &= game.GetTileFromCC(cc[i] + start).y < startHeight + (slope * (distance - 0.5f));

                    // Each crossed tile must be below the line at both its near and far edge (its
                    // d minus and plus 0.5), so a tile blocks even if only one edge rises above
                    // the line.
                    for(int j = 0; j < d[i].Count; j++)
                    {
                        // Past the map's edge there is no tile to block the line
                        if (game.GetTileFromCC(tiles[i][j] + start) == null)
                            continue;
                        los &= (game.GetTileFromCC(tiles[i][j] + start).y < startHeight + (slope * (d[i][j] - 0.5f)));
                        los &= (game.GetTileFromCC(tiles[i][j] + start).y < startHeight + (slope * (d[i][j] + 0.5f)));
                    }

                    if(los)
                    {
                        // Visible tiles follow the start tile in table order, ring by ring
                        // outward.
                        output.Add(Game.CCtoC(cc[i] + start));
                    }
                }
            }
        }

        return output;
    }
}
