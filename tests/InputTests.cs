/*
 * Drives the in-game controls through the Level scene. Each test first builds a small two-player
 * skirmish with Level, then feeds keys, mouse clicks, held keys, scroll axes and console text
 * through the Play helpers and checks the resulting Game and UI state. The tile helpers pick tiles
 * by filtering the game.tiles array. Ground finds empty land by territory, Turret places building
 * 3 for a player, and Metal totals the local player's stored metal. Level must run before anything
 * else in a test, because it sets the shared game field and fixes the camera and mouse so that
 * screen positions repeat.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class InputTests : Play
{
    /// <summary>
    /// Set by Level and read by every helper, so it is null until Level has run.
    /// </summary>
    Game game;

    // A 10x10 skirmish of two players, seen from above the map's middle, the mouse in the middle of
    // the screen
    void Level()
    {
        Settings s = new GameObject("Settings").AddComponent<Settings>();
        // The fields assigned after LoadData replace whatever it loaded, so the map is always 10
        // by 10 with seed 3 and two players.
        s.LoadData();
        s.mapX = s.mapZ = 10;
        s.mapGenerationSeed = 3;
        s.playerCount = 2;
        s.SetMission("Skirmish", 0, "", "");
        Load("Level");
        game = Find<Game>();
        // The opening "Zoom to player" event's camera move is stopped, so the test places the camera
        game.cameraMoving = game.cameraZooming = false;
        // The pivot sits at (4, 0, 4.5) and the camera 12 units back along its local z axis. The
        // WASD test's expected position and zoom step are computed from exactly these values.
        game.cameraPosition.transform.localPosition = new Vector3(4, 0, 4.5f);
        game.mainCamera.transform.localPosition = new Vector3(0, 0, -12);
        Input.mousePosition = new Vector3(960, 540, 0);
    }

    void Click(Tile t, params KeyCode[] held)
    {
        // Projects the tile's world position onto the screen with the main camera and clicks there
        // with the given keys held, so the result depends on the camera pose set in Level.
        Click(game.mainCamera.WorldToScreenPoint(t.p), held);
    }

    // An empty land tile without metal or steam, inside or outside player 0's territory
    Tile Ground(bool own, int skip = 0)
    {
        // The territory count has to equal 1 for an inside tile (player 0 alone) and 0 for an
        // outside tile, so "outside" means land that no player owns, not an enemy's land. The skip
        // argument steps past earlier matches, and First throws when nothing is left.
        return game.tiles.Cast<Tile>().Where(t => t.y > 0 && t.tileData.isLand && t.buildingID == -1 && !t.hasMetal && !t.hasSteam && t.playerTerritory[0] == own && t.playerTerritory.Count(p => p) == (own ? 1 : 0)).Skip(skip).First();
    }

    float Metal()
    {
        // Sums the metal held on every storage tile of every network of the local player.
        return game.player.networks.Sum(n => n.metalStorageTiles.Sum(t => t.metal));
    }

    Tile Turret(int player)
    {
        // A player of -1 skips the territory check. Otherwise the first free plain land tile in
        // that player's territory, in array order, gets building 3 through AddBuilding.
        Tile t = game.tiles.Cast<Tile>().First(s => s.y > 0 && s.tileData.isLand && s.buildingID == -1 && !s.hasMetal && !s.hasSteam && (player == -1 || s.playerTerritory[player]));
        t.AddBuilding(player, 3, true);
        return t;
    }

    [Fact]
    public void BuildHotkeyAndClickBuildInOwnTerritoryWhenAffordable()
    {
        Level();
        // E and then 1 enter build mode with building 3 selected.
        Press(KeyCode.E);
        Press(KeyCode.Alpha1);
        Assert.True(game.modeBuild);
        Assert.Equal(3, game.modeBuildID);

        Tile inside = Ground(true), outside = Ground(false);
        float metal = Metal();
        // A click in its own territory makes the clicked tile current and starts building 3 there
        // for player 0.
        Click(inside);
        Assert.Same(inside, game.currentTile);
        Assert.True(inside.buildingID == 3 && inside.player == 0 && inside.constructing);
        // Paid at once; the networks keep producing meanwhile
        Assert.InRange(Metal(), metal - 60, metal - 59);

        // A click on unowned ground places nothing.
        Click(outside);
        Assert.Equal(-1, outside.buildingID);
        // Zeroing the metal on all active tiles leaves nothing to pay with. Ground(true) now
        // returns a different tile, because inside already holds a building.
        foreach (Tile t in game.player.activeTiles) t.metal = 0;
        Tile poor = Ground(true);
        Click(poor);
        Assert.Equal(-1, poor.buildingID);

        // C leaves build mode.
        Press(KeyCode.C);
        Assert.False(game.modeBuild);
    }

    [Fact]
    public void WasdMovesAndScrollZoomsTheCamera()
    {
        Level();
        // The level opens looking down on the map: the screen's middle is over a tile
        Frames(1);
        Assert.NotNull(game.currentTile);
        Transform pivot = game.cameraPosition.transform;
        // W and D are held together for five frames, so the pivot moves along both axes.
        Input.SetKey(KeyCode.W, true);
        Input.SetKey(KeyCode.D, true);
        Frames(5);
        Input.SetKey(KeyCode.W, false);
        Input.SetKey(KeyCode.D, false);
        // 12 units a second at zoom 12 and speed 100, for 0.1 s
        Assert.True(Vector3.Distance(new Vector3(5.2f, 0, 5.7f), pivot.localPosition) < 0.001f);

        // One scroll step moves the camera from -12 to -9.6, which is 2.4 units or a fifth of the
        // distance.
        Input.SetAxis("Mouse ScrollWheel", 1);
        Frames(1);
        Assert.Equal(-9.6f, game.mainCamera.transform.localPosition.z, 3);
        // A very large scroll stops at -5 and goes no closer.
        Input.SetAxis("Mouse ScrollWheel", 50);
        Frames(1);
        Assert.Equal(-5, game.mainCamera.transform.localPosition.z);
        // Scroll views scroll at zoom speed / 50
        game.ui.SetZoomSpeed("50");
        Assert.Equal(3, game.ui.scrollingObjects[0].scrollSensitivity);
    }

    [Fact]
    public void ClickSelectsATurretAndItsTargetModeIsSet()
    {
        Level();
        Tile turret = Turret(0);
        // A click on the turret selects it alone, and SetTargetMode then writes the mode into the
        // selected turret.
        Click(turret);
        Assert.Equal(new[] { turret }, game.selectionTiles);
        game.ui.SetTargetMode(0);
        Assert.Equal(0, turret.modeTarget);

        // Delete on its own keeps the building. Shift+Delete removes it and empties the selection.
        Press(KeyCode.Delete);
        Assert.Equal(3, turret.buildingID);
        Press(KeyCode.Delete, KeyCode.LeftShift);
        Assert.Equal(-1, turret.buildingID);
        Assert.Empty(game.selectionTiles);
    }

    [Fact]
    public void ControlGroupIsStoredAndRecalled()
    {
        Level();
        Tile turret = Turret(0);
        Click(turret);
        // Alt+2 stores the current selection as group 2. The click on unowned ground then clears
        // the selection, and Ctrl+2 restores it from the stored group.
        Press(KeyCode.Alpha2, KeyCode.LeftAlt);
        Click(Ground(false));
        Assert.Empty(game.selectionTiles);
        Press(KeyCode.Alpha2, KeyCode.LeftControl);
        Assert.Equal(new[] { turret }, game.selectionTiles);
        Assert.Equal(new[] { turret }, game.player.controlGroups[2]);
    }

    [Fact]
    public void ConsoleRunsATypedCommandAndRefusesAValueOutOfRange()
    {
        Level();
        // BackQuote opens the console, and Return runs the text in its input field.
        Press(KeyCode.BackQuote);
        Assert.True(game.ui.consoleActive);
        game.ui.consoleInput.text = "/game set speed 1.5";
        Press(KeyCode.Return);
        Assert.Equal(1.5f, game.timeScale);
        // Speed 5 lies outside 0 to 4, so timeScale keeps 1.5 and the refusal is appended to the
        // output.
        game.ui.consoleInput.text = "/game set speed 5";
        Press(KeyCode.Return);
        Assert.Equal(1.5f, game.timeScale);
        Assert.EndsWith("Invalid value provided: \"5\". Must be between 0.0 and 4.0</color>", game.ui.consoleOutput.text);
        // The console height command sets the output scroll view's height in UI units.
        game.ui.consoleInput.text = "/console height 300";
        Press(KeyCode.Return);
        Assert.Equal(300, game.ui.consoleOutputScrollView.sizeDelta.y);
    }

    [Fact]
    public void ClicksSelectByTheControlsTextAndGroupsHoldOnlyOwnBuildings()
    {
        Level();
        // The starting terminal is building 0. a is a free neighbour of it and b is a free
        // neighbour of a, while far lies more than 3 hexes from a.
        Tile terminal = game.player.activeTiles.First(t => t.buildingID == 0);
        System.Func<Tile, bool> free = t => t.y > 0 && t.tileData.isLand && t.buildingID == -1 && !t.hasMetal && !t.hasSteam;
        Tile a = terminal.adjacentTiles.First(free), b = a.adjacentTiles.First(free);
        Tile far = game.tiles.Cast<Tile>().First(t => t.y > 0 && t.tileData.isLand && t.buildingID == -1 && !t.hasMetal && !t.hasSteam && Game.GetTileDistance(t.cc, a.cc) > 3);
        Tile enemy = Turret(1);
        // All three become player 0's building 3 tiles; enemy is player 1's building 3 tile.
        foreach (Tile t in new[] { a, b, far }) t.AddBuilding(0, 3, true);

        // Two clicks on a select a and its adjacent tile b, but neither far nor the terminal.
        Click(a);
        Click(a);
        Assert.Equal(new[] { a, b }.ToHashSet(), game.selectionTiles);
        // Ctrl adds the clicked tile to the current selection.
        Click(far, KeyCode.LeftControl);
        Assert.Equal(new[] { a, b, far }.ToHashSet(), game.selectionTiles);
        // Alt selects every active tile of the player within 3 hexes of a, the terminal included.
        Click(a, KeyCode.LeftAlt);
        Assert.Equal(game.player.activeTiles.Where(t => Game.GetTileDistance(t.cc, a.cc) <= 3).ToHashSet(), game.selectionTiles);
        // Ctrl+Alt selects every active tile of the player.
        Click(b, KeyCode.LeftControl, KeyCode.LeftAlt);
        Assert.Equal(game.player.activeTiles.ToHashSet(), game.selectionTiles);

        // Clicking an enemy building makes player 1 the selection's owner.
        Click(enemy);
        Assert.Equal(1, game.selectionPlayer);
        // Alt+3 stores nothing here, because the selection is another player's building.
        Press(KeyCode.Alpha3, KeyCode.LeftAlt);
        Assert.Empty(game.player.controlGroups[3]);
        // After the call the enemy turret's mode reads 1, not the 0 that was just passed in.
        game.ui.SetTargetMode(0);
        Assert.Equal(1, enemy.modeTarget);

        // Shift toggles each clicked tile: a is added, b is added, and a is removed again, which
        // leaves only b.
        Click(a, KeyCode.LeftShift);
        Click(b, KeyCode.LeftShift);
        Click(a, KeyCode.LeftShift);
        Assert.Equal(new[] { b }, game.selectionTiles);
        Click(Ground(false));
        Assert.Empty(game.selectionTiles);
    }

    [Fact]
    public void KeysActButNotWhileTheConsoleHasFocus()
    {
        Level();
        // P toggles pause. Equals and Minus change the speed: one Equals gives 1.25, and two Minus
        // presses after it give 0.75.
        bool paused = game.paused;
        Press(KeyCode.P);
        Assert.NotEqual(paused, game.paused);
        Press(KeyCode.Equals);
        Assert.Equal(1.25f, game.timeScale);
        Press(KeyCode.Minus);
        Press(KeyCode.Minus);
        Assert.Equal(0.75f, game.timeScale);
        // T opens the upgrades mode.
        Press(KeyCode.T);
        Assert.True(game.modeUpgrades);
        // Two U presses and one Shift+U leave the UI scale at 1.25, and the scaled objects take
        // that scale.
        Press(KeyCode.U);
        Press(KeyCode.U);
        Press(KeyCode.U, KeyCode.LeftShift);
        Assert.Equal(1.25f, game.settings.uiScale);
        Assert.Equal(1.25f, game.ui.scaledObjects[0].transform.localScale.x);
        // H alone does not hide the display. Shift+H hides it and deactivates the hidden objects.
        Press(KeyCode.H);
        Assert.False(game.settings.hideDisplay);
        Press(KeyCode.H, KeyCode.LeftShift);
        Assert.True(game.settings.hideDisplay);
        Assert.False(game.ui.hiddenObjects[0].activeSelf);
        // The first Escape opens menu 0, and the second closes it again (-1).
        Press(KeyCode.Escape);
        Assert.Equal(0, game.ui.menuShowing);
        Press(KeyCode.Escape);
        Assert.Equal(-1, game.ui.menuShowing);

        // While the console has focus, P and W change neither the pause state nor the camera.
        Press(KeyCode.BackQuote);
        paused = game.paused;
        Vector3 camera = game.cameraPosition.transform.localPosition;
        Press(KeyCode.P);
        Press(KeyCode.W);
        Assert.Equal(paused, game.paused);
        Assert.Equal(camera, game.cameraPosition.transform.localPosition);
        Press(KeyCode.BackQuote);
        Assert.False(game.ui.consoleActive);
    }

    [Fact]
    public void ClicksOverAPanelOrAnOpenMenuReachNoTile()
    {
        Level();
        Press(KeyCode.E);
        Press(KeyCode.Alpha1);
        Tile t = Ground(true);
        // Moving the build bar over the tile's screen point makes the click land on the panel, so
        // no tile becomes current.
        RectTransform bar = game.ui.buildingsMiddle;
        bar.position = game.mainCamera.WorldToScreenPoint(t.p);
        Click(t);
        Assert.Null(game.currentTile);
        // Shrinking the bar to zero size uncovers the tile. With the Escape menu open the click
        // still builds nothing, and once it is closed the same click builds 3.
        bar.sizeDelta = Vector2.zero;
        Press(KeyCode.Escape);
        Click(t);
        Assert.Equal(-1, t.buildingID);
        Press(KeyCode.Escape);
        Click(t);
        Assert.Equal(3, t.buildingID);
    }
}
