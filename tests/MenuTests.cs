/*
 * Each test writes any Campaign.xml, Editor.xml or save files into the documents folder before
 * OpenMenu loads the Menu scene, so the menu starts with them. It then calls Menu's public
 * handlers or clicks globe tiles, and checks panels, texts, planet tile colours and the XML the
 * menu writes back. Saved and EditorMap read Settings.xml and Editor.xml with XPath. AssertLevel
 * checks that a handler ended by switching to the Level scene with the expected mission written. A
 * handler that acts on a mission or map needs a tile to have been clicked first.
 */
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main menu's jobs, driven through the Menu scene: tab buttons, tile clicks, panel handlers and keys.
/// </summary>
public class MenuTests : Play
{
    // Loads the Menu scene on a tab the way the Level hands it back ("Menu-Editor" opens the Editor tab), then
    // zooms in until the planet shows.
    internal static Menu OpenMenu(string tab = "Campaign", int frames = 6)
    {
        Load("Menu");
        // The Campaign tab needs only the first load. Any other tab sets the "Menu-" mission on
        // that load's Settings and then loads Menu again.
        if (tab != "Campaign")
        {
            Find<Settings>().SetMission("Menu-" + tab);
            Load("Menu");
        }
        // Six frames are the default for the zoom-in; the controls test waits 100.
        Frames(frames);
        return Find<Menu>();
    }

    // A left click on a globe tile: the camera turns to face a point inside the tile's mesh, the mouse is
    // put over it and button 0 goes down for one frame, so the engine sends OnMouseDown.
    internal static void Click(Menu menu, int tile)
    {
        PlanetTile t = menu.planet.planetTiles[tile];
        Vector3[] v = t.meshFilter.mesh.vertices;
        // Weighting the first three vertices 1/2, 1/4 and 1/4 gives a point inside their triangle,
        // since the weights are positive and sum to 1.
        Vector3 p = t.transform.TransformPoint((v[0] * 2 + v[1] + v[2]) / 4);
        menu.cameraPosition.transform.rotation = Quaternion.LookRotation(-p);
        // The point is projected only after the pivot has turned, so the click follows the new
        // view.
        Click(Camera.main.WorldToScreenPoint(p));
    }

