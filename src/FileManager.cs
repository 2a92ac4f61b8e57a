/*
 * Builds the paths of the game's folders and files under a root folder inside the user's Documents
 * directory. Each folder getter goes through GetFolderRoot and CreateDirectoryIfMissing, so asking
 * for a folder also creates the root and that folder if absent. File getters only join the root
 * with a fixed name and create nothing. CheckFiles asks for the saves and editor folders so both
 * exist.
 */
using System;
using System.ComponentModel;
using System.IO;
using UnityEngine;

public class FileManager {
    public static string folderRoot = "Hexogin";
    public static string folderSaves = "Saves";
    public static string folderEditor = "Editor";

    public static string folderSavesSkirmish = "Skirmish";

    public static string fileExtension = "xml";

    public static string fileCampaign = "Campaign.xml";
    public static string fileEditor = "Editor.xml";
    public static string fileSettings = "Settings.xml";
    public FileManager() {
    }

    //folder path
    public static string GetFolderRoot() {
        // A slash is appended to the Documents path before Path.Combine adds the root name, and
        // the folder is checked on every call.
        string folderPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/",folderRoot);
        CreateDirectoryIfMissing(folderPath);
        return folderPath;
    }
    public static string GetFolderSaves() {
        string folderPath = Path.Combine(GetFolderRoot(),folderSaves);
        CreateDirectoryIfMissing(folderPath);
        return folderPath;
    }
    public static string GetFolderEditor() {
        string folderPath = Path.Combine(GetFolderRoot(),folderEditor);
        CreateDirectoryIfMissing(folderPath);
        return folderPath;
    }

    //file path
    public static string GetFileCampaign() {
        return Path.Combine (GetFolderRoot(), fileCampaign);
    }
    public static string GetFileEditor() {
        return Path.Combine (GetFolderRoot(), fileEditor);
    }
    public static string GetFileSettings () {
        return Path.Combine (GetFolderRoot(), fileSettings);
    }
    public static string BuildLevelFilePath(string Folder, string file) {
        // Adds the extension; folder Saves and file map1 give Saves/map1.xml, and a name already
        // ending in .xml gets a second one.
        return Path.Combine(Folder, file + "." + fileExtension);
    }

    //misc
    public static void CreateDirectoryIfMissing (string path) {
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
    }
    public static void CheckFiles () {
        GetFolderSaves();
        GetFolderEditor();
    }
}
