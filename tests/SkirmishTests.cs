/*
 * Checks the Menu scene's skirmish preview: OpenSkirmish saves a 12x10, three-player map with seed
 * 5, loads Menu and returns its GamePreview. Tests drive the preview through its UI setters and
 * then look at the preview's tiles and buildings. Saved reads a value back from Settings.xml in
 * the test's own Documents folder, so the tests check what was saved and not only the fields in
 * memory. Terminals counts the preview's buildings that are terminals, one per player.
 */
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The Skirmish tab of the Menu scene: the map preview, its settings panel and Play.
/// </summary>
public class SkirmishTests : Play
{
    // Saves small skirmish settings and opens the Menu on the Skirmish tab, as the Level hands it back;
    // the first frame zooms in and shows the preview
    static GamePreview OpenSkirmish()
    {
        Settings s = new GameObject("Settings").AddComponent<Settings>();
        s.LoadData();
        s.mapX = 12;
        s.mapZ = 10;
        s.mapGenerationSeed = 5;
        s.playerCount = 3;
        s.SetMission("Menu-Skirmish");
        Load("Menu");
        return Find<GamePreview>();
    }

    /// <summary>
    /// Reads the text of one element under /Data/Settings; SelectSingleNode returns null for a
    /// missing element, and InnerText then throws.
    /// </summary>
    static string Saved(string element)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(Documents("Settings.xml"));
        return doc.SelectSingleNode("/Data/Settings/" + element).InnerText;
    }

    static int Terminals(GamePreview preview)
    {
        return preview.folderBuildings.GetComponentsInChildren<Building>().Count(b => b.isTerminal);
    }

    [Fact]
    public void PreviewShowsTheSavedMapWithATerminalPerPlayerCentredOnThePivot()
    {
        GamePreview preview = OpenSkirmish();
        Assert.True(preview.gameObject.activeSelf && preview.editor.activeSelf);
        // The preview grid is two tiles larger than the map in each direction: 12x10 gives 14x12.
        Assert.Equal(new[] { 14, 12 }, new[] { preview.tiles.GetLength(0), preview.tiles.GetLength(1) });
        Assert.Equal("12", preview.editorMapXInput.text);
        Assert.Equal(3, Terminals(preview));
        Assert.Equal(new[] { 0, 1, 2 }, preview.tiles.Cast<TilePreview>().Where(t => t.buildingID == 0).Select(t => t.player).OrderBy(p => p));
        Assert.All(preview.tiles.Cast<TilePreview>().Where(t => t.buildingID == 0), t => Assert.Equal(Game.playerColors[t.player], t.building.color));
        Assert.NotEmpty(preview.folderMap.GetComponentInChildren<MeshFilter>().mesh.triangles);
        // The centre is the mean position of every preview tile, border included, and only its x
        // and z are compared with the camera pivot.
        Vector3 centre = preview.tiles.Cast<TilePreview>().Aggregate(Vector3.zero, (a, t) => a + t.p) / preview.tiles.Length;
        Vector3 pivot = Find<Menu>().cameraPosition.transform.position;
        Assert.True(Mathf.Abs(centre.x - pivot.x) < 0.01f && Mathf.Abs(centre.z - pivot.z) < 0.01f);
        // Later calls while the zoom runs keep the preview
        TilePreview[,] tiles = preview.tiles;
        Frames(3);
        Assert.Same(tiles, preview.tiles);
    }

    [Fact]
    public void ChangesRegenerateThePreviewAndAreSavedWithinTheirRanges()
    {
        GamePreview preview = OpenSkirmish();
        preview.editorMapXInput.text = "5";
        preview.SetMapXUI("UI");
        // Entering 5 is raised to a width of 10, so the grid is 12 wide (10 + 2) and "10" is
        // saved.
        Assert.Equal(12, preview.tiles.GetLength(0));
        Assert.Equal("10", Saved("mapX"));
        // On hexagon maps a step is doubled
        preview.SetMapXUI("1");
        // A step of 1 from 10 becomes 2, giving 12.
        Assert.Equal("12", Saved("mapX"));

        string heights = string.Join(",", preview.tiles.Cast<TilePreview>().Select(t => t.y));
        preview.SetSeed("9");
        Assert.Equal("9", Saved("mapGenerationSeed"));
        Assert.NotEqual(heights, string.Join(",", preview.tiles.Cast<TilePreview>().Select(t => t.y)));

        preview.SetMaxPlayersUI("9");
        // A request for 9 players is lowered to 8, and one frame passes before the terminals are
        // counted.
        Frames(1);
        Assert.Equal("8", Saved("playerCount"));
        Assert.Equal(8, Terminals(preview));
        // A field that is no whole number is put back
        preview.editorMetalInput.text = "2.5";
        preview.SetMetalUI("UI");
        Assert.Equal("10", preview.editorMetalInput.text);
        // A frequency with a fraction in the settings file is read back
        Settings settings = Find<Settings>();
        settings.mapGenerationRockFrequency = 2.5f;
        // SaveData followed by LoadData round-trips the value through Settings.xml.
        settings.SaveData();
        settings.LoadData();
        Assert.Equal(2.5f, settings.mapGenerationRockFrequency);
    }

    [Fact]
    public void PlayGeneratesTheSameLandAndTerminalsInTheLevel()
    {
        GamePreview preview = OpenSkirmish();
        preview.SetMountainsUI("2");
        // Records each land tile's x, z, type and height, and each terminal's position and owner,
        // before Play leaves the Menu.
        string land = string.Join(",", preview.tiles.Cast<TilePreview>().Where(t => t.tileData.isLand).Select(t => t.x + "/" + t.z + "/" + t.t + "/" + t.y));
        var terminals = preview.tiles.Cast<TilePreview>().Where(t => t.buildingID == 0).Select(t => (t.x, t.z, t.player)).ToList();
        preview.Play();
        Frames(1);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        // The scene has switched after one frame, and two more frames pass before the Level's Game
        // and tiles are read.
        Frames(2);
        Game game = Find<Game>();
        Assert.Equal(land, string.Join(",", game.tiles.Cast<Tile>().Where(t => t.tileData.isLand).Select(t => t.x + "/" + t.z + "/" + t.t + "/" + t.y)));
        Assert.All(terminals, b => Assert.True(game.tiles[b.x, b.z].buildingID == 0 && game.tiles[b.x, b.z].player == b.player));
    }
}
