using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The campaign: a mission picked on the menu's globe is played from its map in Resources/Campaign, and
/// winning it records the progress that the globe shows.
/// </summary>
public class CampaignTests : Play
{
    // The Menu scene on the Campaign tab at a campaign difficulty, zoomed in until the planet shows
    static Menu OpenMenu(int difficulty)
    {
        Load("Menu");
        Menu menu = Find<Menu>();
        menu.campaignDifficultyDropdown.value = difficulty;
        menu.SetCampaignDifficulty();
        Frames(100);
        return menu;
    }

    // Clicks a mission's tile, then Play; the Level starts from the mission's map
    static Game PlayMission(Menu menu, int tile)
    {
        MenuTests.Click(menu, tile);
        Assert.True(menu.campaignPanel.activeSelf);
        menu.PlayCampaignMap();
        Frames(2);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        return Find<Game>();
    }

    [Fact]
    public void PlayingAMissionLoadsItsMapWithTheTechSoFarAndTheAIBase()
    {
        File.WriteAllText(Documents("Campaign.xml"), "<Data><Missions><Mission i=\"0\" d=\"3\" t=\"0\"/></Missions></Data>");
        Game game = PlayMission(OpenMenu(3), 80);
        Assert.Equal(("Campaign", 1, "1"), (game.gameMode, game.missionID, game.fileName));
        Assert.True(game.mapGenerationComplete);

        // Missions 0 and 1 give buildings 0-3 and 13, and the first upgrade of buildings 0-2
        Player human = game.players[0];
        Assert.Equal(new[] { 0, 1, 2, 3, 13 }, Enumerable.Range(0, 17).Where(b => human.buildingAvailable[b]));
        Assert.Equal(new[] { (0, 0), (1, 0), (2, 0) }, human.upgrades.Where(u => u.available).Select(u => (u.buildingID, u.index)));
        Assert.Equal(new[] { 0 }, human.activeTiles.Select(t => t.buildingID));

        // The AI's base: a Terminal and more, from the same buildings; the AI plays at the campaign difficulty
        Player ai = game.players[1];
        Assert.Contains(ai.activeTiles, t => t.buildingID == 0);
        Assert.True(ai.activeTiles.Count >= 3 && ai.activeTiles.All(t => ai.buildingAvailable[t.buildingID]));
        Frames(1);
        Assert.Equal(3, ai.difficulty);
        Assert.False(game.gameEnded);
    }

    [Fact]
    public void ASubMissionsEnemyHoldsTheTechItGives()
    {
        // Mission 9.1, won before at Hard: its enemy has the lasers' fourth upgrade, twice their range
        File.WriteAllText(Documents("Campaign.xml"), "<Data><Missions><Mission i=\"15\" d=\"3\" t=\"0\"/></Missions></Data>");
        Game game = PlayMission(OpenMenu(3), 31);
        Player ai = game.players[1];
        Assert.Equal((15, true, true, true), (game.missionID, ai.buildingAvailable[4], ai.upgrades[19].available, ai.upgrades[19].unlocked));
        Assert.Equal(2 * game.buildingData[4].range, ai.buildingData[4].range);
    }

    [Fact]
    public void WinningRecordsTheMissionAtTheDifficultyAndTheGlobeOpensItsNeighbours()
    {
        // A later mission won at Hard leaves the missions before it not won at Easy
        File.WriteAllText(Documents("Campaign.xml"), "<Data><Missions><Mission i=\"15\" d=\"3\" t=\"0\"/></Missions></Data>");
        Menu menu = OpenMenu(0);
        Game game = PlayMission(menu, 12);
        Assert.Equal(0, game.campaignDifficulty);
        for (int p = 1; p < game.playerCount; p++)
            foreach (Tile t in game.players[p].activeTiles.ToArray())
                t.Destroy(true);
        Frames(1);
        Assert.True(game.gameEnded && game.ui.gameEndVictory.activeSelf);
        XmlDocument doc = new XmlDocument();
        doc.Load(Documents("Campaign.xml"));
        Assert.Equal("0", doc.SelectSingleNode("/Data/Missions/Mission[@i='0']/@d").Value);

        // Continue goes back to the Campaign tab: mission 0 is completed, the missions next to it are
        // available, one with no completed neighbour is not and its panel stays closed
        game.ui.ConfirmationAction(1);
        Frames(7);
        menu = Find<Menu>();
        Assert.Equal("Campaign", menu.planet.missionType);
        Assert.Equal(4, menu.planet.planetTiles[12].color);
        Mission[] next = menu.planet.missions.Where(m => menu.planet.planetTiles[12].adjacentTiles.Contains(m.tileID)).ToArray();
        Assert.Contains(next, m => m.missionID == 1);
        Assert.All(next, m => Assert.True(m.available && menu.planet.planetTiles[m.tileID].color == 7));
        Assert.False(menu.planet.missions[2].available);
        MenuTests.Click(menu, menu.planet.missions[2].tileID);
        Assert.False(menu.campaignPanel.activeSelf);
        MenuTests.Click(menu, 80);
        Assert.True(menu.campaignPanel.activeSelf);
    }
}
