using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the start program joins it, behind the Steam check: each test gets its own
/// MyDocuments (HOME) and loads a scene directly.
/// </summary>
public abstract class Play : IDisposable
{
    protected readonly string home;

    protected Play()
    {
        home = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);
        Engine.Reset();
        Scenes.Register();
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(home, true);
    }

    protected static string Documents(string file = "")
    {
        return Path.Combine(FileManager.GetFolderRoot(), file);
    }

    protected static void Load(string scene, int frames = 1)
    {
        SceneManager.LoadScene(scene);
        Engine.RunFrame();
        Frames(frames);
    }

    protected static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.RunFrame();
        Assert.Empty(Engine.exceptions);
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    // Mouse button 0 goes down for one frame over the screen point, with the keys held
    protected static void Click(Vector3 screen, params KeyCode[] held)
    {
        Input.mousePosition = screen;
        foreach (KeyCode k in held) Input.SetKey(k, true);
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.SetMouseButton(0, false);
        foreach (KeyCode k in held) Input.SetKey(k, false);
        Frames(1);
    }

    protected static void Press(KeyCode key, params KeyCode[] held)
    {
        foreach (KeyCode k in held) Input.SetKey(k, true);
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        foreach (KeyCode k in held) Input.SetKey(k, false);
        Frames(1);
    }
}
