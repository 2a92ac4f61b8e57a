/*
 * Each test prepares a map through the Settings object and SetMission, or creates one from the
 * menu, then loads the Level scene and drives the editor. It does this through the UI methods,
 * through key presses and through a mouse placed over a tile. It then checks the Game's tiles,
 * players, events and the files saved under Documents. The field game always holds the Game of the
 * scene now loaded, so it is found again after every Load or return from the menu. Aim and Paint
 * turn a tile into a mouse position. ChooseElement sets up one trigger or action of the event
 * currently being edited.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The map editor in a level: new maps from the menu, edit mode, the brush, the settings and events
/// editors, and playing editor maps.
/// </summary>
public class EditorTests : Play
{
    /// <summary>
    /// Reassigned through Find&lt;Game&gt; after each scene load, since a loaded scene has its own
    /// Game and an older reference would point at the previous one.
    /// </summary>
    Game game;

    // 10x10 skirmish settings, which a new map of type 1 takes
    static Settings SkirmishSettings()
    {
        Settings s = new GameObject("Settings").AddComponent<Settings>();
        // LoadData runs first, so fields not set here keep their stored values. SaveData then
        // stores the 10x10 size and seed 3, which later tests expect, for example mapX 10 and
        // mapPlacementSeed 3.
        s.LoadData();
        s.mapX = s.mapZ = 10;
        s.mapGenerationSeed = 3;
        s.SaveData();
        return s;
    }

    // A new editor map of type 1 called "Hills", in edit mode
    void NewMap()
    {
        // The digit after Editor-New picks how the map is made. As
        // NewMapsComeFromTheDefaultGenerationValuesOrFromASave shows, 0 gives the default size
        // (mapX 25), 1 gives these settings (mapX 10), and 2 copies the save named by the last
        // argument.
        SkirmishSettings().SetMission("Editor-New-1", -1, "Hills", "");
        Load("Level");
        game = Find<Game>();
    }

    // The camera over the map's middle and the mouse over tile t
    void Aim(Tile t)
    {
        game.cameraPosition.transform.localPosition = new Vector3(4, 0, 4.5f);
        game.mainCamera.transform.localPosition = new Vector3(0, 0, -12);
        // Projecting the tile's position through the stub camera gives the screen point whose
        // ScreenPointToRay passes back through t.p, so a pick from the mouse lands on that tile.
        // The camera must be placed first, because WorldToScreenPoint reads its transform.
        Input.mousePosition = game.mainCamera.WorldToScreenPoint(t.p);
    }

    void Paint(Tile t, params KeyCode[] held)
    {
        Aim(t);
        // Keys in held are given to the click, for example LeftShift, which the brush tests use to
        // remove instead of add.
        Click(Input.mousePosition, held);
    }

    void ChooseElement(string type, int i, string name, string value)
    {
        game.ui.ShowElement(type, i);
        // FindIndex gives -1 for a name not in the list, and the Dropdown stub clamps -1 to 0. A
        // misspelled name therefore silently picks the first option.
        game.ui.eventElementDropdown.value = game.ui.eventElementDropdown.options.FindIndex(o => o.text == name);
        game.ui.ShowElementInformation();
        game.ui.eventUIElementVariables[0].input.text = value;
        // UpdateValue is where the typed text is checked against the element type. For example,
        // "9" for Player - Reset Upgrades is stored as "1", and "x" for Player - Networks is
        // stored as "".
        game.ui.eventUIElementVariables[0].UpdateValue();
    }

    [Fact]
    public void NewMapFromTheMenuIsResizedPaintedGivenAnEventSavedAndPlayedFromTheMenu()
    {
        SkirmishSettings();
        Menu menu = MenuTests.OpenMenu("Editor");
        MenuTests.Click(menu, 40);
        menu.editorNewNameText.text = "Hills";
        menu.SetEditorNewType(1);
        menu.CreateEditorMap();
        Frames(2);
        game = Find<Game>();
        // A map created from the menu opens straight into edit mode, paused, with the editor menu
        // shown. CreateEditorMap has already written its file.
        Assert.True(game.modeEdit && game.paused && game.ui.editorMenu.activeSelf);
        Assert.Equal(10, game.mapX);
        Assert.True(File.Exists(Documents("Editor/Hills.xml")));

        // F2 widens the hexagon map by two
        Press(KeyCode.F2);
        Assert.Equal(12, game.mapX);
        // The tile array's first dimension is 14, two more than the new mapX of 12.
        Assert.Equal(14, game.tiles.GetLength(0));

        // The height tool with a brush of size 2 sets the tile under the mouse and its neighbours,
        // and again where the held mouse moves
        Press(KeyCode.G);
        Press(KeyCode.B);
        game.ui.editorHeightInput.text = "6";
        game.ui.SetHeightUI("UI");
        Aim(game.tiles[5, 5]);
        // The button is held across two frames while the mouse moves from [5,5] to [8,6], so the
        // brush paints twice.
        Input.SetMouseButton(0, true);
        Frames(1);
        Tile centre = game.currentTile;
        Aim(game.tiles[8, 6]);
        Frames(1);
        Tile second = game.currentTile;
        Input.SetMouseButton(0, false);
        Frames(1);
        // Concat keeps a tile that lies in both ranges, so 14 is the two ranges' sizes added
        // together.
        Tile[] painted = game.GetTilesInRange(centre.cc, 1, 0, true).Concat(game.GetTilesInRange(second.cc, 1, 0, true)).ToArray();
        Assert.Equal(14, painted.Length);
        Assert.All(painted, t => Assert.Equal(6, t.y));
        // The stub raycast tests the MeshCollider triangles, so this hit shows the collider mesh
        // was rebuilt for height 6, whose surface is at world y 1.5.
        Assert.True(Physics.Raycast(new Ray(centre.p + Vector3.up * 5, Vector3.down), out RaycastHit hit));
        Assert.Equal(1.5f, hit.point.y, 3);

        // An event that logs a message after a second of play
        game.ui.ToggleEvents();
        game.ui.AddEvent();
        game.ui.eventName.text = "Flood";
        game.ui.SetEventName();
        game.ui.AddElement("Trigger");
        ChooseElement("Trigger", 0, "Game - Time Elapsed", "1");
        game.ui.AddElement("Action");
        ChooseElement("Action", 0, "Console - Log", "Water rises");
        // The caption joins the event's index in the dropdown with its name. The new event comes
        // after the map's existing ones.
        Assert.Equal("3 - Flood", game.ui.eventsDropdown.captionText.text);

        game.ui.SaveEditorMap();
        Assert.Equal("Are you sure you want to save?", game.ui.confirmationText.text);
        // ConfirmationAction(1) accepts the save question. Without it, SaveEditorMap only asks and
        // the changes would not reach the file that the menu plays.
        game.ui.ConfirmationAction(1);
        game.ui.Exit(true);
        Frames(8);
        menu = Find<Menu>();
        MenuTests.Click(menu, 40);
        // Played with false, the map runs out of edit mode but keeps the editor menu, and the
        // painted heights and the F2 width come back from the file.
        menu.PlayEditorMap(false);
        Frames(2);
        game = Find<Game>();
        Assert.Equal(12, game.mapX);
        Assert.All(painted, t => Assert.Equal(6, game.tiles[t.x, t.z].y));
        Assert.False(game.modeEdit);
        Assert.True(game.ui.editorMenu.activeSelf);
        Frames(60);
        // The test runs sixty frames and then expects the log message, so the Time Elapsed trigger
        // set to 1 has fired.
        Assert.Contains(game.ui.console.messages, m => m.Contains("Water rises"));
    }

    [Fact]
    public void RestartLoadsTheSavedNewMapAndSlashTogglesEditModeOnlyOnEditorMapsInWork()
    {
        NewMap();
        Tile t = game.tiles.Cast<Tile>().First(s => s.tileData.isLand && s.buildingID == -1 && !s.hasMetal);
        t.AddMetal(true);
        // Restart reloads the saved file, not the map in memory, so the metal survives only
        // because it was saved first.
        game.ui.SaveEditorMap(true);
        game.ui.Restart(true);
        Frames(1);
        Assert.True(game.modeEdit && game.tiles[t.x, t.z].hasMetal);

        Press(KeyCode.Slash);
        Assert.False(game.modeEdit);
        // While playing, the editor button offers to return to edit mode. A second slash goes back
        // to edit mode and pauses again.
        Assert.Equal("Edit <color=white>[/]</color>", game.ui.editorMenuPlayEditButton.text);
        Press(KeyCode.Slash);
        Assert.True(game.modeEdit && game.paused);

        // Editor-Final loads Hills as a finished map: no edit mode, no editor menu, the slash key
        // ignored, and menu button 2 not interactable.
        game.settings.SetMission("Editor-Final", -1, "Hills", "Hills");
        Load("Level");
        game = Find<Game>();
        Assert.Equal(10, game.mapX);
        Assert.False(game.modeEdit || game.ui.editorMenu.activeSelf);
        Press(KeyCode.Slash);
        Assert.False(game.modeEdit);
        game.ui.ShowMenu(0);
        Assert.False(game.ui.menuButton[2].interactable);
    }

    [Fact]
    public void BrushToolsAddAndWithShiftRemoveAndBuildingsGoWhenTheirGroundDoes()
    {
        NewMap();
        // The tile needs height above 1, because the water step later checks it keeps that height.
        // It must also be empty and outside every player's territory.
        Tile t = game.tiles.Cast<Tile>().First(s => s.y > 1 && s.tileData.isLand && s.buildingID == -1 && !s.hasMetal && !s.hasSteam && !s.playerTerritory.Contains(true));
        // The editor builds any player's building there, finished and free
        game.ui.EditModeMetal();
        Paint(t);
        Assert.True(t.hasMetal && t.metalObject != null);
        // Alpha2 picks building 1, which the editor places already built.
        Press(KeyCode.Alpha2);
        Paint(t);
        Assert.True(t.buildingID == 1 && !t.constructing);
        Press(KeyCode.M);
        // Shift with the metal tool removes the metal, and the building standing on it goes with
        // it.
        Paint(t, KeyCode.LeftShift);
        Assert.True(!t.hasMetal && t.buildingID == -1);

        Press(KeyCode.V);
        Paint(t);
        Assert.True(t.hasSteam);
        Press(KeyCode.M);
        Paint(t);
        // Metal replaces the steam on the same tile.
        Assert.True(t.hasMetal && !t.hasSteam);
        Paint(t, KeyCode.LeftShift);
        Press(KeyCode.K);
        Paint(t);
        Assert.Equal(14, t.buildingID);
        Paint(t, KeyCode.LeftShift);
        Assert.Equal(-1, t.buildingID);
        Press(KeyCode.F);
        int foliage = t.environmentObjects.Count;
        Paint(t);
        Assert.Equal(foliage + 1, t.environmentObjects.Count);
        Paint(t, KeyCode.LeftShift);
        Assert.Equal(foliage, t.environmentObjects.Count);

        // Water at the same height, then void, which takes the building standing there
        Press(KeyCode.Y);
        Press(KeyCode.X, KeyCode.LeftShift);
        Paint(t);
        Assert.True(t.tileData.isWater && t.y > 1);
        // Player 0's tile with building 0. Lowering it to height 0 turns it into void and removes
        // the building.
        Tile b = game.tiles.Cast<Tile>().First(s => s.player == 0 && s.buildingID == 0);
        Press(KeyCode.G);
        game.ui.SetHeight(0);
        Paint(b);
        Assert.True(b.y == 0 && b.tileData.isVoid && b.buildingID == -1);
    }

    [Fact]
    public void LockedEditorRefusesMapChangesButNotObjectsOrTheBrush()
    {
        NewMap();
        Tile[,] tiles = game.tiles;
        game.ui.ToggleMapLocked();
        Press(KeyCode.F2);
        Assert.Equal(10, game.mapX);
        Assert.StartsWith("This setting cannot be changed while the editor is locked.", game.ui.confirmationText.text);
        game.ui.SetPlacementSeed("5");
        // The refused placement seed "5" leaves it at 3. Shift+F9 is refused in the same way, and
        // the tile array is the same instance, so the map was not generated again.
        Assert.Equal(3, game.mapPlacementSeed);
        Press(KeyCode.F9, KeyCode.LeftShift);
        Assert.Equal(3, game.mapGenerationEnvironmentObjects);
        Assert.Same(tiles, game.tiles);

        game.ui.ToggleMapLocked();
        Press(KeyCode.J);
        // J adds a player: the two players of a new map become three, and the bases tab gains an
        // editor for the new one.
        Assert.Equal(3, game.players.Length);
        Assert.Equal(3, game.ui.basesPlayers.Count);
        Press(KeyCode.F4, KeyCode.LeftShift);
        Assert.Equal(6, game.tileMaxHeight);
        // Shift+F4 sets the height limit to 6, and every tile is brought inside 0 to 6.
        Assert.All(game.tiles.Cast<Tile>(), t => Assert.InRange(t.y, 0, 6));
    }

    [Fact]
    public void PlayersAndBasesTabsChangeThePlayerAndPlaceTheBasesAgain()
    {
        NewMap();
        game.ui.CyclePlayer(-1);
        // From player 0, -1 wraps round to players[1], shown as AI 1.
        Assert.Same(game.players[1], game.player);
        Assert.Equal("AI 1", game.ui.playersText.text);
        game.ui.playersColorRInput.text = "255";
        game.ui.playersColorGInput.text = "0";
        game.ui.SetPlayerColorUI();
        // The inputs are 0 to 255: 255 gives 1, 0 gives 0, and blue is left as it was.
        Assert.Equal(new Color(1, 0, game.player.color.b), game.player.color);
        game.ui.TogglePlayerBuildingAvailable(3);
        Assert.False(game.player.buildingAvailable[3]);

        int count = game.players[1].activeTiles.Count;
        UIPlayerEditor ai = game.ui.basesPlayers[1];
        ai.AddBase();
        Assert.Equal(2, game.players[1].baseSize.Count);
        Assert.True(game.players[1].activeTiles.Count > count);
        UIBaseEditor second = game.ui.basesBases.Last();
        second.typeDropdown.value = (int)BaseType.Defensive;
        second.SetType();
        Assert.Equal((int)BaseType.Defensive, game.players[1].baseType.Last());
        second.sizeInput.text = "1";
        second.SetSize();
        second.RemoveBase();
        // After both removals, AI 1 is back to a single base and its original number of active
        // tiles.
        game.ui.basesBases[1].RemoveBase();
        Assert.Single(game.players[1].baseSize);
        Assert.Equal(count, game.players[1].activeTiles.Count);
    }

    [Fact]
    public void EventsEditorAddsCopiesMovesAndDeletesEventsAndElementsAndValidatesVariables()
    {
        NewMap();
        game.ui.ShowEvents(true);
        game.ui.DeleteEvent();
        // A new map comes with events. After one delete, three remain.
        Assert.Equal(3, game.events.events.Count);
        game.ui.AddEvent();
        game.ui.AddElement("Action");
        game.ui.AddElement("Action");
        ChooseElement("Action", 0, "Player - Reset Upgrades", "9");
        Assert.Equal("1", game.ui.currentElement.var[0]);
        ChooseElement("Action", 1, "Console - Log", "B");
        game.ui.MoveElement(true);
        // MoveElement(true) swaps the two actions, so Console - Log (id 31) now comes before
        // Player - Reset Upgrades (id 30). The copy added next is then deleted, leaving two.
        Assert.Equal(new[] { 31, 30 }, game.ui.currentEvent.actions.Select(a => a.eventElement.id));
        game.ui.CopyElement();
        game.ui.ShowElement("Action", 2);
        game.ui.DeleteElement();
        Assert.Equal(2, game.ui.currentEvent.actions.Count);
        game.ui.AddElement("Trigger");
        ChooseElement("Trigger", 0, "Player - Networks", "x");
        Assert.Equal("", game.ui.currentElement.var[0]);
        // A trigger whose type is not chosen yet is copied as it is, and left out of a save
        game.ui.AddElement("Trigger");
        game.ui.CopyEvent();
        Assert.Equal(5, game.events.events.Count);
        Assert.Equal(2, game.events.events[4].actions.Count);
        Assert.Null(game.events.events[4].triggers[1].var);
        game.ui.SaveEditorMap(true);
        // The copied event is the fifth, Event[5] in one-based XPath. The trigger with no type has
        // a null var and is not written, so one Trigger remains.
        Assert.Single(new System.Xml.XmlDocument { InnerXml = File.ReadAllText(Documents("Editor/Hills.xml")) }.SelectNodes("/Data/Events/Event[5]/Triggers/Trigger"));
        game.ui.DeleteEvent();
        Assert.Equal(4, game.events.events.Count);
        // After deleting the fifth event (index 4), the dropdown falls back to index 3.
        Assert.Equal(3, game.ui.eventsDropdown.value);
        // Events wait while the map is edited
        Frames(5);
        // Five frames in edit mode leave event 2 active, as the map is paused while edited.
        Assert.True(game.events.events[2].active);
    }

    [Fact]
    public void NewMapsComeFromTheDefaultGenerationValuesOrFromASave()
    {
        SkirmishSettings().SetMission("Editor-New-0", -1, "Plain", "");
        Load("Level");
        game = Find<Game>();
        // Type 0 ignores the 10x10 skirmish settings and gives mapX 25.
        Assert.Equal(25, game.mapX);
        game.ui.saveloadInput.text = "Base";
        game.ui.SaveGame();

        game.settings.SetMission("Editor-New-2", -1, "Copy", "Base");
        Load("Level");
        game = Find<Game>();
        Assert.True(game.modeEdit);
        Assert.Equal(25, game.mapX);
        // Type 2 takes the map from the save Base but keeps the new name Copy, and writes Copy.xml
        // at once.
        Assert.Equal("Copy", game.fileName);
        Assert.True(File.Exists(Documents("Editor/Copy.xml")));
    }
}
