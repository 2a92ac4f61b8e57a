#define STEAM_ON

using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Checks at startup that the game runs under the Steam client and logs the signed-in user.
/// </summary>
public class SteamScript : MonoBehaviour
{
    private const uint steamAppIDPlaceholder = 0u;

    void Awake()
    {
        
        // Runs in Awake so the game can quit before any Start method runs.
        CheckSteam();
    }

    void Start()
    {
        InitSteam();
    }

    private void CheckSteam()
    {
        Debug.Log("Checking Steam...");
        try
        {
            // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the 
            // Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.
            if (Steamworks.SteamAPI.RestartAppIfNecessary(new Steamworks.AppId_t(steamAppIDPlaceholder)))
            {
                Debug.Log("Steam not running. Restarting under Steam.");
                // Quitting here leaves the relaunched copy under Steam as the only running
                // instance.
                Application.Quit();
                return;
            }
        }
        catch (System.DllNotFoundException e)
        { // We catch this exception here, as it will be the first occurrence of it.
            Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib.\n" + e, this);

            Application.Quit();
            return;
        }
        Debug.Log("Steam is running.");
    }

    /// <summary>
    /// Calls to this method are removed at compile time unless STEAM_ON is defined, as it is at the
    /// top of this file.
    /// </summary>
    [Conditional("STEAM_ON")]
    private void InitSteam()
    {
        // User queries are only made once the Steam API reports it initialized.
        if (SteamManager.Initialized)
        {
            string name = Steamworks.SteamFriends.GetPersonaName();
            Steamworks.CSteamID steamID = Steamworks.SteamUser.GetSteamID();

            Debug.Log("Steam User: " + name + " Steam UserID: " + steamID);
        }
    }
}
