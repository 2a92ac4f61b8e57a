// Stand-in for Steamworks.NET and its SteamManager (not Valve's code). It answers as Steam does when the
// client is not running: the launch check asks for a restart under Steam, the API is not initialized and
// the persona name is empty. Nothing makes it answer otherwise.
namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public static class SteamAPI
    {
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) { return true; }
        public static void RunCallbacks() { }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return ""; }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return new CSteamID(); }
    }

    public static class SteamUserStats
    {
        public static bool StoreStats() { return false; }
    }
}

public class SteamManager : UnityEngine.MonoBehaviour
{
    public static bool Initialized { get { return false; } }
}
