using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game as the host would: the Steam check object first, then the "Menu" scene, then frames
/// until the game quits.
/// </summary>
public static class Program
{
    public static int Main()
    {
        Scenes.Register();
        new GameObject("Steam").AddComponent<SteamScript>();
        SceneManager.LoadScene("Menu");
        while (!Application.quitting)
        {
            Engine.RunFrame();
        }
        return 0;
    }
}