    static string Saved(string element)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(Documents("Settings.xml"));
        // SelectSingleNode returns null for a missing element, so reading InnerText then throws.
        return doc.SelectSingleNode("/Data/Settings/" + element).InnerText;
    }

    static XmlNode EditorMap(string name)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(Documents("Editor.xml"));
        // Returns null when no mission has that name, which the delete check relies on.
        return doc.SelectSingleNode("/Data/Missions/Mission[@name='" + name + "']");
    }

    static void WriteEditorMap(string name, int tile)
    {
        // Writes a single unfinished, unfinalized map whose missionID and tileID both equal the
        // tile index.
        File.WriteAllText(Documents("Editor.xml"), "<Data><Missions><Mission missionID=\"" + tile + "\" name=\"" + name + "\" tileID=\"" + tile + "\" completed=\"False\" finalized=\"False\" description=\"\"/></Missions></Data>");
        Directory.CreateDirectory(Documents("Editor"));
        // The map's own file is written as well, because rename, copy and delete are checked
        // through it.
        File.WriteAllText(Documents("Editor/" + name + ".xml"), "<Data/>");
    }

    // The frame that follows LoadScene ends in the switch; no Level frame runs (Level's Game.Start is its own job).
    static void AssertLevel(string type, string name, string fileName)
    {
        // One frame completes the switch, and the mission fields are then read back from the saved
        // Settings.xml.
        Frames(1);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Assert.Equal(type, Saved("missionType"));
        Assert.Equal(name, Saved("missionName"));
        Assert.Equal(fileName, Saved("missionFileName"));
    }

    [Fact]
    public void TabsSwitchButtonsAndTextsThenRegenerateThePlanetAfterTheZoomOut()
    {
        Menu menu = OpenMenu();
        // The buttons and texts change at once, but the planet keeps its Campaign data until the
        // zoom-out frames have passed.
        menu.SetMissionType("Editor");
        Assert.True(menu.menuButtonCampaign.interactable);
        Assert.False(menu.menuButtonEditor.interactable);
        Assert.Equal("Editor", menu.missionName.text);
        Assert.StartsWith("In the editor", menu.missionDescription.text);
        Assert.False(menu.campaignDifficultyPanel.activeSelf);
        Assert.Equal("Campaign", menu.planet.missionType);
        Frames(100);
        Assert.Equal("Editor", menu.planet.missionType);
        Assert.Empty(menu.planet.missions);
        // After the switch the rebuilt planet has no editor missions and 132 children.
        Assert.Equal(132, menu.planetObject.transform.childCount);

        menu.SetMissionType("Campaign");
        // Going back to Campaign shows the difficulty panel again and restores the campaign
        // colours after the zoom-out.
        Assert.True(menu.campaignDifficultyPanel.activeSelf);
        Frames(100);
        Assert.Equal("Campaign", menu.planet.missionType);
        Assert.Equal(7, menu.planet.planetTiles[12].color);

        // The skirmish preview is its own job: only the buttons and texts here.
        menu.SetMissionType("Skirmish");
        Assert.False(menu.menuButtonSkirmish.interactable);
        Assert.StartsWith("Skirmish maps", menu.missionDescription.text);
    }

    [Fact]
    public void CampaignTileClickShowsTheMissionOrKeepsAnUnavailableOneClosed()
    {
        // The file is written before OpenMenu, so the menu starts with this campaign progress.
        File.WriteAllText(Documents("Campaign.xml"), "<Data><Missions><Mission i=\"14\" d=\"1\" t=\"0\"/></Missions></Data>");
        Menu menu = OpenMenu();
        Click(menu, 12);
        Assert.True(menu.campaignPanel.activeSelf);
        Assert.Equal("Mission 1", menu.campaignNumber.text);
        Assert.Equal("Mission 1", menu.campaignName.text);
        Assert.StartsWith("In the year 2216", menu.campaignDescription.text);
        // Mission 1 fills the first four new-building slots and shows no upgrade.
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(i < 4, menu.campaignNewBuildings[i].gameObject.activeSelf);
            Assert.False(menu.campaignNewUpgrades[i].gameObject.activeSelf);
        }
        Assert.Same(menu.prefabBuildingSprites[3], menu.campaignNewBuildings[3].sprite);

        // Mission 14 is completed: "<UserName>" takes Steam's (empty) name; tech "12.0" is new, the rest upgrades.
        Click(menu, 93);
        Assert.Equal("Mission 9", menu.campaignNumber.text);
        Assert.Contains("named . Little", menu.campaignDescription.text);
        Assert.True(menu.campaignNewBuildings[0].gameObject.activeSelf);
        Assert.False(menu.campaignNewBuildings[1].gameObject.activeSelf);
        Assert.Same(menu.prefabBuildingSprites[12], menu.campaignNewBuildings[0].sprite);
        Assert.Equal(new[] { "III", "II", "I", "II" }, System.Array.ConvertAll(menu.campaignNewUpgradeLabels[..4], l => l.text));
        Assert.Same(menu.prefabBuildingSprites[6], menu.campaignNewUpgrades[3].sprite);

        // Tile 88 opens no panel, and a click on tile 0 closes the open one.
        Click(menu, 88);
        Assert.False(menu.campaignPanel.activeSelf);
        Click(menu, 12);
        Click(menu, 0);
        Assert.False(menu.campaignPanel.activeSelf);
    }

    [Fact]
    public void CampaignDifficultyIsSavedAndRecolorsThePlanet()
    {
        File.WriteAllText(Documents("Campaign.xml"), "<Data><Missions><Mission i=\"1\" d=\"2\" t=\"0\"/></Missions></Data>");
        Menu menu = OpenMenu();
        // Tile 80 has colour 4 before the change and 3 after difficulty 3 is saved.
        Assert.Equal(4, menu.planet.planetTiles[80].color);
        Click(menu, 12);
        // The dropdown value is set directly, and the handler then reads, saves and applies it,
        // closing the panel.
        menu.campaignDifficultyDropdown.value = 3;
        menu.SetCampaignDifficulty();
        Assert.Equal("3", Saved("campaignDifficulty"));
        Assert.False(menu.campaignPanel.activeSelf);
        Assert.Equal(3, menu.planet.planetTiles[80].color);
    }

    [Fact]
    public void PlayCampaignMapWritesTheMissionAndLoadsLevel()
    {
        Menu menu = OpenMenu();
        Click(menu, 12);
        // The mission comes from the tile clicked before, and its file name and ID are both "0".
        menu.PlayCampaignMap();
        AssertLevel("Campaign", "Mission 1", "0");
        Assert.Equal("0", Saved("missionID"));
    }

    [Fact]
    public void MusicPlaysTheMenuTrackThenALevelTrackAtTheSetVolume()
    {
        Menu menu = OpenMenu();
        Music music = Find<Music>();
        // The menu plays track 0 at volume 0.5. The "-20" setting leaves 0.3, which the next frame
        // applies.
        Assert.Equal(0, music.track);
        Assert.True(music.sound.isPlaying);
        Assert.Equal(0.5f, music.sound.volume);
        menu.SetMusicVolumeUI("-20");
        Frames(1);
        Assert.Equal(0.3f, music.sound.volume, 3);

        // In Level a level track plays, and the picker never takes the last one again.
        SceneManager.LoadScene("Level");
        Frames(2);
        music = Find<Music>();
        int first = music.track;
        Assert.InRange(first, 1, 2);
        music.PickTrack();
        Assert.NotEqual(first, music.track);
        Assert.Same(music.tracks[music.track], music.sound.clip);
    }

    [Fact]
    public void EditorNewMapChecksItsInputsInOrderThenCreatesTheMap()
    {
        WriteEditorMap("Alpha", 5);
        Menu menu = OpenMenu("Editor");
        Click(menu, 40);
        Assert.Equal(0, menu.editorMenuID);
        // The name field's validator turns '/' into '\0', so that character is never typed.
        Assert.Equal('\0', menu.editorNewNameText.onValidateInput("", 0, '/'));

        // The checks report in a fixed order: empty name, then a name already used (compared
        // without case, so "alpha" matches "Alpha"), then type 2 without a save file, then no type
        // at all.
        menu.CreateEditorMap();
        Assert.Equal("Invalid map name", menu.confirmationText.text);
        menu.editorNewNameText.text = "alpha";
        menu.CreateEditorMap();
        Assert.Equal("Map name already used", menu.confirmationText.text);
        menu.editorNewNameText.text = "Beta";
        menu.SetEditorNewType(2);
        menu.CreateEditorMap();
        Assert.Equal("Select a save game file", menu.confirmationText.text);
        menu.SetEditorNewType(-1);
        menu.CreateEditorMap();
        Assert.Equal("Select a type of map to create", menu.confirmationText.text);

        // Type 0 hides the save-file list. Creating the map then writes Beta on tile 40 and loads
        // Level as Editor-New-0 with no file name.
        menu.SetEditorNewType(0);
        Assert.True(menu.editorNewTypeToggle[0].isOn);
        Assert.False(menu.editorNewFileList.parent.parent.gameObject.activeSelf);
        menu.CreateEditorMap();
        Assert.Equal("40", EditorMap("Beta").Attributes["tileID"].Value);
        AssertLevel("Editor-New-0", "Beta", "");
    }

    [Fact]
    public void EditorNewMapFromASaveListsTheSavesAndTakesTheClickedOne()
    {
        // A save written before opening appears as the one row of the new-map file list.
        File.WriteAllText(Path.Combine(FileManager.GetFolderSaves(), "Game 1.xml"), "<Data/>");
        Menu menu = OpenMenu("Editor");
        Click(menu, 40);
        menu.editorNewNameText.text = "Beta";
        menu.SetEditorNewType(2);
        Assert.True(menu.editorNewFileList.parent.parent.gameObject.activeSelf);
        Assert.Equal(1, menu.editorNewFileList.childCount);
        // Clicking a row stores its name without the .xml extension.
        menu.editorNewFileList.GetChild(0).GetComponent<UIFileName>().Click();
        Assert.Equal("Game 1", menu.editorNewFileName);

        // The saved-games panel's rows still fill its own field on this tab.
        menu.ShowSaveLoad();
        menu.saveloadContent.GetChild(0).GetComponent<UIFileName>().Click();
        Assert.Equal("Game 1", menu.saveloadInput.text);

        menu.CreateEditorMap();
        AssertLevel("Editor-New-2", "Beta", "Game 1");
    }

    [Fact]
    public void EditorMapRenameDescribeFinalizeRevertCopyMoveAndDelete()
    {
        WriteEditorMap("Alpha", 5);
        Menu menu = OpenMenu("Editor");
        Click(menu, 5);
        Assert.Equal(1, menu.editorMenuID);
        Assert.Equal("Alpha", menu.editorMapName.text);

        // RenameMap("") fills the confirmation field with the current name, and
        // ConfirmationAction(1) applies what is typed there.
        menu.RenameMap("");
        Assert.Equal("Alpha", menu.confirmationInput.text);
        menu.confirmationInput.text = "alpha";
        menu.ConfirmationAction(1);
        // The same case-insensitive duplicate check refuses "alpha".
        Assert.EndsWith("Map name already used.", menu.confirmationText.text);
        menu.confirmationInput.text = "Gamma";
        menu.ConfirmationAction(1);
        Assert.Equal("Gamma", menu.editorMapName.text);
        // A rename moves the map's file to the new name as well.
        Assert.True(File.Exists(Documents("Editor/Gamma.xml")));
        Assert.False(File.Exists(Documents("Editor/Alpha.xml")));

        menu.editorDescriptionInput.text = "Hills";
        menu.SetEditorDescription();
        Assert.Equal("Hills", EditorMap("Gamma").Attributes["description"].Value);

        // Finalizing colours the tile 9, hides Edit and shows Revert, and reverting brings the
        // colour back to 8.
        menu.FinalizeMap();
        Assert.Equal("True", EditorMap("Gamma").Attributes["finalized"].Value);
        Assert.Equal(9, menu.planet.planetTiles[5].color);
        Assert.False(menu.editorButtonEdit.gameObject.activeSelf);
        Assert.True(menu.editorButtonRevert.gameObject.activeSelf);
        menu.RevertMap();
        Assert.Equal("False", EditorMap("Gamma").Attributes["finalized"].Value);
        Assert.Equal(8, menu.planet.planetTiles[5].color);

        // Copy: an occupied tile is ignored, Escape cancels, an empty tile takes the copy.
        menu.CopyMap();
        Assert.Equal("Select an empty tile to copy map to.", menu.confirmationText.text);
        // A click on an occupied tile leaves copy mode on, and Escape then ends it.
        Click(menu, 5);
        Assert.True(menu.editorMapCopy);
        Press(KeyCode.Escape);
        Assert.False(menu.editorMapCopy);
        Click(menu, 5);
        menu.CopyMap();
        // The copy goes to the empty tile 40 under the name "Gamma 1", with its own file and the
        // unfinalized colour 8.
        Click(menu, 40);
        Assert.Equal("40", EditorMap("Gamma 1").Attributes["tileID"].Value);
        Assert.True(File.Exists(Documents("Editor/Gamma 1.xml")));
        Assert.Equal(8, menu.planet.planetTiles[40].color);

        // The move ignores the occupied tile 40, takes tile 60 and leaves tile 5 with colour 0.
        Click(menu, 5);
        menu.MoveMap();
        Click(menu, 40);
        Assert.True(menu.editorMapMove);
        Click(menu, 60);
        Assert.Equal("60", EditorMap("Gamma").Attributes["tileID"].Value);
        Assert.Equal(0, menu.planet.planetTiles[5].color);
        Assert.Equal(8, menu.planet.planetTiles[60].color);

        Click(menu, 40);
        // Nothing is deleted until the confirmation is accepted. Then the entry, the file and the
        // tile colour are all cleared.
        menu.DeleteMap();
        Assert.Equal("Are you sure you want to delete this map?", menu.confirmationText.text);
        Assert.NotNull(EditorMap("Gamma 1"));
        menu.ConfirmationAction(1);
        Assert.Null(EditorMap("Gamma 1"));
        Assert.False(File.Exists(Documents("Editor/Gamma 1.xml")));
        Assert.Equal(0, menu.planet.planetTiles[40].color);
    }

    [Fact]
    public void EditorMapEditAndPlayLoadLevelWithTheirTypes()
    {
        WriteEditorMap("Alpha", 5);
        Menu menu = OpenMenu("Editor");
        Click(menu, 5);
        // No frame runs between these calls, and each one is checked only through the missionType
        // it saves.
        menu.PlayEditorMap(true);
        Assert.Equal("Editor-Edit", Saved("missionType"));
        menu.PlayEditorMap(false);
        Assert.Equal("Editor", Saved("missionType"));
        menu.FinalizeMap();
        // A finalized map plays as Editor-Final, with its name as the file name.
        menu.PlayEditorMap(false);
        AssertLevel("Editor-Final", "Alpha", "Alpha");
    }

    [Fact]
    public void SavedGamesListLoadAndDeleteAfterConfirmation()
    {
        string saves = FileManager.GetFolderSaves();
        File.WriteAllText(Path.Combine(saves, "one.xml"), "<Data/>");
        File.WriteAllText(Path.Combine(saves, "two.xml"), "<Data/>");
        // The .txt file gets no row, which leaves two rows for the two .xml saves.
        File.WriteAllText(Path.Combine(saves, "notes.txt"), "");
        Menu menu = OpenMenu();
        menu.ShowSaveLoad();
        Assert.True(menu.saveloadObject.activeSelf);
        Assert.Equal(2, menu.saveloadContent.childCount);

        menu.saveloadInput.text = "three";
        // Loading a name that has no file shows an error, and ConfirmationAction(1) dismisses it.
        // Deleting such a name opens no confirmation.
        menu.LoadGame();
        Assert.Equal("File does not exist", menu.confirmationText.text);
        menu.ConfirmationAction(1);
        menu.DeleteGame();
        Assert.False(menu.confirmationPanel.gameObject.activeSelf);

        // A row click fills the input. The delete waits for confirmation and then removes both the
        // file and its row.
        menu.saveloadContent.GetChild(0).GetComponent<UIFileName>().Click();
        Assert.Equal("one", menu.saveloadInput.text);
        menu.DeleteGame();
        Assert.Equal("Are you sure you want to delete this save file?", menu.confirmationText.text);
        Assert.True(File.Exists(Path.Combine(saves, "one.xml")));
        menu.ConfirmationAction(1);
        Assert.False(File.Exists(Path.Combine(saves, "one.xml")));
        Assert.Equal(1, menu.saveloadContent.childCount);

        menu.saveloadInput.text = "two";
        // Loading an existing save saves type Save and uses its name as both the mission name and
        // the file name.
        menu.LoadGame();
        AssertLevel("Save", "two", "two");
    }

    [Fact]
    public void SettingsClampShowPersistAndComeBackWithTheMenu()
    {
        Menu menu = OpenMenu();
        menu.ShowSettings();
        Assert.True(menu.settingsObject.activeSelf);
        menu.settingsMusicVolumeInput.text = "150";
        // "UI" makes the handler read the input field's text. Out-of-range entries come back at a
        // limit, for example 150 becomes 100 and 350 becomes 300.
        menu.SetMusicVolumeUI("UI");
        Assert.Equal("100", menu.settingsMusicVolumeInput.text);
        menu.SetEffectsVolumeUI("-60");
        Assert.Equal("0", menu.settingsEffectsVolumeInput.text);
        menu.SetUIScaleUI("2");
        Assert.Equal("2", menu.settingsUIScaleInput.text);
        menu.SetRotateSpeed("-90");
        Assert.Equal("20", menu.settingsRotateSpeedInput.text);
        menu.settingsZoomSpeedInput.text = "350";
        menu.SetZoomSpeed("UI");
        Assert.Equal("300", menu.settingsZoomSpeedInput.text);
        menu.SetPanSpeed("-50");
        // After "-50", "0.5" and then the non-number "fast", the pan speed reads 50.
        menu.SetPanSpeed("0.5");
        menu.settingsPanSpeedInput.text = "fast";
        menu.SetPanSpeed("UI");
        Assert.Equal("50", menu.settingsPanSpeedInput.text);
        // Each toggle is flipped, then its handler runs (as the toggle's event would).
        (Toggle, System.Action)[] toggles = { (menu.settingsFullScreenToggle, menu.SetFullScreenUI), (menu.settingsShadowsToggle, menu.SetShadowsUI),
            (menu.settingsAutopauseToggle, menu.SetAutopauseUI), (menu.settingsHideDisplayToggle, menu.SetHideDisplay),
            (menu.settingsShowHealthbarsToggle, menu.SetShowHealthBars), (menu.settingsMoveMapToggle, menu.SetMoveMap) };
        foreach ((Toggle toggle, System.Action handler) in toggles)
        {
            toggle.isOn = !toggle.isOn;
            handler();
        }
        // Resolution entry 0 gives a 1280 by 720 window, which is saved together with the other
        // settings.
        menu.settingsResolution.value = 0;
        menu.SetResolution();
        Assert.Equal(1280, Screen.width);
        Assert.False(Screen.fullScreen);
        Assert.Equal("1280 x 720", Saved("resolution"));
        Assert.Equal("300", Saved("zoomSpeed"));

        // Loading Menu again fills every field and toggle from the saved values, with each toggle
        // flipped from its previous state.
        SceneManager.LoadScene("Menu");
        Frames(2);
        menu = Find<Menu>();
        Assert.Equal(new[] { "100", "0", "2", "20", "300", "50" }, new[] { menu.settingsMusicVolumeInput.text, menu.settingsEffectsVolumeInput.text,
            menu.settingsUIScaleInput.text, menu.settingsRotateSpeedInput.text, menu.settingsZoomSpeedInput.text, menu.settingsPanSpeedInput.text });
        Assert.Equal(new[] { false, false, true, true, false, false }, new[] { menu.settingsFullScreenToggle.isOn, menu.settingsShadowsToggle.isOn,
            menu.settingsAutopauseToggle.isOn, menu.settingsHideDisplayToggle.isOn, menu.settingsShowHealthbarsToggle.isOn, menu.settingsMoveMapToggle.isOn });
        Assert.Equal("1280 x 720", menu.settingsResolution.captionText.text);
    }

    [Fact]
    public void ControlsEscapeKeysAndQuit()
    {
        Menu menu = OpenMenu(frames: 100);
        menu.ShowControls();
        Assert.True(menu.controlsObject.activeSelf);
        // The controls text lists each action with its key's KeyCode name.
        Assert.Contains("Economy Tab <color=white>[Q]</color>", menu.controlsText1.text);
        Assert.Contains("Show Console <color=white>[BackQuote]</color>", menu.controlsText1.text);
        Assert.StartsWith("<color=cyan>Map</color>", menu.controlsText2.text);

        // Escape closes the controls back to the menu, and a second Escape hides the menu. With
        // the campaign panel open, Escape closes the panel and leaves the menu hidden.
        Press(KeyCode.Escape);
        Assert.False(menu.controlsObject.activeSelf);
        Assert.True(menu.menuObject.activeSelf);
        Press(KeyCode.Escape);
        Assert.False(menu.menuObject.activeSelf);
        Click(menu, 12);
        Press(KeyCode.Escape);
        Assert.False(menu.campaignPanel.activeSelf);
        Assert.False(menu.menuObject.activeSelf);

        // U raises the UI scale to 1.25 and saves it, and Shift+U brings it back to 1.
        Press(KeyCode.U);
        Assert.Equal("1.25", Saved("uiScale"));
        Assert.Equal(1.25f, menu.scaledObjects[0].transform.localScale.x);
        Press(KeyCode.U, KeyCode.LeftShift);
        Assert.Equal(1, menu.settings.uiScale);
        // H alone does not hide the display, while either Shift with H hides it and saves "True".
        Press(KeyCode.H);
        Assert.False(menu.settings.hideDisplay);
        Press(KeyCode.H, KeyCode.RightShift);
        Assert.Equal("True", Saved("hideDisplay"));
        // With the save/load input focused, U does not change the scale.
        menu.saveloadInput.Select();
        Press(KeyCode.U);
        Assert.Equal(1, menu.settings.uiScale);

        // ExitGame sets the application's quitting flag.
        menu.ExitGame();
        Assert.True(Application.quitting);
    }
}
