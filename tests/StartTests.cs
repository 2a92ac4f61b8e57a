/*
 * Runs two xUnit tests: one launches the start project as a separate dotnet process and checks its
 * exit code and exact console output, the other loads the Menu scene through Play helpers and
 * checks its stored settings, tab, planet and first mission.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : Play
{
    [Fact]
    public void StartEndsAtTheSteamCheckBeforeAnyStart()
    {
        // Goes four directories up from the test output directory to reach the start project
        // folder.
        string project = Path.GetFullPath(Path.Combine(System.AppContext.BaseDirectory, "../../../../start"));
        // The start project must already be built, because of --no-build.
        var run = Process.Start(new ProcessStartInfo("dotnet", "run --no-build --project \"" + project + "\"") { RedirectStandardOutput = true });
        string output = run.StandardOutput.ReadToEnd();
        run.WaitForExit();
        Assert.Equal(0, run.ExitCode);
        // Carriage returns are stripped so Windows line endings still match.
        Assert.Equal("Checking Steam...\nSteam not running. Restarting under Steam.\n", output.Replace("\r", ""));
    }

    [Fact]
    public void MenuStartsWithTheStoredTabAndThePlanet()
    {
        Load("Menu");
        Menu menu = Find<Menu>();
        Assert.True(File.Exists(Documents("Settings.xml")));
        Assert.Equal("Campaign", menu.missionType);
        Assert.Equal(132, menu.planetObject.transform.childCount);
        Assert.True(menu.planet.missions.Find(m => m.missionID == 0).available);
        Assert.Equal(12, menu.planet.missions.Find(m => m.missionID == 0).tileID);
        // The scroll lock must be released within 200 frames.
        Frames(200);
        Assert.False(menu.scrollLocked);
    }
}
