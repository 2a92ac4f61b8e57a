using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>
/// Saving and loading a level through the in-level menu and the Level start.
/// </summary>
public class SaveTests : Play
{
    // A running 10x10 skirmish with rocks; player 0's Terminal is at (3, 5) and player 1's at (9, 5)
    static Game Level()
    {
        Settings s = new GameObject("Settings").AddComponent<Settings>();
        s.LoadData();
        s.mapX = s.mapZ = 10;
        s.mapGenerationSeed = 3;
        s.mapGenerationRockFrequency = 10;
        s.playerCount = 2;
        s.SetMission("Skirmish", 0, "", "");
        Load("Level");
        return Find<Game>();
    }

    // What a save holds: tiles with their objects and buildings, players, projectiles in flight,
    // timers, time and events
    static string State(Game game)
    {
        string tiles = string.Join(";", game.tiles.Cast<Tile>().Select(t => string.Join(",", t.x, t.z, t.y, t.t, t.hasMetal, t.hasSteam, t.environmentObjects.Count,
            t.buildingID, t.player, t.constructing, t.health, t.metal, t.energy, t.shield, t.modeTarget, t.modePriority, string.Join("", t.playerTerritory), string.Join("", t.lastBuildingID))));
        string players = string.Join(";", game.players.Select(p => string.Join(",", p.player, p.color, p.difficulty, p.aiDensity, p.aiBuildDelay, p.rebuildOnly, p.targetUpgrade,
            string.Join("", p.baseSize), string.Join("", p.buildingAvailable), string.Join("", p.upgrades.Select(u => u.available + "" + u.unlocked)), p.activeTiles.Count, p.networks.Count)));
        string projectiles = string.Join(";", game.folderProjectiles.GetComponentsInChildren<Projectile>().Where(p => p.type != 3 && p.type != 4)
            .Select(p => string.Join(",", p.type, p.transform.position, p.transform.rotation, p.player, p.tile.c, p.tileTarget.c, p.target, p.speed, p.damage, p.range, p.distance, p.health)));
        string events = string.Join(";", game.events.events.Select(e => e.name + e.active + e.log + string.Join("", e.triggers.Concat(e.actions).Select(a => a.eventElement.id + string.Join("", a.var)))));
        return string.Join("\n", tiles, players, projectiles, string.Join(",", game.timer), game.elapsedTime, events, game.mapGenerationSeed, game.gameMode);
    }

    [Fact]
    public void SavedSkirmishLoadsBackWithTheSameStateInTheLevelAndFromTheMenu()
    {
        Game game = Level();
        game.players[1].rebuildOnly = true;
        game.tiles[6, 5].AddBuilding(0, 4, true);
        Tile rock = game.tiles.Cast<Tile>().First(t => t.buildingID == 14);
        rock.Destroy(false);
        game.SetTimer(4, 30);
        int frames = 0;
        while (!game.folderProjectiles.GetComponentsInChildren<Projectile>().Any() && frames++ < 300)
            Frames(1);
        string state = State(game);

        game.ui.ShowMenu(1);
        game.ui.saveloadInput.text = "Game 1";
        game.ui.SaveGame();
        Assert.True(File.Exists(Documents("Saves/Game 1.xml")));
        Assert.Equal(-1, game.ui.menuShowing);
        // A second save asks first
        Frames(20);
        game.ui.SaveGame();
        Assert.Equal("File already exists. Overwrite?", game.ui.confirmationText.text);
        game.ui.ConfirmationAction(2);
        Assert.NotEqual(state, State(game));

        // Loaded in the running level; autopause keeps it still while the loaded buildings join
        // their networks
        game.settings.SetAutoPause(true);
        game.ui.LoadGame();
        Frames(1);
        Assert.Equal(state, State(game));
        Assert.Equal(1, game.tiles.Cast<Tile>().Count(t => t.buildingID == 4));

        // LoadGame made it the mission, so the Level start loads it too
        Load("Level");
        game = Find<Game>();
        Assert.Equal(state, State(game));
        game.ui.ShowMenu(0);
        Assert.Equal("Skirmish Mission:\nGame 1", game.ui.menuTitle.text);
    }

    [Fact]
    public void MissingSaveIsReportedAndASaveIsDeletedAfterConfirmation()
    {
        Game game = Level();
        Tile[,] tiles = game.tiles;
        game.ui.saveloadInput.text = "Nothing";
        game.ui.LoadGame();
        Assert.Equal("File does not exist", game.ui.confirmationText.text);
        Assert.Same(tiles, game.tiles);
        // A missing file is not deleted and asks nothing
        game.ui.ConfirmationAction(1);
        game.ui.DeleteGame();
        Assert.False(game.ui.confirmationPanel.gameObject.activeSelf);

        game.ui.saveloadInput.text = "Game 2";
        game.ui.SaveGame();
        // A save that lacks a player record is refused, in the level and at the Level start, and
        // time runs on
        XmlDocument doc = new XmlDocument();
        doc.Load(Documents("Saves/Game 2.xml"));
        XmlNode player = doc.SelectSingleNode("/Data/Players/Player");
        player.ParentNode.RemoveChild(player);
        doc.Save(Documents("Saves/Game 2.xml"));
        game.ui.LoadGame();
        Load("Level");
        game = Find<Game>();
        Assert.Contains("Load Error: Invalid number of player records: 1/2", game.ui.consoleOutput.text);
        Assert.Equal(1, Time.timeScale);
        Frames(50);
        game.ui.saveloadInput.text = "Game 2";
        game.ui.DeleteGame();
        Assert.Equal("Are you sure you want to delete this save file?", game.ui.confirmationText.text);
        game.ui.ConfirmationAction(1);
        Assert.False(File.Exists(Documents("Saves/Game 2.xml")));
        Assert.Equal(1, game.ui.menuShowing);
    }
}
