/*
 * Each test builds a small two-player skirmish through Level, which fills a fresh Settings object,
 * loads the Level scene and returns its Game, then edits tiles, players or events directly and
 * steps whole frames. Frames fails the test on any exception raised during a frame. AddEvent
 * assembles events from the game's event-element table so tests can script triggers and actions.
 * Frame counts convert to game time at 0.02 s per frame at normal speed, as the pause test shows:
 * 10 frames at 2x add 0.4 s. By that rate 100 frames are 2 s and 760 frames about 15.2 s.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The level's simulation, run for many frames on small two-player skirmish maps.
/// </summary>
public class SimulationTests : Play
{
    // A 10x10 skirmish level; with seed 3 player 0's Terminal is at (3, 5) and player 1's at (9, 5)
    static Game Level(int seed = 3)
    {
        Settings s = new GameObject("Settings").AddComponent<Settings>();
        // LoadData comes before the field assignments, so the map size, seed, player count and
        // mission set below are the values in place when the scene loads.
        s.LoadData();
        s.mapX = s.mapZ = 10;
        s.mapGenerationSeed = seed;
        s.playerCount = 2;
        s.SetMission("Skirmish", 0, "", "");
        Load("Level");
        return Find<Game>();
    }

    /// <summary>
    /// Builds one Event from (element id, variables) pairs and appends it to game.events.events.
    /// For each pair it looks up the element definition, adds an element of that type, binds it and
    /// copies the variables into var from index 0. A vars array longer than the element's var array
    /// makes CopyTo throw, and an empty array copies nothing. For example (33, {"4", "1"}) yields
    /// one element whose var[0] is "4" and var[1] is "1".
    /// </summary>
    static Event AddEvent(Game game, params (int id, string[] vars)[] elements)
    {
        Event e = new Event();
        foreach ((int id, string[] vars) in elements)
        {
            EventElement ee = game.events.eventElements[id];
            e.AddElement(ee.type);
            // Takes the element just added: the last trigger for a "Trigger" type and the last
            // action for any other type.
            Element el = ee.type == "Trigger" ? e.triggers.Last() : e.actions.Last();
            el.SetEventElement(ee);
            vars.CopyTo(el.var, 0);
        }
        game.events.events.Add(e);
        return e;
    }

    [Fact]
    public void AiPlayersBuildOnTheirNetworksOverTime()
    {
        Game game = Level();
        Player ai = game.players[1];
        int count = ai.activeTiles.Count;
        // A deferred building that can no longer be placed at all does not hold up the rest
        ai.nextBuilding = 13;
        ai.buildingAvailable[13] = false;
        Frames(1000);
        // activeTiles[count] is the first tile past the starting count, so this expects new
        // buildings to be appended to the end of activeTiles.
        Tile built = ai.activeTiles[count];
        Assert.True(built.player == 1 && built.playerTerritory[1] && ai.networks.Any(n => n.activeTiles.Contains(built)));
        // Construction ends and the building counts
        Frames(1000);
        Assert.False(built.constructing);
        // The total building count is compared with the number of active tiles taken before the
        // 2000 frames.
        Assert.True(ai.buildingCount.Sum() > count);
    }

    [Fact]
    public void TurretFiresProjectilesThatDestroyAnEnemyBuildingLeavingDebris()
    {
        Game game = Level();
        Tile terminal = game.tiles[9, 5];
        Tile laser = game.tiles[6, 5];
        // A shock on empty ground leaves nothing behind: a building put there later is built
        Tile ground = game.player.networks[0].emptyTiles.First(t => t.tileData.isLand && !t.hasMetal && !t.hasSteam);
        ground.DamageShock(3);
        ground.AddBuilding(0, 10);
        Frames(1);
        // After one frame the remaining time has dropped below the full construction time, so the
        // shock left nothing that blocks building.
        Assert.True(ground.constructionTimeRemaining < game.buildingData[10].constructionTime);
        Assert.Equal(1, terminal.player);
        // Player 1 builds nothing that could stand in the line of fire
        game.players[1].rebuildOnly = true;
        laser.AddBuilding(0, 4, true);
        // Lowest health first, no type preference
        laser.modePriority = 2;
        laser.modeTarget = 3;
        // Health 20 marks the Terminal as damaged, which is what makes its health bar appear on
        // the next frame.
        terminal.health = 20;
        Frames(1);
        // A damaged building shows its health bar, sized for the zoom
        Assert.True(terminal.healthBar.gameObject.activeSelf && !laser.healthBar.gameObject.activeSelf);
        Assert.Equal(game.healthBarScale, terminal.healthBar.transform.localScale);
        int frames = 0;
        // At most 500 frames (10 s) are waited for, and the assertion after the loop reports a
        // Terminal that was never destroyed.
        while (terminal.buildingID == 0 && frames++ < 500)
        {
            Frames(1);
            // Any projectile that belongs to the laser must be aimed at the Terminal, since player
            // 1 has nothing else in range.
            if (game.folderProjectiles.GetComponentInChildren<Projectile>() is Projectile p && p.tile == laser)
                Assert.Same(terminal, p.tileTarget);
        }
        Assert.Equal(-1, terminal.buildingID);
        Assert.True(terminal.hasDebris && game.activeDebrisTiles.Contains(terminal));
        Assert.NotNull(game.folderProjectiles.GetComponentInChildren<ShrinkOverTime>());
        // Player 1's only Terminal is gone, and with it its territory and network
        Assert.Empty(game.players[1].networks);
        Assert.DoesNotContain(game.tiles.Cast<Tile>(), t => t.playerTerritory[1]);
        Assert.False(game.gameEnded);
        // The debris sinks and goes after 15 s
        Frames(760);
        Assert.False(terminal.hasDebris || game.activeDebrisTiles.Contains(terminal));
        // A cannon on land at the map's edge sees along it, past the tiles the map lacks
        Tile edge = game.tiles[4, 0];
        edge.SetY(2, 1);
        game.tiles[5, 0].SetY(1, 1);
        game.tiles[6, 0].SetY(1, 1);
        edge.AddBuilding(0, 3, true);
        Assert.Contains(game.tiles[6, 0], edge.los);
    }

    [Fact]
    public void NetworksProduceAndStoreMetalAndEnergy()
    {
        Game game = Level();
        Network n = game.player.networks[0];
        foreach (Tile t in n.activeTiles)
            t.metal = t.energy = 0;
        Frames(100);
        n = game.player.networks[0];
        // Two seconds of production, into the stores
        Assert.InRange(n.metal, n.metalProduction * 1.9f, n.metalProduction * 2.1f);
        Assert.True(n.metalProduction > 0 && n.energy > 0 && n.metalStorage >= 500);
        Assert.Equal(((int)n.metal).ToString(), n.uiNetwork.metal.text);
    }

    [Fact]
    public void ProcessingCoreEarnsTechnologyThatBuysAnUpgrade()
    {
        Game game = Level(2);
        Player p = game.player;
        Assert.Equal(2, p.technology);
        // A second core beside the Terminal at (3, 5)
        Tile core = game.tiles[3, 4];
        core.AddBuilding(0, 13, true);
        Frames(1);
        // The upgrade label reads technology minus technologySpent: 4 - 0 here, and after buying
        // upgrade I, 6 - 1 = 5.
        Assert.Equal(4, p.technology);
        game.ui.ToggleUpgrades();
        Frames(1);
        Assert.Equal("4 Tech Available", game.ui.upgradeAvailableText.text);
        // Upgrade II needs upgrade I first
        game.ui.buildingUpgrades[13].Click(1);
        Assert.Equal(0, p.technologySpent);
        game.ui.buildingUpgrades[13].Click(0);
        Frames(1);
        Assert.Equal(1, p.technologySpent);
        Assert.Equal(3, p.buildingData[13].technology);
        Assert.Equal(6, p.technology);
        Assert.Equal("5 Tech Available", game.ui.upgradeAvailableText.text);
    }

    [Fact]
    public void LosingEveryBuildingFailsTheMissionAndRestartPlaysAgain()
    {
        Game game = Level();
        // The loop walks a copy, so Destroy can change activeTiles without breaking the
        // enumeration.
        foreach (Tile t in game.player.activeTiles.ToArray())
            t.Destroy();
        Frames(1);
        Assert.True(game.gameEnded && game.ui.gameEndDefeat.activeSelf);
        Assert.Equal("Mission failed!", game.ui.confirmationText.text);
        // Single fails unless exactly one source holds sound effect 31, and its volume is
        // effectsVolume scaled from 0–100 down to 0–1.
        AudioSource sound = Object.FindObjectsOfType<AudioSource>().Single(a => a.clip == game.soundEffects[31]);
        Assert.True(sound.isPlaying && sound.volume == game.settings.effectsVolume / 100f);
        game.ui.ConfirmationAction(1);
        Frames(1);
        Assert.False(game.gameEnded || game.ui.gameEndDefeat.activeSelf);
        Assert.NotEmpty(game.player.activeTiles);
        Frames(10);
        Assert.False(game.gameEnded);
    }

    [Fact]
    public void DestroyingEveryEnemyCompletesTheMissionAndContinueExits()
    {
        Game game = Level();
        Frames(10);
        foreach (Tile t in game.players[1].activeTiles.ToArray())
            t.Destroy();
        // Destroy alone does not end the game; the end is detected during the next frame.
        Assert.False(game.gameEnded);
        Frames(1);
        Assert.True(game.gameEnded && game.ui.gameEndVictory.activeSelf);
        Assert.Equal("Mission complete!", game.ui.confirmationText.text);
        game.ui.ConfirmationAction(1);
        Frames(1);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TimerSetByAnEventCountsDownAndFiresItsTrigger()
    {
        Game game = Level();
        Event set = AddEvent(game, (33, new[] { "4", "1" }));
        // The menu event needs timer 4 through element 34, then shows a dialogue whose menu option
        // "Go" is tied to the value 5.
        Event menu = AddEvent(game, (34, new[] { "4", "0" }), (17, new[] { "3", "N" }), (4, new[] { "Go", "5" }), (3, new string[0]));
        Event go = AddEvent(game, (2, new[] { "Off we go" }));
        // Inactive, so its message appears only once the menu option starts it.
        go.active = false;
        Frames(1);
        Assert.Equal(1, game.timer[4]);
        // Timer 4 was set to 1 s: after 45 more frames (0.92 s in all) it has not fired, and 6
        // frames later (1.04 s) it has.
        Frames(45);
        Assert.True(menu.active && !game.ui.dialogueShowing);
        Frames(6);
        Assert.False(menu.active);
        Assert.Equal(0, game.timer[4]);
        Assert.True(game.ui.dialogueShowing && game.ui.dialogueDisplayMenuButton[0].gameObject.activeSelf);
        Assert.Equal("Go", game.ui.dialogueDisplayMenuButton[0].GetComponentInChildren<UnityEngine.UI.Text>().text);
        // The menu option starts its event
        game.ui.ClickDialogueMenuButton(0);
        Frames(1);
        Assert.Equal("Off we go", game.ui.dialogueDisplayMessagesText.text);
        game.ui.ShowNextDialogue();
        Assert.False(game.ui.dialogueShowing);
    }

    [Fact]
    public void PauseStopsGameTimeAndSpeedStepsWithinLimits()
    {
        Game game = Level();
        Frames(10);
        float elapsed = game.elapsedTime;
        game.ui.TogglePause();
        Frames(20);
        Assert.Equal(elapsed, game.elapsedTime);
        Assert.Equal("Resume", game.ui.topmenuPauseText.text);
        game.ui.ChangeGameSpeed(true);
        // A speed step taken while paused keeps timeScale at 0, but it is kept and applied on
        // resume: 1 + 0.25 = 1.25.
        Assert.Equal(0, Time.timeScale);
        game.ui.TogglePause();
        Assert.Equal(1.25f, Time.timeScale);
        for (int i = 0; i < 5; i++)
            game.ui.ChangeGameSpeed(true);
        // Steps of 0.25 stop at 2: 1.5, 1.75 and 2, and the last two steps change nothing.
        Assert.Equal(2, Time.timeScale);
        Assert.Equal("2x", game.ui.topmenuGameSpeed.text);
        Frames(10);
        Assert.Equal(elapsed + 0.4f, game.elapsedTime, 3);
        for (int i = 0; i < 8; i++)
            game.ui.ChangeGameSpeed(false);
        // Eight steps down from 2 reach 0.25 after seven, and the eighth is held at that floor.
        Assert.Equal(0.25f, Time.timeScale);
    }

    [Fact]
    public void EventRules()
    {
        Game game = Level();
        // "=>" is the greater-or-equal the event editor accepts; the configured count comes first
        Assert.Equal("=>", EventElement.ValidateVariable(game, "Comparison", "=>"));
        Event e = AddEvent(game, (21, new[] { "0", "=>", "999" }), (2, new[] { "Built" }));
        Frames(1);
        // The event fired on the first frame and is inactive afterwards, so it runs once.
        Assert.False(e.active);
        Assert.Equal("Built", game.ui.dialogueDisplayMessagesText.text);
        // A technology dialogue shows the upgrade that its title names
        AddEvent(game, (35, new[] { "4", "1" }));
        Frames(1);
        game.ui.ShowNextDialogue();
        Assert.Equal("Laser I", game.ui.dialogueDisplayTechnologyTitle.text);
        Assert.Equal(game.upgrades.Single(u => u.buildingID == 4 && u.index == 0).GetDescription(), game.ui.dialogueDisplayTechnologyText.text);

        // "Zoom to player" moves the camera to player 0's network over 2 s
        Frames(100);
        // PtoC turns the camera pivot's position into tile coordinates, and the casts truncate
        // them to a tile index.
        Vector3 c = Game.PtoC(game.cameraPosition.transform.localPosition);
        Assert.True(game.tiles[(int)c.x, (int)c.z].playerTerritory[0]);
        Assert.False(game.cameraMoving);
        game.SetCameraMovement("Rotate", 1, 90, 60, true);
        game.SetCameraMovement("Zoom", 1, -20, 0, true);
        Frames(25);
        // Halfway through the 1 s zoom to -20, after 25 frames (0.5 s), the camera sits at -15.
        Assert.Equal(-15, game.mainCamera.transform.localPosition.z, 3);
        Frames(25);
        Assert.True(Vector3.Distance(new Vector3(60, 90, 0), game.cameraPosition.transform.localRotation.eulerAngles) < 0.01f);
        Assert.Equal(-20, game.mainCamera.transform.localPosition.z, 3);
    }
}
