/*
 * Links the shared Game object to the screen. It writes game state into labels, panels and
 * buttons, and turns button, toggle and input callbacks back into changes on Game. Most editor and
 * settings setters come in pairs. A "...UI" method takes either the sentinel "UI", meaning read
 * the matching input box, or a step to add to the current value. It parses the result and passes
 * it to a clamping setter, which ends with UpdateEditor or UpdateSettings to rewrite every field.
 * Destructive actions ask through ShowConfirmation first. Its stored action key later brings
 * ConfirmationAction back into the same method with confirmed set to true.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

/// <summary>
/// A MonoBehaviour whose references are wired in the Unity inspector. No method here checks game
/// for null, so game must be assigned before any callback fires.
/// </summary>
public class UI : MonoBehaviour
{

    public Game game;

    /// <summary>
    /// UpdateUIScale sets each object's RectTransform localScale to the UI scale. Every entry must
    /// therefore carry a RectTransform.
    /// </summary>
    public List<GameObject> scaledObjects;
    /// <summary>
    /// UpdateDisplay turns these objects off while the hide-display setting is on, and back on when
    /// it is off.
    /// </summary>
    public List<GameObject> hiddenObjects;
    /// <summary>
    /// UpdateUIScroll sets the scroll sensitivity of each entry from the zoom speed setting.
    /// </summary>
    public List<ScrollRect> scrollingObjects;

    public GameObject folderUINetworks;
    public RectTransform folderUINetworksRectTransform;
    public GameObject prefabUINetwork;

    public GameObject buildings;
    /// <summary>
    /// Holds the three build-tab containers, indexed by building type 0, 1 and 2. UpdateUIBuildings
    /// indexes the array directly with 0..2, so it needs at least three entries.
    /// </summary>
    public RectTransform[] folderUIBuildings;
    public RectTransform buildingsLeft;
    public RectTransform buildingsMiddle;
    public RectTransform buildingsRight;
    public Image buildingsHover1A;
    public Image buildingsHover1B;
    public Image buildingsHover2;
    public Image buildingsHover3A;
    public Image buildingsHover3B;
    public GameObject prefabUIBuilding;

    public RectTransform popup;
    public Text popupName;
    public Text popupTextLeft;
    public Text popupTextRight;
    public Text popupDescription;
    /// <summary>
    /// Holds the index into the player's buildingData of the building whose popup is showing.
    /// SetBuildingHover compares against it so that leaving one button cannot hide a popup opened
    /// by another.
    /// </summary>
    public int popupBuildingID;

    public RectTransform selection;
    public Toggle[] selectionTarget;
    public Toggle[] selectionPriority;
    public RectTransform selectionBuildings;
    public GameObject prefabUIBuildingSelection;
    /// <summary>
    /// Indexed by building id and sized to game.buildingData. Entries for buildings of type -1 or
    /// lower stay null.
    /// </summary>
    public UIBuildingSelection[] selectionBuilding;

    public Image topmenuHover1A;
    public Image topmenuHover1B;
    public Image topmenuHover2A;
    public Image topmenuHover2B;
    public Text topmenuPauseText;
    public Text topmenuGameSpeed;

    /// <summary>
    /// Holds the index into menu of the open panel, or -1 when no menu is shown.
    /// </summary>
    public int menuShowing;
    public RectTransform[] menu;

    public Text menuTitle;
    public Button[] menuButton;

    public RectTransform saveloadContent;
    public InputField saveloadInput;
    public GameObject prefabUIFileName;

    public Console console;
    public RectTransform consoleOutputScrollView;
    public Text consoleOutput;
    public GameObject consoleDisplay;
    public InputField consoleInput;
    /// <summary>
    /// Mirrors whether the console panel is open; SetConsoleActive is the only method here that
    /// writes it.
    /// </summary>
    public bool consoleActive;

    public Text display;

    public RectTransform confirmationPanel;
    public Text confirmationText;
    public Text confirmationButton1;
    public Text confirmationButton2;
    public Button confirmationButton2Button;
    /// <summary>
    /// Holds the key set by ShowConfirmation and read by ConfirmationAction when a button is
    /// pressed. An empty or unknown key only closes the panel.
    /// </summary>
    public string confirmationAction;

    public GameObject screenCover;

    public RectTransform technologyObject;
    public Text technologyAvailable;
    public Text technologyUsed;

    /// <summary>
    /// Indexed by building id. SetupUpgrades fills only the ids of the player's buildings whose
    /// type is not -1, so other slots stay null.
    /// </summary>
    public UIBuildingUpgrade[] buildingUpgrades;
    public GameObject upgrade;
    public Text upgradeAvailableText;
    public Text upgradeUsedText;
    public RectTransform upgradeContent;
    public GameObject prefabUIBuildingUpgrade;
    public RectTransform upgradePopup;
    public Text upgradePopupName;
    public Text upgradePopupText;
    /// <summary>
    /// Holds the id of the upgrade whose popup is open. SetUpgradeHover uses it to decide whether a
    /// hover-off call may hide the popup.
    /// </summary>
    public int upgradePopupID;

    public GameObject editorMenu;
    public Text editorMenuPlayEditButton;

    /// <summary>
    /// Holds the index of the visible editor tab, used both for panel visibility and for the 0.25
    /// highlight in EditorTabHover.
    /// </summary>
    public int editorTabShown;
    /// <summary>
    /// When true, every setter that calls CheckEditorLock refuses the change and shows a notice
    /// instead. The foliage, metal, rock, steam, brush, tile and height setters do not consult it.
    /// </summary>
    public bool editorMapLocked;
    public Image[] editorTabHoverA;
    public Image[] editorTabHoverB;
    public GameObject[] editorTab;

    public GameObject editor;
    public Toggle editorToggle;
    public Text editorSeedText;
    public InputField editorSeedInput;
    public Text editorMapSizeText;
    public InputField editorMapXInput;
    public InputField editorMapZInput;
    public Text editorMapYText;
    public InputField editorMapYInput;
    public Text editorWaterLevelText;
    public InputField editorWaterLevelInput;
    public Text editorPerlinScaleText;
    public InputField editorPerlinScaleInput;
    public Text editorHexagonText;
    public Toggle editorHexagonToggle;
    public Text editorIslandText;
    public Toggle editorIslandToggle;
    public Text editorFoliageText;
    public InputField editorFoliageInput;
    public Text editorMetalText;
    public InputField editorMetalInput;
    public Text editorRockText;
    public InputField editorRockInput;
    public Text editorSteamText;
    public InputField editorSteamInput;
    public Text editorRiversText;
    public InputField editorRiversInput;
    public Text editorRiverSizeText;
    public InputField editorRiverSizeInput;
    public Text editorMountainsText;
    public InputField editorMountainsInput;
    public Text editorMaxPlayersText;
    public InputField editorMaxPlayersInput;
    public Text editorDifficultyText;
    public InputField editorDifficultyInput;
    public Text editorTerrainHeightText;
    public Text editorTerrainTileText;
    public Text editorTerrainMetalText;
    public Text editorTerrainRockText;
    public Text editorTerrainSteamText;
    public Text editorTerrainFoliageText;
    public Text editorBrushSizeText;
    public InputField editorBrushSizeInput;
    public Text editorTileTypeText;
    public InputField editorTileTypeInput;
    public Text editorHeightText;
    public InputField editorHeightInput;
    public Text settingsElapsedTime;
    public Text playersText;
    public InputField playersColorRInput;
    public InputField playersColorGInput;
    public InputField playersColorBInput;
    public Text playersDifficultyText;
    public InputField playersDifficultyInput;
    public GameObject playersAISettings;
    public InputField playersBuildDelayInput;
    public InputField playersBuildDensityInput;
    public Toggle playersRebuildOnlyToggle;
    public RectTransform playersBuildingScrollContent;
    public GameObject prefabBuildingEditor;
    /// <summary>
    /// Built once by UpdateEditor while the list is null or empty, then reused. Later calls only
    /// refresh the row values.
    /// </summary>
    public List<UIBuildingEditor> playersBuildingEditor;
    /// <summary>
    /// Starts true so the first UpdateEditor builds the bases list. SetMaxPlayers and SetDifficulty
    /// set it again because the player count or bases may change.
    /// </summary>
    public bool basesRegenerateList = true;
    public Toggle basesToggle;
    public InputField basesPlacementSeedInput;
    public Toggle basesRandomPlacementToggle;
    public RectTransform basesScrollContent;
    public GameObject prefabPlayerEditor;
    public GameObject prefabBaseEditor;
    public List<UIPlayerEditor> basesPlayers;
    public List<UIBaseEditor> basesBases;

    public GameObject events;
    public Dropdown eventsDropdown;
    public InputField eventName;
    public Toggle eventActiveToggle;
    public Toggle eventLogToggle;
    public RectTransform eventElementListContent;
    public RectTransform eventTriggerHeader;
    public RectTransform eventTriggers;
    public RectTransform eventActionHeader;
    public RectTransform eventActions;
    public Button eventUseCameraValues;
    public Text eventElementTypeText;
    public Dropdown eventElementDropdown;
    public RectTransform eventElementVariablesArea;
    public Text eventElementHelpText;
    public Event currentEvent;
    public Element currentElement;
    /// <summary>
    /// Holds the index of the selected trigger or action within its list, or -1 when ShowElement is
    /// called with an empty type.
    /// </summary>
    public int currentElementID;
    /// <summary>
    /// Holds "Trigger" for triggers. Any other value is treated as an action by ShowElement,
    /// CopyElement, MoveElement and DeleteElement.
    /// </summary>
    public string currentElementType;
    public ElementButton currentElementButton;
    public List<ElementButton> currentEventTriggers;
    public List<ElementButton> currentEventActions;
    public GameObject prefabUIElementButton;
    public GameObject prefabUIElementVariableInput;
    /// <summary>
    /// Holds one input row per variable of the current element, in the same order as its varType.
    /// EventUserCameraValues writes into it by that shared index.
    /// </summary>
    public List<UIElementVariable> eventUIElementVariables;

    public InputField settingsMusicVolumeInput;
    public InputField settingsEffectsVolumeInput;
    public Dropdown settingsResolution;
    public Text settingsUIScaleText;
    public InputField settingsUIScaleInput;
    public Toggle settingsFullScreenToggle;
    public Toggle settingsShadowsToggle;
    public Toggle settingsAutopauseToggle;
    public Text settingsHideDisplayText;
    public Toggle settingsHideDisplayToggle;
    public Toggle settingsShowHealthbarsToggle;
    public Toggle settingsMoveMapToggle;
    public InputField settingsRotateSpeedInput;
    public InputField settingsZoomSpeedInput;
    public InputField settingsPanSpeedInput;

    public Text controlsText1;
    public Text controlsText2;

    public GameObject gameEndVictory;
    public GameObject gameEndDefeat;

    /// <summary>
    /// Holds true from the moment ShowNextDialogue displays an entry until ClearDialogue runs.
    /// AddDialogue only starts the queue when it is false.
    /// </summary>
    public bool dialogueShowing;
    public GameObject dialoguePanel;
    public GameObject dialogueDisplayMessages;
    public GameObject dialogueDisplayMenu;
    public GameObject dialogueDisplayTechnology;
    public Text dialogueDisplayMessagesText;
    public Button[] dialogueDisplayMenuButton;
    public Text dialogueDisplayTechnologyTitle;
    public Text dialogueDisplayTechnologyText;
    public Image dialogueDisplayTechnologyImage;
    /// <summary>
    /// These four lists are parallel queues; index 0 is the entry on screen or next to show. The
    /// two menu-item lists below are separate and are filled by "menu item" calls.
    /// </summary>
    public List<string> dialogueType;
    public List<string> dialogueMessage;
    public List<int> dialogueBuildingID;
    public List<int> dialogueUpgradeID;
    public List<string> dialogueMenuItemTitle;
    public List<int> dialogueMenuItemEventID;

    //Helper Functions
    public Rect RectTransformToScreenSpace(RectTransform transform)
    {
        // Returns the bottom-left corner and scaled size of the rect. The pivot fraction of the
        // scaled size is subtracted from the world position. For example, position (500, 300),
        // size 200x100, scale 1 and pivot (0.5, 0.5) give x = 400, y = 250, width 200 and height
        // 100.
        Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        float x = transform.position.x - (transform.pivot.x * size.x);
        float y = transform.position.y - (transform.pivot.y * size.y);
        return new Rect(x, y, size.x, size.y);
    }
    /// <summary>
    /// Opening or closing the console always empties the input box. When opening, the field is
    /// activated and selected so typing goes straight into it.
    /// </summary>
    public void SetConsoleActive(bool active)
    {
        consoleActive = active;
        consoleInput.text = string.Empty;
        consoleDisplay.SetActive(consoleActive);
        if (consoleActive)
        {
            consoleInput.ActivateInputField();
            consoleInput.Select();
        }
    }
    /// <summary>
    /// Shortens a value for the resource panels; the sign is removed first and added back as "-".
    /// Below 1000 the floored integer is shown, e.g. 999.7 gives "999". Larger values get a "k"
    /// suffix at falling precision. At a million or more the full floored integer is printed
    /// without a suffix, e.g. 2500000 gives "2500000".
    /// </summary>
    public string FormatNumber(float n)
    {
        bool negative = false;
        if (n < 0) { negative = true; n = -n; }

        string s = string.Empty;

        if (n < 1e3f)
        {
            return (negative ? "-" : "") + Mathf.FloorToInt(n).ToString();
        }
        else if (n < 9995)
        {
            // Rounds to two decimals of thousands and pads the digits, e.g. 1234 gives 1.23 and
            // "1.23k". 1000 gives "1", padded to "1.00k", and 1200 gives "1.2", padded to "1.20k".
            s = (Mathf.Round(n / 10) / 100).ToString();
            if (s.Length == 1) s += ".00";
            if (s.Length == 3) s += "0";
            return (negative ? "-" : "") + s + "k";
        }
        else if (n < 99950)
        {
            // Rounds to one decimal of thousands, e.g. 12345 gives 12.3 and "12.3k". 20000 gives
            // "20", padded to "20.0k".
            s = (Mathf.Round(n / 100) / 10).ToString();
            if (s.Length == 2) s += ".0";
            return (negative ? "-" : "") + s + "k";
        }
        else if (n < 1e6)
        {
            // Rounds to whole thousands, e.g. 123456 gives "123k" and 99950 gives "100k".
            return (negative ? "-" : "") + Mathf.Round(n / 1e3f).ToString() + "k";
        }
        else
        {
            return (negative ? "-" : "") + Mathf.FloorToInt(n).ToString();
        }
    }
    /// <summary>
    /// Splits seconds into hours and minutes, leaving seconds rounded to two decimals. For example,
    /// 3725.456 gives "1h 2m 5.46s" and 42 gives "42s". Hours and minutes appear only when nonzero
    /// at their step.
    /// </summary>
    public string FormatTime(float t)
    {
        string s = string.Empty;
        if (t >= 3600)
        {
            int hours = Mathf.FloorToInt(t / 60f / 60f);
            s += hours + "h ";
            t -= hours * 3600;
        }
        if (t >= 60)
        {
            int minutes = Mathf.FloorToInt(t / 60f);
            s += minutes + "m ";
            t -= minutes * 60;
        }
        s += (Mathf.Round(t * 100f) / 100f) + "s";
        return s;
    }

    /// <summary>
    /// Shows the build bar unless the display is hidden. With reset true it rebuilds the building
    /// buttons of all three tabs from the current player's available buildings. It then shows only
    /// the tab matching game.modeBuildType and sizes the middle frame to that tab.
    /// </summary>
    public void UpdateUIBuildings(bool reset = false)
    {
        buildings.SetActive(!game.settings.hideDisplay);

        float buildingBoxSize = 220;

        // TogglePlayerBuildingAvailable, SetAllBuildingsOnOff and ResetUpgrades pass true after
        // availability changes, so the buttons match the new list.
        if (reset)
        {
            foreach (RectTransform t in folderUIBuildings)
            {
                Game.DestroyAllChildren2(t.gameObject);
            }
            for (int i = 0; i < 3; i++)
            {
                folderUIBuildings[i].localPosition = new Vector3(0, 5, 0);
            }

            // Counts the buttons placed in each tab so far. That count is the next button's slot,
            // 220 units apart.
            int[] x = new int[3];

            // The loops order buttons by type and then by build key 1 to 9. Each tab therefore
            // lists its buildings in hotkey order, and a building with build key 0 or above 9 gets
            // no button.
            for (int j = 0; j <= 2; j++)
            {
                for (int k = 1; k < 10; k++)
                {
                    for (int l = 0; l < game.player.buildingData.Count; l++)
                    {
                        int m = game.player.buildingData[l].type;
                        if (game.player.buildingAvailable[l] && j == m && k == game.player.buildingData[l].buildKey)
                        {
                            GameObject a = Instantiate(prefabUIBuilding, folderUIBuildings[m]);
                            a.name = game.player.buildingData[l].name;
                            a.GetComponent<RectTransform>().localPosition = new Vector3(buildingBoxSize * x[m], 0, 0);
                            UIBuilding b = a.GetComponent<UIBuilding>();
                            b.Setup(game, l);
                            x[m]++;
                        }
                    }
                }
            }

            for (int n = 0; n < 3; n++)
            {
                // Centres each row on its folder. With three buttons at x 0, 220 and 440, the
                // folder moves to -110 * 2 = -220, so the buttons sit at -220, 0 and 220.
                folderUIBuildings[n].localPosition = new Vector3(-(buildingBoxSize / 2) * (x[n] - 1), 9, 0);
            }
        }

        for (int o = 0; o < 3; o++)
        {
            folderUIBuildings[o].gameObject.SetActive(game.modeBuildType == o);
            if (game.modeBuildType == o)
            {
                // The frame is one box per button but never narrower than three boxes. One button
                // gives 660 and five give 1100.
                float width = Mathf.Clamp(folderUIBuildings[o].childCount * buildingBoxSize, buildingBoxSize * 3, 999999);
                buildingsMiddle.sizeDelta = new Vector2(width, 232);
            }
        }

        BuildingTabHover(game.modeBuildType);
    }
    /// <summary>
    /// The open tab gets alpha 0.25, a tab under the cursor that is not open gets 0.1, and all
    /// others get 0. The argument t is the hovered tab, and a value outside 0..2 clears every hover
    /// tint.
    /// </summary>
    public void BuildingTabHover(int t)
    {
        if (t == 0 && game.modeBuildType != 0)
        {
            buildingsHover1A.color = new Color(0, 1, 1, 0.1f);
            buildingsHover1B.color = new Color(0, 1, 1, 0.1f);
        }
        else if (t != 0 && game.modeBuildType != 0)
        {
            buildingsHover1A.color = new Color(0, 1, 1, 0f);
            buildingsHover1B.color = new Color(0, 1, 1, 0f);
        }
        else if (game.modeBuildType == 0)
        {
            buildingsHover1A.color = new Color(0, 1, 1, 0.25f);
            buildingsHover1B.color = new Color(0, 1, 1, 0.25f);
        }

        if (t == 1 && game.modeBuildType != 1)
        {
            // Only this branch activates the middle tab's hover image. The others change its
            // colour but leave its active state as it was.
            buildingsHover2.gameObject.SetActive(true);
            buildingsHover2.color = new Color(0, 1, 1, 0.1f);
        }
        else if (t != 1 && game.modeBuildType != 1)
        {
            buildingsHover2.color = new Color(0, 1, 1, 0f);
        }
        else if (game.modeBuildType == 1)
        {
            buildingsHover2.color = new Color(0, 1, 1, 0.25f);
        }

        if (t == 2 && game.modeBuildType != 2)
        {
            buildingsHover3A.color = new Color(0, 1, 1, 0.1f);
            buildingsHover3B.color = new Color(0, 1, 1, 0.1f);
        }
        else if (t != 2 && game.modeBuildType != 2)
        {
            buildingsHover3A.color = new Color(0, 1, 1, 0f);
            buildingsHover3B.color = new Color(0, 1, 1, 0f);
        }
        else if (game.modeBuildType == 2)
        {
            buildingsHover3A.color = new Color(0, 1, 1, 0.25f);
            buildingsHover3B.color = new Color(0, 1, 1, 0.25f);
        }
    }

    /// <summary>
    /// Shows menu m and hides the rest, where -1 closes all menus and the dark screen cover. Any
    /// open confirmation is dismissed. Cases 0 to 3 fill their panel before the pause state is set.
    /// </summary>
    public void ShowMenu(int m)
    {
        menuShowing = m;
        for (int i = 0; i < menu.Length; i++)
        {
            menu[i].gameObject.SetActive(m == i);
        }

        screenCover.SetActive(m > -1);
        confirmationPanel.gameObject.SetActive(false);

        switch (m)
        {
            case 0:
                menuTitle.text = game.gameMode + " Mission:\n" + game.fileName;
                // The third button of the main menu is disabled in the "Editor" and "Editor-Final"
                // modes.
                menuButton[2].interactable = !(game.gameMode == "Editor" || game.gameMode == "Editor-Final");
                break;
            case 1:
                Game.DestroyAllChildren2(saveloadContent.gameObject);

                string saveloadFolder = FileManager.GetFolderSaves();

                int e = 0;
                // Lists only files whose extension equals FileManager.fileExtension, one 40-unit
                // row each. The content height is then set to count * 40 so the scroll view covers
                // them all.
                foreach (string saveFilePath in Directory.GetFiles(saveloadFolder))
                {
                    if (Path.GetExtension(saveFilePath) == "." + FileManager.fileExtension)
                    {
                        GameObject a = Instantiate(prefabUIFileName, saveloadContent);
                        a.GetComponent<RectTransform>().localPosition = new Vector3(0, e * -40, 0);
                        UIFileName b = a.GetComponent<UIFileName>();
                        b.Setup(game, saveFilePath);
                        e++;
                    }
                }

                saveloadContent.sizeDelta = new Vector2(saveloadContent.sizeDelta.x, e * 40);

                // Each character typed into the file name box goes through
                // ValidateFileNameCharacter, which drops anything other than letters, digits,
                // space, hyphen and underscore.
                saveloadInput.onValidateInput = delegate (string input, int charIndex, char addedChar)
                {
                    return ValidateFileNameCharacter(addedChar);
                };
                break;
            case 2:
                UpdateSettings();
                break;
            case 3:
                // The help text is rebuilt from the game's control key fields each time the menu
                // opens, so changed bindings show up. The fixed mouse and WASD lines are written
                // out literally.
                string s = "<color=cyan>Buildings</color>\n";
                s += "Economy Tab <color=white>[" + game.controlBuildTab1.ToString() + "]</color>\n";
                s += "Weapons Tab <color=white>[" + game.controlBuildTab2.ToString() + "]</color>\n";
                s += "Defense Tab <color=white>[" + game.controlBuildTab3.ToString() + "]</color>\n";
                s += "Building Hotkeys <color=white>[1-9]</color>\n";
                s += "\n";
                s += "<color=cyan>Other</color>\n";
                s += "Show Upgrades <color=white>[" + game.controlToggleUpgrades.ToString() + "]</color>\n";
                s += "Cancel Action <color=white>[" + game.controlCancel.ToString() + "]</color>\n";
                s += "Destroy Building <color=white>[Shift + " + game.controlDestroyBuilding.ToString() + "]</color>\n";
                s += "Pause <color=white>[" + game.controlPause.ToString() + "]</color>\n";
                s += "Adjust UI Scale <color=white>[" + game.controlUIScale.ToString() + " / Shift + " + game.controlUIScale.ToString() + "]</color>\n";
                s += "Hide Display <color=white>[Shift + " + game.controlHideDisplay.ToString() + "]</color>\n";
                s += "Show Menu <color=white>[" + game.controlMenu.ToString() + "]</color>\n";
                s += "Show Console <color=white>[" + game.controlToggleConsole.ToString() + "]</color>\n";
                s += "Speed Up/Down <color=white>[" + game.controlSpeedUp.ToString() + "/" + game.controlSpeedDown.ToString() + "]</color>\n";
                controlsText1.text = s;

                s = "<color=cyan>Map</color>\n";
                s += "Move Map <color=white>[WASD]</color> or touch screen edge\n";
                s += "Rotate/Tilt Map <color=white>[Right Click + Drag]</color>\n";
                s += "Zoom <color=white>[Scroll Up/Down]</color>\n";
                s += "\n";
                s += "<color=cyan>Selection</color>\n";
                s += "Select Object <color=white>Click</color>\n";
                s += "Add/Remove <color=white>Shift + Click</color>\n";
                s += "Select Same Within 3 Tiles <color=white>Double Click</color>\n";
                s += "Add Same Within 3 Tiles <color=white>Shift + Double Click</color>\n";
                s += "Select All Of Same Type <color=white>Ctrl + Click</color>\n";
                s += "Add All Of Same Type <color=white>Ctrl + Shift + Click</color>\n";
                s += "Select All Within 3 Tiles <color=white>Alt + Click</color>\n";
                s += "Add All Within 3 Tiles <color=white>Alt + Shift + Click</color>\n";
                s += "Select All <color=white>Ctril + Alt + Click</color>\n";
                s += "\n";
                s += "<color=cyan>Groups</color>\n";
                s += "Select Group <color=white>Ctrl+[0-9]</color>\n";
                s += "Add Group to Selection <color=white>Ctrl+Shift+[0-9]</color>\n";
                s += "Create Group <color=white>Alt+[0-9]</color>\n";
                s += "Add Selection to Group <color=white>Alt+Shift+[0-9]</color>\n";
                controlsText2.text = s;
                break;
        }

        // Any open menu pauses the game. Closing all menus with -1 resumes play unless autopause
        // is on.
        SetPause(m != -1 || game.settings.autopause);
    }
    /// <summary>
    /// Restart, Exit and the other confirmable actions share one pattern. The first call only asks,
    /// and ConfirmationAction calls again with true once the player accepts.
    /// </summary>
    public void Restart(bool confirmed = false)
    {
        if (!confirmed)
        {
            ShowConfirmation("Restart", "Are you sure you want to restart? Your progress will not be saved");
            return;
        }

        game.Start();
    }
    public void Exit(bool confirmed = false)
    {
        if (!confirmed)
        {
            ShowConfirmation("Exit", "Are you sure you want to exit? Your progress will not be saved");
            return;
        }

        // Picks the menu mission that matches the current mode before loading the menu scene. Both
        // editor modes lead to "Menu-Editor", and any mode not named here leads to
        // "Menu-Campaign".
        if (game.gameMode == "Skirmish")
            game.settings.SetMission("Menu-Skirmish");
        else if (game.gameMode == "Editor")
            game.settings.SetMission("Menu-Editor");
        else if (game.gameMode == "Editor-Final")
            game.settings.SetMission("Menu-Editor");
        else
            game.settings.SetMission("Menu-Campaign");

        SceneManager.LoadScene("Menu");
    }
    /// <summary>
    /// Refreshes the edit-mode location readout, the technology counter and the values of the
    /// existing network panels. It does not create or remove panels; UpdateNetworks does that.
    /// </summary>
    public void ManageDisplay()
    {
        if (game.modeEdit)
        {
            display.text = "Edit Mode" + "\n";
            display.text += "Location: " + game.currentX + "," + game.currentZ;
            if (game.currentTile != null)
            {
                display.text += " Height: " + game.currentTile.y;
            }
            display.text += "\n";
            // The camera pivot position is converted to tile coordinates with Game.PtoC. Zoom is
            // shown as the negated local z of the main camera.
            display.text += "Camera Location: " + (int)Game.PtoC(game.cameraPosition.transform.localPosition).x + "," + (int)Game.PtoC(game.cameraPosition.transform.localPosition).z + " Zoom: " + (int)(-game.mainCamera.transform.localPosition.z) + "\n";
            display.text += "Camera Tilt: " + Mathf.RoundToInt(game.cameraPosition.transform.localRotation.eulerAngles.x) + " Rotation: " + Mathf.RoundToInt(game.cameraPosition.transform.localRotation.eulerAngles.y);
        }
        else
        {
            display.text = string.Empty;
        }

        // The technology panel appears only when the player has earned or spent some technology
        // and the display is not hidden.
        technologyObject.gameObject.SetActive(!game.settings.hideDisplay && (game.player.technology != 0 || game.player.technologySpent != 0));
        technologyAvailable.text = (game.player.technology - game.player.technologySpent).ToString();
        technologyUsed.text = game.player.technologySpent.ToString();

        // The network panels start 5 units below the top of the screen. They move down a further
        // 160 * uiScale when the technology panel is showing.
        folderUINetworksRectTransform.position = new Vector3(0, Screen.height - 5 - (technologyObject.gameObject.activeSelf ? 160 * game.settings.uiScale : 0), 0);

        // A player without a networks list leaves the panels untouched.
        if (game.player.networks == null)
            return;

        foreach (Network n in game.player.networks)
        {
            n.uiNetwork.metal.text = FormatNumber(Mathf.Floor(n.metal));
            n.uiNetwork.metalMax.text = FormatNumber(Mathf.Floor(n.metalStorage));
            n.uiNetwork.metalProduction.text = "+" + FormatNumber(Mathf.Floor(n.metalProduction));
            n.uiNetwork.energy.text = FormatNumber(Mathf.Floor(n.energy));
            n.uiNetwork.energyMax.text = FormatNumber(Mathf.Floor(n.energyStorage));
            n.uiNetwork.energyProduction.text = "+" + FormatNumber(Mathf.Floor(n.energyProduction));
            n.uiNetwork.energyUsage.text = "-" + FormatNumber(Mathf.Floor(n.energyUsage));

            // Each bar is a mask widened in ten steps of 25 units above a 35-unit minimum. For
            // example, 430 metal of 1000 storage gives round(4.3) = 4 steps and width 135, while a
            // full store gives 285.
            n.uiNetwork.metalMask.sizeDelta = new Vector2(35 + (Mathf.Clamp(Mathf.RoundToInt((n.metal / n.metalStorage) * 10f), 0, 10) * 25), 35.51f);
            n.uiNetwork.energyMask.sizeDelta = new Vector2(35 + (Mathf.Clamp(Mathf.RoundToInt((n.energy / n.energyStorage) * 10f), 0, 10) * 25), 35.51f);
        }
    }

    /// <summary>
    /// With on true, shows the stats popup for building b at horizontal position center. With on
    /// false, hides it only if it still shows b, or if b is negative, which hides it in every case.
    /// </summary>
    public void SetBuildingHover(int b, bool on = false, float center = 0)
    {
        if (on)
        {
            popup.gameObject.SetActive(true);
            popup.position = new Vector3(center, popup.position.y, popup.position.z);

            popupBuildingID = b;
            string textLeft = string.Empty;
            string textRight = string.Empty;

            BuildingData d = game.player.buildingData[popupBuildingID];


            // Labels go to the left text and values to the right text, one line each. The two
            // columns stay aligned because every optional stat adds a line to both.
            textLeft += "Metal Cost\n";
            textRight += d.metalCost + "\n";

            textLeft += "Construction Time\n";
            textRight += d.constructionTime + "\n";

            textLeft += "Health\n";
            textRight += d.maxHealth + "\n";

            if (d.maxShield > 0)
            {
                textLeft += "Shield\n";
                textRight += d.maxShield + "\n";
            }

            if (d.energyCost > 0)
            {
                textLeft += "Energy Usage\n";
                textRight += d.energyCost + "\n";
            }

            if (d.metalProduction > 0)
            {
                textLeft += "Metal Production\n";
                textRight += d.metalProduction + "\n";
            }

            if (d.metalStorage > 0)
            {
                textLeft += "Metal Storage\n";
                textRight += d.metalStorage + "\n";
            }

            if (d.energyProduction > 0)
            {
                textLeft += "Energy Production\n";
                textRight += d.energyProduction + "\n";
            }

            if (d.energyStorage > 0)
            {
                textLeft += "Energy Storage\n";
                textRight += d.energyStorage + "\n";
            }

            if (d.technology > 0)
            {
                textLeft += "Technology\n";
                textRight += d.technology + "\n";
            }

            if (d.range > 0)
            {
                textLeft += "Range\n";
                // When a minimum range exists the value reads as "min - max", e.g. "2 - 8";
                // otherwise only the range is shown.
                textRight += (d.minRange > 0 ? d.minRange + " - " : "") + d.range + "\n";
            }

            if (d.damage > 0)
            {
                textLeft += "Damage\n";
                textRight += d.damage + "\n";
            }

            // A negative damage value is shown as a repair amount with its sign removed, so -5
            // reads "Repair 5".
            if (d.damage < 0)
            {
                textLeft += "Repair\n";
                textRight += -d.damage + "\n";
            }

            if (d.reload > 0)
            {
                textLeft += "Reload Time\n";
                textRight += d.reload + "\n";
            }

            // Bonus lines are added to the left text only, after the stat rows. Fractions are
            // shown as floored percentages, e.g. 0.25 reads "+25%". Health regeneration is shown
            // as a flat amount.
            if (d.bonusEnergyProduction > 0)
            {
                textLeft += "<color=white>+" + Mathf.FloorToInt(d.bonusEnergyProduction * 100) + "%</color> energy production to adjacent buildings";
            }
            if (d.bonusMetalCost > 0)
            {
                textLeft += "<color=white>-" + Mathf.FloorToInt(d.bonusMetalCost * 100) + "%</color> metal cost to adjacent buildings";
            }
            if (d.bonusEnergyCost > 0)
            {
                textLeft += "<color=white>-" + Mathf.FloorToInt(d.bonusEnergyCost * 100) + "%</color> energy cost to adjacent buildings";
            }
            if (d.bonusDamage > 0)
            {
                textLeft += "<color=white>+" + Mathf.FloorToInt(d.bonusDamage * 100) + "%</color> weapon damage to adjacent buildings";
            }
            if (d.bonusMetalProduction > 0)
            {
                textLeft += "<color=white>+" + Mathf.FloorToInt(d.bonusMetalProduction * 100) + "%</color> metal production to adjacent buildings";
            }
            if (d.bonusReload > 0)
            {
                textLeft += "<color=white>-" + Mathf.FloorToInt(d.bonusReload * 100) + "%</color> reload time to adjacent buildings";
            }
            if (d.bonusDamageReduction > 0)
            {
                textLeft += "<color=white>-" + Mathf.FloorToInt(d.bonusDamageReduction * 100) + "%</color> damage recieved to adjacent buildings";
            }
            if (d.bonusHealthRegen > 0)
            {
                textLeft += "<color=white>+" + Mathf.FloorToInt(d.bonusHealthRegen) + "</color> health regeneration to adjacent buildings";
            }

            popupName.text = d.name;
            popupTextLeft.text = textLeft;
            popupTextRight.text = textRight;
            popupDescription.text = d.description;
        }
        else
        {
            if (popupBuildingID == b || b < 0)
            {
                popup.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hands the typed text to the console first and clears the box afterwards. Selecting and
    /// activating the field again keeps focus, so the next command can be typed at once.
    /// </summary>
    public void SubmitConsoleMessage()
    {
        console.ProcessInput(consoleInput.text);
        consoleInput.Select();
        consoleInput.ActivateInputField();
        consoleInput.text = string.Empty;
    }

    /// <summary>
    /// Action is the key ConfirmationAction will dispatch on; Message is the text shown. An empty
    /// button2Text hides the second button, which gives the one-button notices used by
    /// CheckEditorLock and EndGame.
    /// </summary>
    public void ShowConfirmation(string Action, string Message, string button1Text = "Yes", string button2Text = "Cancel")
    {
        confirmationAction = Action;
        confirmationText.text = Message;
        confirmationButton1.text = button1Text;
        confirmationButton2.text = button2Text;

        confirmationButton2Button.gameObject.SetActive(button2Text != string.Empty);

        if (Action == "Error")
        {
            // The "Error" action gets a taller and wider panel than the 600x200 used for every
            // other prompt.
            confirmationPanel.sizeDelta = new Vector2(800, 600);
        }
        else
        {
            confirmationPanel.sizeDelta = new Vector2(600, 200);
        }

        confirmationPanel.gameObject.SetActive(true);
    }
    /// <summary>
    /// Closes the panel and acts on the stored key, where b is 1 for the first button and 2 for the
    /// second. For most keys only button 1 re-enters the action with confirmed true. Button 2 is a
    /// plain cancel.
    /// </summary>
    public void ConfirmationAction(int b)
    {
        confirmationPanel.gameObject.SetActive(false);
        switch (confirmationAction)
        {
            case "Restart":
                if (b == 1)
                    Restart(true);
                break;
            case "Exit":
                if (b == 1)
                    Exit(true);
                break;
            case "ClearAllBuildings":
                if (b == 1)
                    ClearAllBuildings(true);
                break;
            case "ClearAllProjectiles":
                if (b == 1)
                    ClearAllProjectiles(true);
                break;
            case "ClearAllDebris":
                if (b == 1)
                    ClearAllDebris(true);
                break;
            case "SaveGame":
                if (b == 1)
                    SaveGame(true);
                break;
            case "ResetLastBuildingID":
                if (b == 1)
                    ResetLastBuildingID(true);
                break;
            case "BuildingsMaxHealth":
                if (b == 1)
                    BuildingsMaxHealth(true);
                break;
            case "BuildingsMaxResources":
                if (b == 1)
                    BuildingsMaxResources(true);
                break;
            case "DeleteGame":
                if (b == 1)
                    DeleteGame(true);
                break;
            case "SaveEditorMap":
                if (b == 1)
                    SaveEditorMap(true);
                break;
            case "Victory":
                if (b == 1)
                    Exit(true);
                break;
            // A defeat offers two outcomes: button 1 restarts the mission and button 2 exits to
            // the menu.
            case "Defeat":
                if (b == 1)
                    Restart(true);
                else if (b == 2)
                    Exit(true);
                break;
            // For errors only the second button exits; the first just closes the panel.
            case "Error":
                if (b == 2)
                    Exit(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Moves the speed one 0.25 step within 0.25 to 2, snapping odd values onto the grid. Going up
    /// from 1 gives 1.25 and from 0.6 gives 0.75. Going down from 1.1 gives 1, and anything already
    /// at or below 0.5 ends at 0.25.
    /// </summary>
    public void ChangeGameSpeed(bool up)
    {
        if (up)
        {
            if (game.timeScale < 0.25f)
                SetTimeScale(0.25f);
            else if (game.timeScale < 0.5f)
                SetTimeScale(0.5f);
            else if (game.timeScale < 0.75f)
                SetTimeScale(0.75f);
            else if (game.timeScale < 1)
                SetTimeScale(1f);
            else if (game.timeScale < 1.25f)
                SetTimeScale(1.25f);
            else if (game.timeScale < 1.5f)
                SetTimeScale(1.5f);
            else if (game.timeScale < 1.75f)
                SetTimeScale(1.75f);
            else
                SetTimeScale(2f);
        }
        else
        {
            if (game.timeScale > 2f)
                SetTimeScale(2);
            else if (game.timeScale > 1.75f)
                SetTimeScale(1.75f);
            else if (game.timeScale > 1.5f)
                SetTimeScale(1.5f);
            else if (game.timeScale > 1.25f)
                SetTimeScale(1.25f);
            else if (game.timeScale > 1)
                SetTimeScale(1);
            else if (game.timeScale > 0.75f)
                SetTimeScale(0.75f);
            else if (game.timeScale > 0.5f)
                SetTimeScale(0.5f);
            else
                SetTimeScale(0.25f);
        }
    }

    /// <summary>
    /// Gives the hovered top-menu tab a 0.1 tint and clears the other tab. Any t other than 0 or 1
    /// clears both.
    /// </summary>
    public void TopMenuTabHover(int t)
    {
        if (t == 0)
        {
            topmenuHover1A.color = new Color(0, 1, 1, 0.1f);
            topmenuHover1B.color = new Color(0, 1, 1, 0.1f);
        }
        else
        {
            topmenuHover1A.color = new Color(0, 1, 1, 0f);
            topmenuHover1B.color = new Color(0, 1, 1, 0f);
        }

        if (t == 1)
        {
            topmenuHover2A.color = new Color(0, 1, 1, 0.1f);
            topmenuHover2B.color = new Color(0, 1, 1, 0.1f);
        }
        else
        {
            topmenuHover2A.color = new Color(0, 1, 1, 0f);
            topmenuHover2B.color = new Color(0, 1, 1, 0f);
        }
    }

    public void TogglePause()
    {
        SetPause(!game.paused);
    }
    /// <summary>
    /// While the editor is open the game stays paused whatever p says.
    /// </summary>
    public void SetPause(bool p)
    {
        if (game.modeEdit)
            p = true;

        // Pausing sets the engine time scale to 0 but leaves game.timeScale alone, so resuming
        // restores the chosen speed.
        Time.timeScale = p ? 0 : game.timeScale;
        game.paused = p;

        topmenuPauseText.text = p ? "Resume" : "Pause";
    }

    public void ToggleUpgrades()
    {
        SetUpgrades(!game.modeUpgrades);
    }
    /// <summary>
    /// Rebuilds all upgrade rows on every show or hide. Rows are positioned only when shown,
    /// because UpdateUpgrades returns early unless game.modeUpgrades is set.
    /// </summary>
    public void SetUpgrades(bool show)
    {
        game.modeUpgrades = show;
        upgrade.SetActive(show);
        upgradePopup.gameObject.SetActive(false);

        SetupUpgrades();
        if (show)
        {
            UpdateUpgrades();
        }
    }

    /// <summary>
    /// The new speed is stored always but applied to the engine only when the game is not paused. A
    /// paused game picks it up on the next SetPause(false).
    /// </summary>
    public void SetTimeScale(float s)
    {
        game.timeScale = s;
        Time.timeScale = !game.paused ? game.timeScale : 0;
        console.Output("Game time scale set to " + s, console.consoleColor1);
        topmenuGameSpeed.text = game.timeScale + "x";
    }

    /// <summary>
    /// Destroys and recreates one resource panel per network of the current player, numbered from
    /// 1. Each network's uiNetwork is pointed at its new panel, which ManageDisplay later updates
    /// in place.
    /// </summary>
    public void UpdateNetworks()
    {
        if (game.player != null)
        {
            if (game.player.networks == null)
                return;
        }

        Game.DestroyAllChildren2(folderUINetworks);
        int i = 1;
        foreach (Network n in game.player.networks)
        {
            GameObject panel = Instantiate(prefabUINetwork, folderUINetworks.GetComponent<RectTransform>());
            panel.name = "network";
            // Each panel is shifted 260 units per earlier panel, scaled by the UI scale. The third
            // panel therefore sits 520 * uiScale below the first.
            panel.GetComponent<RectTransform>().position += new Vector3(0, -260 * game.settings.uiScale * (i - 1), 0);
            n.uiNetwork = panel.GetComponent<UINetwork>();
            // Runs UpdateResources with the engine time scale held at 0 and puts the previous
            // scale back afterwards.
            float t = Time.timeScale;
            Time.timeScale = 0;
            n.UpdateResources();
            Time.timeScale = t;
            n.uiNetwork.displayName.text = "Network " + i;

            n.uiNetwork.metal.text = FormatNumber(Mathf.Floor(n.metal));
            n.uiNetwork.metalMax.text = FormatNumber(Mathf.Floor(n.metalStorage));
            n.uiNetwork.metalProduction.text = "+" + FormatNumber(Mathf.Floor(n.metalProduction));
            n.uiNetwork.energy.text = FormatNumber(Mathf.Floor(n.energy));
            n.uiNetwork.energyMax.text = FormatNumber(Mathf.Floor(n.energyStorage));
            n.uiNetwork.energyProduction.text = "+" + FormatNumber(Mathf.Floor(n.energyProduction));
            n.uiNetwork.energyUsage.text = "-" + FormatNumber(Mathf.Floor(n.energyUsage));

            n.uiNetwork.metalMask.sizeDelta = new Vector2(35 + (Mathf.Clamp(Mathf.RoundToInt((n.metal / n.metalStorage) * 10f), 0, 10) * 25), 35.51f);
            n.uiNetwork.energyMask.sizeDelta = new Vector2(35 + (Mathf.Clamp(Mathf.RoundToInt((n.energy / n.energyStorage) * 10f), 0, 10) * 25), 35.51f);

            i++;
        }

        // The container height covers all panels minus the trailing 5-unit gap, e.g. two networks
        // give 260 * 2 - 5 = 515.
        folderUINetworks.GetComponent<RectTransform>().sizeDelta = new Vector2(435, 260 * (i - 1) - 5);
    }

    public void ToggleEditor()
    {
        ShowEditor(!game.modeEdit);
    }
    public void SaveEditorMap(bool confirmed = false)
    {
        if (!confirmed)
        {
            ShowConfirmation("SaveEditorMap", "Are you sure you want to save?");
            return;
        }
        MapSaver.Save(game, game.fileName, true);
    }
    /// <summary>
    /// Every active mode is cleared before edit mode is switched. The editor menu bar appears only
    /// in the "Editor" game mode, not in "Editor-Final".
    /// </summary>
    public void ShowEditor(bool show)
    {
        game.ClearAllModes(true);
        game.modeEdit = show;
        editor.SetActive(show);
        editorMenu.SetActive(game.gameMode == "Editor");

        if (show)
        {
            UpdateEditor();
            SetPause(true);
            editorMenuPlayEditButton.text = "Play <color=white>[/]</color>";
            // Clears the camera movement flags so the camera does not keep moving after the switch
            // into the paused editor.
            game.cameraZooming = false;
            game.cameraMoving = false;
            game.cameraRotating = false;
            game.cameraRevolving = false;
        }
        else
        {
            // Leaving the editor resumes play unless autopause is on, and closes the events panel.
            SetPause(game.settings.autopause);
            editorMenuPlayEditButton.text = "Edit <color=white>[/]</color>";
            ShowEvents(false);
        }
    }

    /// <summary>
    /// Uses the same tint rule as the build tabs: 0.25 for the shown tab, 0.1 for the hovered one,
    /// 0 otherwise. editorTabHoverA and editorTabHoverB must each be at least as long as editorTab.
    /// </summary>
    public void EditorTabHover(int t)
    {
        for (int i = 0; i < editorTab.Length; i++)
        {
            editorTabHoverA[i].color = new Color(0, 1, 1, (i == editorTabShown ? 0.25f : (i == t ? 0.1f : 0)));
            editorTabHoverB[i].color = new Color(0, 1, 1, (i == editorTabShown ? 0.25f : (i == t ? 0.1f : 0)));
        }
    }
    public void SetEditorTab(int t)
    {
        editorTabShown = t;
        EditorTabHover(t);
        game.ClearAllModes();
        UpdateEditor();
    }

    /// <summary>
    /// Rewrites every editor field from game state and shows only the selected tab. The setters
    /// call it after each change, and also after a rejected entry so the input reverts to the
    /// stored value.
    /// </summary>
    public void UpdateEditor()
    {
        for (int i = 0; i < editorTab.Length; i++)
        {
            editorTab[i].SetActive(i == editorTabShown);
        }

        editorToggle.isOn = editorMapLocked;

        editorSeedText.text = "Seed <color=white>[" + game.controlRandomizeSeed + "]</color>";
        editorSeedInput.text = game.mapGenerationSeed.ToString();

        editorMapSizeText.text = "Map Size <color=white>[" + game.controlMapX + "]</color> / <color=white>[" + game.controlMapZ + "]</color>";
        editorMapXInput.text = game.mapX.ToString();
        editorMapZInput.text = game.mapZ.ToString();

        editorMapYText.text = "Map Height <color=white>[" + game.controlTileMaxHeight + "]</color>";
        editorMapYInput.text = game.tileMaxHeight.ToString();

        editorWaterLevelText.text = "Water Level <color=white>[" + game.controlMapWater + "]</color>";
        editorWaterLevelInput.text = game.mapGenerationWater.ToString();

        editorPerlinScaleText.text = "Perlin Scale <color=white>[" + game.controlMapPerlinScale + "]</color>";
        // The Perlin scale is stored as a fraction but shown as a percentage, e.g. 0.05 is shown
        // as 5.
        editorPerlinScaleInput.text = Mathf.RoundToInt(game.mapGenerationScale * 100f).ToString();

        editorHexagonText.text = "Hexagon Map <color=white>[" + game.controlToggleMapHexagon + "]</color>";
        editorHexagonToggle.isOn = game.mapGenerationHexagon;

        editorIslandText.text = "Island Map <color=white>[" + game.controlToggleMapIsland + "]</color>";
        editorIslandToggle.isOn = game.mapGenerationIsland;

        editorFoliageText.text = "Foliage <color=white>[" + game.controlMapEnvironment + "]</color>";
        editorFoliageInput.text = Mathf.RoundToInt(game.mapGenerationEnvironmentObjects).ToString();

        editorMetalText.text = "Metal <color=white>[" + game.controlMapMetal + "]</color>";
        editorMetalInput.text = Mathf.RoundToInt(game.mapGenerationMetalFrequency).ToString();

        editorRockText.text = "Rock <color=white>[" + game.controlMapRock + "]</color>";
        editorRockInput.text = Mathf.RoundToInt(game.mapGenerationRockFrequency).ToString();

        editorSteamText.text = "Steam <color=white>[" + game.controlMapSteam + "]</color>";
        editorSteamInput.text = Mathf.RoundToInt(game.mapGenerationSteamFrequency).ToString();

        editorRiversText.text = "Rivers <color=white>[" + game.controlMapRivers + "]</color>";
        editorRiversInput.text = Mathf.RoundToInt(game.mapGenerationRivers).ToString();

        editorRiverSizeText.text = "River Size <color=white>[" + game.controlMapRiverSize + "]</color>";
        editorRiverSizeInput.text = Mathf.RoundToInt(game.mapGenerationRiverSize).ToString();

        editorMountainsText.text = "Mountains <color=white>[" + game.controlMapMountains + "]</color>";
        editorMountainsInput.text = Mathf.RoundToInt(game.mapGenerationMountains).ToString();

        editorMaxPlayersText.text = "Players <color=white>[" + game.controlMaxPlayers + "]</color>";
        editorMaxPlayersInput.text = Mathf.RoundToInt(game.playerCount).ToString();

        editorDifficultyText.text = "Difficulty <color=white>[" + game.controlDifficulty + "]</color>";
        editorDifficultyInput.text = Game.difficultyName[game.difficulty];

        editorTerrainHeightText.text = "Tile Height <color=white>[" + game.controlEditTileHeightMode + "]</color>";
        editorTerrainTileText.text = "Tile Type <color=white>[" + game.controlEditTileTypeMode + "]</color>";
        editorTerrainMetalText.text = "Metal <color=white>[" + game.controlEditMetalMode + "]</color>";
        editorTerrainRockText.text = "Rock <color=white>[" + game.controlEditRockMode + "]</color>";
        editorTerrainSteamText.text = "Steam <color=white>[" + game.controlEditSteamMode + "]</color>";
        editorTerrainFoliageText.text = "Foliage <color=white>[" + game.controlEditFoliageMode + "]</color>";


        editorBrushSizeText.text = "Brush Size <color=white>[" + game.controlBrushSize + "]</color>";
        editorBrushSizeInput.text = Mathf.RoundToInt(game.mapEditorBrushSize).ToString();

        editorTileTypeText.text = "Type of Tile <color=white>[" + game.controlTileType + "]</color>";
        editorTileTypeInput.text = game.tileData[game.modeEditTileTypeIndex].name;

        editorHeightText.text = "Height <color=white>[" + game.controlHeight + "]</color>";
        editorHeightInput.text = Mathf.RoundToInt(game.modeEditTileHeightIndex).ToString();


        settingsElapsedTime.text = "Elapsed Time: " + FormatTime(game.elapsedTime);

        // Player 0 is labelled "Player" and every other index "AI n". The colour channels are
        // shown as integers from 0 to 255.
        playersText.text = (game.currentPlayer == 0) ? "Player" : "AI " + game.currentPlayer;
        playersColorRInput.text = ((int)(game.player.color.r * 255)).ToString();
        playersColorGInput.text = ((int)(game.player.color.g * 255)).ToString();
        playersColorBInput.text = ((int)(game.player.color.b * 255)).ToString();
        playersDifficultyInput.text = Game.difficultyName[game.player.difficulty];
        playersAISettings.SetActive(true);
        playersBuildDelayInput.text = game.player.aiBuildDelay.ToString();
        playersBuildDensityInput.text = game.player.aiDensity.ToString();
        playersRebuildOnlyToggle.isOn = game.player.rebuildOnly;

        //Setup Buildings
        if (playersBuildingEditor == null || playersBuildingEditor.Count == 0)
        {
            // The building rows are created only when the list is empty. Later calls keep the rows
            // and only refresh their values below.
            Game.DestroyAllChildren2(playersBuildingScrollContent.gameObject);
            playersBuildingEditor = new List<UIBuildingEditor>();
            int j = 0;
            // Rows follow type 0 to 2 and then build key 0 to 9, 40 units apart. Each row's index
            // j is passed to Setup along with the building id.
            for (int k = 0; k <= 2; k++)
            {
                for (int l = 0; l < 10; l++)
                {
                    foreach (BuildingData d in game.buildingData)
                    {
                        if (d.type == k && d.buildKey == l)
                        {
                            GameObject row = Instantiate(prefabBuildingEditor);
                            row.GetComponent<RectTransform>().SetParent(playersBuildingScrollContent);
                            row.GetComponent<RectTransform>().localPosition = new Vector3(0, j * -40, 0);
                            playersBuildingEditor.Add(row.GetComponent<UIBuildingEditor>());
                            playersBuildingEditor[j].Setup(j, d.id, game, d.name);
                            // Each row's two input fields are added to game.inputFieldsTemp.
                            game.inputFieldsTemp.Add(playersBuildingEditor[j].upgradesInput);
                            game.inputFieldsTemp.Add(playersBuildingEditor[j].densityInput);
                            j++;
                        }
                    }
                }
            }
            playersBuildingScrollContent.sizeDelta = new Vector2(playersBuildingScrollContent.sizeDelta.x, playersBuildingEditor.Count * 40);
        }
        // Matches each row to its building by bid so its toggle mirrors the current player's
        // availability for that building.
        for (int k = 0; k < game.buildingData.Count; k++)
        {
            foreach (UIBuildingEditor b in playersBuildingEditor)
            {
                if (b.bid == k)
                {
                    b.activeToggle.isOn = game.player.buildingAvailable[k];
                }
            }
        }
        // The upgrades field shows the highest available upgrade index plus one. For example,
        // available indices 0 and 1 give 2, and none give 0.
        foreach (UIBuildingEditor b in playersBuildingEditor)
        {
            int k = -1;
            foreach (Upgrade u in game.player.upgrades)
            {
                if (u.buildingID == b.bid && u.available && u.index > k)
                {
                    k = u.index;
                }
            }
            k += 1;
            b.upgradesInput.text = k.ToString();
            // The AI build weight is shown as a whole percentage, e.g. 0.35 is shown as 35.
            b.densityInput.text = Mathf.RoundToInt(game.player.aiBuildingBuildWeight[b.bid] * 100).ToString();
        }

        basesToggle.isOn = editorMapLocked;
        basesPlacementSeedInput.text = game.mapPlacementSeed.ToString();
        basesRandomPlacementToggle.isOn = game.mapPlacementRandom;

        //Setup Bases
        if (basesRegenerateList)
        {
            // Clearing the flag first means the list is rebuilt only once per request. Both lists
            // are replaced, so old references are dropped.
            basesRegenerateList = false;
            Game.DestroyAllChildren2(basesScrollContent.gameObject);
            basesPlayers = new List<UIPlayerEditor>();
            basesBases = new List<UIBaseEditor>();
            int j = 0;
            int k = 0;
            int l = 0;
            // Each player gets a header row followed by one row per entry in its baseSize list, 40
            // units apart. j counts all rows for the content height, while k and l index the two
            // lists separately.
            foreach (Player p in game.players)
            {
                GameObject b = Instantiate(prefabPlayerEditor);
                b.GetComponent<RectTransform>().SetParent(basesScrollContent);
                b.GetComponent<RectTransform>().localPosition = new Vector3(0, j * -40, 0);
                b.GetComponent<RectTransform>().localScale = Vector3.one;
                basesPlayers.Add(b.GetComponent<UIPlayerEditor>());
                basesPlayers[k].Setup(p.player, game);
                k++;
                j++;

                for (int i = 0; i < p.baseSize.Count; i++)
                {
                    b = Instantiate(prefabBaseEditor);
                    b.GetComponent<RectTransform>().SetParent(basesScrollContent);
                    b.GetComponent<RectTransform>().localPosition = new Vector3(0, j * -40, 0);
                    b.GetComponent<RectTransform>().localScale = Vector3.one;
                    basesBases.Add(b.GetComponent<UIBaseEditor>());
                    basesBases[l].Setup(p.player, i, game);
                    game.inputFieldsTemp.Add(basesBases[l].sizeInput);
                    l++;
                    j++;
                }
            }
            basesScrollContent.sizeDelta = new Vector2(basesScrollContent.sizeDelta.x, j * 40);
        }
    }

    public void ToggleMapLocked()
    {
        editorMapLocked = !editorMapLocked;
    }
    /// <summary>
    /// Returns true when the map is locked. It then also shows a one-button notice and calls
    /// UpdateEditor, so the rejected value in the field is replaced by the stored one.
    /// </summary>
    public bool CheckEditorLock()
    {
        if (editorMapLocked)
        {
            ShowConfirmation(string.Empty, "This setting cannot be changed while the editor is locked. This can be turned off on the Editor panel.", "OK", string.Empty);
            UpdateEditor();
        }
        return editorMapLocked;
    }

    /// <summary>
    /// Seeds Unity's random generator from the clock as millisecond * second * 1000. For example,
    /// 250 ms at second 12 gives 3,000,000. A seed in 0..999999998 is then drawn and passed on as
    /// text.
    /// </summary>
    public void RandomizeSeed()
    {
        UnityEngine.Random.InitState((int)(DateTime.Now.Millisecond * DateTime.Now.Second * 1000f));
        SetSeed(UnityEngine.Random.Range(0, 999999999).ToString());
    }
    /// <summary>
    /// seed is either the sentinel "UI", which reads the input box, or literal digits. Text that
    /// does not parse is ignored, and the map is regenerated only when the parsed seed differs from
    /// the current one.
    /// </summary>
    public void SetSeed(string seed)
    {
        if (CheckEditorLock())
            return;

        if (seed == "UI")
            seed = editorSeedInput.text;

        int s;
        if (int.TryParse(seed, out s))
        {
            if (!game.mapGenerationSeed.Equals(s))
            {
                game.mapGenerationSeed = s;
                game.GenerateMap();
            }
        }
        UpdateEditor();
    }
    public void SetMapHexagonUI()
    {
        SetMapHexagon(editorHexagonToggle.isOn);
    }
    /// <summary>
    /// The hexagon setting regenerates the map on every call, even when unchanged. The island
    /// setter below regenerates only on a real change.
    /// </summary>
    public void SetMapHexagon(bool set)
    {
        if (CheckEditorLock())
            return;

        game.mapGenerationHexagon = set;
        game.GenerateMap();
        UpdateEditor();
    }

    public void SetMapIslandUI()
    {
        SetMapIsland(editorIslandToggle.isOn);
    }
    public void SetMapIsland(bool set)
    {
        if (CheckEditorLock())
            return;
        if (game.mapGenerationIsland != set)
        {
            game.mapGenerationIsland = set;
            game.GenerateMap();
            UpdateEditor();
        }
    }

    public void SetMapXUI(string value) //increment
    {
        // Outside "UI" the argument is a step added to the current width, doubled on hexagon maps.
        // For example, "1" with mapX 20 gives 21 on a square map and 22 on a hexagon map. The step
        // is read with int.Parse, which throws on non-numeric text.
        value = (value == "UI") ? editorMapXInput.text : (int.Parse(value) * (game.mapGenerationHexagon ? 2 : 1) + game.mapX).ToString();

        int x;
        if (int.TryParse(value, out x))
        {
            if (game.mapX != x)
                SetMapX(x);
        }
        else
        {
            UpdateEditor();
        }
    }
    /// <summary>
    /// The width is clamped to 10..99 before the map is rebuilt. The camera pivot is then recentred
    /// from the new width and current height.
    /// </summary>
    public void SetMapX(int x)
    {
        if (CheckEditorLock())
            return;

        game.mapX = Mathf.Clamp(x, 10, 99);
        game.GenerateMap();
        // For example, mapX 40 and mapZ 30 put the pivot at x = 40 * 0.75 * 0.5 = 15 and z = 30 *
        // 0.866 * 0.5 = 12.99.
        game.cameraPosition.transform.localPosition = new Vector3(game.mapX * 0.75f * 0.5f, 0f, game.mapZ * 0.866f * 0.5f);
        UpdateEditor();
    }

    public void SetMapZUI(string value) //increment
    {
        value = (value == "UI") ? editorMapZInput.text : (int.Parse(value) * (game.mapGenerationHexagon ? 2 : 1) + game.mapZ).ToString();

        int z;
        if (int.TryParse(value, out z))
        {
            if (game.mapZ != z)
                SetMapZ(z);
        }
        else
        {
            UpdateEditor();
        }
    }
    public void SetMapZ(int z)
    {
        if (CheckEditorLock())
            return;

        game.mapZ = Mathf.Clamp(z, 10, 99);
        game.GenerateMap();
        game.cameraPosition.transform.localPosition = new Vector3(game.mapX * 0.75f * 0.5f, 0f, game.mapZ * 0.866f * 0.5f);
        UpdateEditor();
    }

    public void SetMapYUI(string value) //increment
    {
        value = (value == "UI") ? editorMapYInput.text : (int.Parse(value) + game.tileMaxHeight).ToString();

        int y;
        if (int.TryParse(value, out y))
        {
            if (game.tileMaxHeight != y)
                SetMapY(y);
        }
        else
        {
            UpdateEditor();
        }
    }
    /// <summary>
    /// Clamps the maximum tile height to 1..20. The editor brush height is re-clamped to the new
    /// maximum before the map is regenerated.
    /// </summary>
    public void SetMapY(int y)
    {
        if (CheckEditorLock())
            return;

        game.tileMaxHeight = Mathf.Clamp(y, 1, 20);
        SetHeight(game.modeEditTileHeightIndex);
        game.GenerateMap();
        UpdateEditor();
    }

    public void SetWaterLevelUI(string value) //increment
    {
        value = (value == "UI") ? editorWaterLevelInput.text : (int.Parse(value) + game.mapGenerationWater).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            if (game.mapGenerationWater != v)
                SetWaterLevel(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    public void SetWaterLevel(int v)
    {
        if (CheckEditorLock())
            return;

        // The water level must stay below the maximum height, e.g. with tileMaxHeight 8 it is
        // limited to 0..7.
        game.mapGenerationWater = Mathf.Clamp(v, 0, game.tileMaxHeight - 1);
        game.GenerateMap();
        UpdateEditor();
    }

    /// <summary>
    /// Typed values are percentages and are divided by 100, while step arguments are added to the
    /// stored fraction directly. "5" in the box gives 0.05, and a step of "0.01" raises 0.05 to
    /// 0.06. SetPerlinScale then clamps the result to 0.01..1.
    /// </summary>
    public void SetPerlinScaleUI(string value) //increment
    {
        if (value == "UI")
        {
            value = editorPerlinScaleInput.text;
            float v;
            if (float.TryParse(value, out v))
            {
                SetPerlinScale(v / 100f);
            }
            else
            {
                UpdateEditor();
            }
        }
        else
        {
            SetPerlinScale(float.Parse(value) + game.mapGenerationScale);
        }
    }
    public void SetPerlinScale(float v)
    {
        if (CheckEditorLock())
            return;

        game.mapGenerationScale = Mathf.Clamp(v, 0.01f, 1f);
        game.GenerateMap();
        UpdateEditor();
    }

    public void SetFoliageUI(string value) //increment
    {
        value = (value == "UI") ? editorFoliageInput.text : (int.Parse(value) + game.mapGenerationEnvironmentObjects).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            if (game.mapGenerationEnvironmentObjects != v)
                SetFoliage(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    /// <summary>
    /// Foliage density is clamped to 0..10. Only each tile's objects are regenerated over the inner
    /// grid 1..mapX by 1..mapZ; the terrain is not rebuilt.
    /// </summary>
    public void SetFoliage(int v)
    {
        game.mapGenerationEnvironmentObjects = Mathf.Clamp(v, 0, 10);
        for (int i = 1; i <= game.mapX; i++)
        {
            for (int j = 1; j <= game.mapZ; j++)
            {
                game.tiles[i, j].GenerateObjects();
            }
        }
        UpdateEditor();
    }

    public void SetMetalUI(string value) //increment
    {
        // The float sum is turned back into text and read with int.TryParse, so only a
        // whole-number result reaches SetMetal. A fractional sum ends in UpdateEditor with no
        // change.
        value = (value == "UI") ? editorMetalInput.text : (float.Parse(value) + game.mapGenerationMetalFrequency).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            // The comparison uses the rounded stored frequency, matching what UpdateEditor shows
            // in the field.
            if (Mathf.RoundToInt(game.mapGenerationMetalFrequency) != v)
                SetMetal(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    /// <summary>
    /// As with foliage, only tile objects are regenerated; the frequency is clamped to 0..20. The
    /// rock and steam setters below follow the same steps.
    /// </summary>
    public void SetMetal(float v)
    {
        game.mapGenerationMetalFrequency = Mathf.Clamp(v, 0, 20);
        for (int i = 1; i <= game.mapX; i++)
        {
            for (int j = 1; j <= game.mapZ; j++)
            {
                game.tiles[i, j].GenerateObjects();
            }
        }
        UpdateEditor();
    }

    public void SetRockUI(string value) //increment
    {
        value = (value == "UI") ? editorRockInput.text : (float.Parse(value) + game.mapGenerationRockFrequency).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            if (Mathf.RoundToInt(game.mapGenerationRockFrequency) != v)
                SetRock(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    public void SetRock(float v)
    {
        game.mapGenerationRockFrequency = Mathf.Clamp(v, 0, 20);
        for (int i = 1; i <= game.mapX; i++)
        {
            for (int j = 1; j <= game.mapZ; j++)
            {
                game.tiles[i, j].GenerateObjects();
            }
        }
        UpdateEditor();
    }

    public void SetSteamUI(string value) //increment
    {
        value = (value == "UI") ? editorSteamInput.text : (float.Parse(value) + game.mapGenerationSteamFrequency).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            if (Mathf.RoundToInt(game.mapGenerationSteamFrequency) != v)
                SetSteam(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    public void SetSteam(float v)
    {
        game.mapGenerationSteamFrequency = Mathf.Clamp(v, 0, 20);
        for (int i = 1; i <= game.mapX; i++)
        {
            for (int j = 1; j <= game.mapZ; j++)
            {
                game.tiles[i, j].GenerateObjects();
            }
        }
        UpdateEditor();
    }

    public void SetRiversUI(string value) //increment
    {
        value = (value == "UI") ? editorRiversInput.text : (int.Parse(value) + game.mapGenerationRivers).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            if (game.mapGenerationRivers != v)
                SetRivers(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    /// <summary>
    /// Rivers are clamped to 0..10 and river size below to 1..5; both rebuild the whole map.
    /// </summary>
    public void SetRivers(int v)
    {
        if (CheckEditorLock())
            return;

        game.mapGenerationRivers = Mathf.Clamp(v, 0, 10);
        game.GenerateMap();
        UpdateEditor();
    }

    public void SetRiverSizeUI(string value) //increment
    {
        value = (value == "UI") ? editorRiverSizeInput.text : (int.Parse(value) + game.mapGenerationRiverSize).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            if (game.mapGenerationRiverSize != v)
                SetRiverSize(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    public void SetRiverSize(int v)
    {
        if (CheckEditorLock())
            return;

        game.mapGenerationRiverSize = Mathf.Clamp(v, 1, 5);
        game.GenerateMap();
        UpdateEditor();
    }

    public void SetMountainsUI(string value) //increment
    {
        value = (value == "UI") ? editorMountainsInput.text : (int.Parse(value) + game.mapGenerationMountains).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            if (game.mapGenerationMountains != v)
                SetMountains(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    public void SetMountains(int v)
    {
        if (CheckEditorLock())
            return;

        game.mapGenerationMountains = Mathf.Clamp(v, 0, 10);
        game.GenerateMap();
        UpdateEditor();
    }

    public void SetMaxPlayersUI(string value) //increment
    {
        value = (value == "UI") ? editorMaxPlayersInput.text : (int.Parse(value) + game.playerCount).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            if (game.playerCount != v)
                SetMaxPlayers(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    /// <summary>
    /// The map is cleared before the player count changes. The count is clamped to 2..8, and the
    /// bases list is flagged for rebuilding because its players change.
    /// </summary>
    public void SetMaxPlayers(int v)
    {
        if (CheckEditorLock())
            return;

        game.ClearMap();
        game.playerCount = Mathf.Clamp(v, 2, 8);
        basesRegenerateList = true;
        game.GenerateMap();
        UpdateEditor();
    }

    public void SetDifficultyUI(string value) //increment
    {
        value = (value == "UI") ? editorDifficultyInput.text : (int.Parse(value) + game.difficulty).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            if (game.difficulty != v)
                SetDifficulty(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    /// <summary>
    /// Difficulty is an index into Game.difficultyName and is clamped to that list, clearing and
    /// regenerating the map like the player count.
    /// </summary>
    public void SetDifficulty(int v)
    {
        if (CheckEditorLock())
            return;

        game.ClearMap();
        game.difficulty = Mathf.Clamp(v, 0, Game.difficultyName.Count - 1);
        basesRegenerateList = true;
        game.GenerateMap();
        UpdateEditor();
    }

    /// <summary>
    /// Each edit-mode button clears every other mode first, so only one terrain brush mode is
    /// active. Setting modeChanged tells the game the active mode has switched.
    /// </summary>
    public void EditModeTileHeight()
    {
        game.ClearAllModes();
        game.modeEditTileHeight = true;
        game.modeChanged = true;
    }
    public void EditModeTileType()
    {
        game.ClearAllModes();
        game.modeEditTileType = true;
        game.modeChanged = true;
    }
    public void EditModeMetal()
    {
        game.ClearAllModes();
        game.modeEditMetal = true;
        game.modeChanged = true;
    }
    public void EditModeRock()
    {
        game.ClearAllModes();
        game.modeEditRock = true;
        game.modeChanged = true;
    }
    public void EditModeSteam()
    {
        game.ClearAllModes();
        game.modeEditSteam = true;
        game.modeChanged = true;
    }
    public void EditModeFoliage()
    {
        game.ClearAllModes();
        game.modeEditFoliage = true;
        game.modeChanged = true;
    }
    public void SetBrushSizeUI(string value) //increment
    {
        value = (value == "UI") ? editorBrushSizeInput.text : (int.Parse(value) + game.mapEditorBrushSize).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            if (game.mapEditorBrushSize != v)
                SetBrushSize(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    /// <summary>
    /// The brush size is clamped to 1..25. Tile type below is clamped to 1..7 and is used as an
    /// index into game.tileData by UpdateEditor.
    /// </summary>
    public void SetBrushSize(int v)
    {
        game.mapEditorBrushSize = Mathf.Clamp(v, 1, 25);
        UpdateEditor();
        game.modeChanged = true;
    }

    public void SetTileTypeUI(string value) //increment
    {
        value = (value == "UI") ? editorTileTypeInput.text : (int.Parse(value) + game.modeEditTileTypeIndex).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            if (game.modeEditTileTypeIndex != v)
                SetTileType(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    public void SetTileType(int v)
    {
        game.modeEditTileTypeIndex = Mathf.Clamp(v, 1, 7);
        UpdateEditor();
        game.modeChanged = true;
    }

    public void SetHeightUI(string value) //increment
    {
        value = (value == "UI") ? editorHeightInput.text : (int.Parse(value) + game.modeEditTileHeightIndex).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            if (game.modeEditTileHeightIndex != v)
                SetHeight(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    /// <summary>
    /// The brush height may equal tileMaxHeight, unlike the water level, which stays one below it.
    /// </summary>
    public void SetHeight(int v)
    {
        game.modeEditTileHeightIndex = Mathf.Clamp(v, 0, game.tileMaxHeight);
        UpdateEditor();
        game.modeChanged = true;
    }

    /// <summary>
    /// Scans the whole tile array including the border ring, 0..mapX+1 by 0..mapZ+1. Every tile
    /// with a building is destroyed through Tile.Destroy(true).
    /// </summary>
    public void ClearAllBuildings(bool confirmed = false)
    {
        if (!confirmed)
        {
            ShowConfirmation("ClearAllBuildings", "Are you sure you want to remove all buildings? This cannot be undone");
            return;
        }

        for (int i = 0; i <= game.mapX + 1; i++)
        {
            for (int j = 0; j <= game.mapZ + 1; j++)
            {
                Tile t = game.tiles[i, j];
                if (t.buildingID != -1)
                {
                    t.Destroy(true);
                }
            }
        }
    }

    public void ClearAllProjectiles(bool confirmed = false)
    {
        if (!confirmed)
        {
            ShowConfirmation("ClearAllProjectiles", "Are you sure you want to remove all projectiles? This cannot be undone");
            return;
        }
        // Every Projectile component under the projectile folder has its GameObject destroyed.
        foreach (Projectile p in game.folderProjectiles.GetComponentsInChildren<Projectile>())
        {
            Destroy(p.gameObject);
        }
    }

    /// <summary>
    /// Clears the debris state and object of every active debris tile. The tiles are collected into
    /// a removal list and removed after the loop, because removing from a collection while a
    /// foreach walks it throws.
    /// </summary>
    public void ClearAllDebris(bool confirmed = false)
    {
        if (!confirmed)
        {
            ShowConfirmation("ClearAllDebris", "Are you sure you want to remove all debris? This cannot be undone");
            return;
        }

        foreach (Tile t in game.activeDebrisTiles)
        {
            t.hasDebris = false;
            t.debrisTimeRemaining = 0;
            Destroy(t.debrisObject);
            game.activeDebrisTilesRemove.Add(t);
        }

        foreach (Tile t in game.activeDebrisTilesRemove)
        {
            game.activeDebrisTiles.Remove(t);
        }

        game.activeDebrisTilesRemove.Clear();
    }

    /// <summary>
    /// Only tiles with a building, where buildingID is above -1, are healed, to the maxHealth of
    /// their building data.
    /// </summary>
    public void BuildingsMaxHealth(bool confirmed = false)
    {
        if (!confirmed)
        {
            ShowConfirmation("BuildingsMaxHealth", "Are you sure you want to set buildings to all have max health? This cannot be undone");
            return;
        }

        foreach (Tile t in game.activeTiles)
        {
            if (t.buildingID > -1)
                t.health = t.buildingData.maxHealth;
        }
    }

    public void BuildingsMaxResources(bool confirmed = false)
    {
        if (!confirmed)
        {
            ShowConfirmation("BuildingsMaxResources", "Are you sure you want to set buildings to all have max resources? This cannot be undone");
            return;
        }

        // Tiles still under construction are skipped. Finished buildings get metal and energy
        // equal to their storage capacity.
        foreach (Tile t in game.activeTiles)
        {
            if (t.buildingID > -1 && !t.constructing)
            {
                t.metal = t.buildingData.metalStorage;
                t.energy = t.buildingData.energyStorage;
            }
        }
    }

    /// <summary>
    /// The typed name is used as given to find the file in the saves folder. When it exists the
    /// mission is set to "Save" before MapLoader loads it and the menu closes. A missing file only
    /// shows a notice.
    /// </summary>
    public void LoadGame()
    {
        string path = FileManager.BuildLevelFilePath(FileManager.GetFolderSaves(), saveloadInput.text);
        if (System.IO.File.Exists(path))
        {
            game.settings.SetMission("Save", -1, saveloadInput.text, saveloadInput.text);
            MapLoader.Load(game, saveloadInput.text, "Save");
            ShowMenu(-1);
        }
        else
        {
            ShowConfirmation(string.Empty, "File does not exist", "OK", "Cancel");
        }
    }

    /// <summary>
    /// The name is cleaned with MakeValidFileName before the path is built. A missing file returns
    /// with no message. Once confirmed, the file is deleted and ShowMenu(1) rebuilds the save list
    /// without it.
    /// </summary>
    public void DeleteGame(bool confirmed = false)
    {
        string path = FileManager.BuildLevelFilePath(FileManager.GetFolderSaves(), MakeValidFileName(saveloadInput.text));
        if (!System.IO.File.Exists(path))
        {
            return;
        }

        if (!confirmed && System.IO.File.Exists(path))
        {
            ShowConfirmation("DeleteGame", "Are you sure you want to delete this save file?");
        }
        else
        {
            System.IO.File.Delete(path);
            ShowMenu(1);
        }
    }

    /// <summary>
    /// Asks before overwriting an existing file; a new name is saved at once. After saving, every
    /// menu closes.
    /// </summary>
    public void SaveGame(bool confirmed = false)
    {
        if (!confirmed && System.IO.File.Exists(FileManager.BuildLevelFilePath(FileManager.GetFolderSaves(), MakeValidFileName(saveloadInput.text))))
        {
            ShowConfirmation("SaveGame", "File already exists. Overwrite?");
        }
        else
        {
            MapSaver.Save(game, MakeValidFileName(saveloadInput.text));
            ShowMenu(-1);
        }
    }
    /// <summary>
    /// Replaces characters the platform forbids in file names with "_". Runs of forbidden
    /// characters become a single "_", e.g. "a//b" gives "a_b". Trailing dots become one "_", e.g.
    /// "name..." gives "name_".
    /// </summary>
    public static string MakeValidFileName(string name)
    {
        string invalidChars = System.Text.RegularExpressions.Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars()));
        // The character set is escaped with Regex.Escape so characters such as "\" or "]" are
        // taken literally inside the brackets.
        string invalidRegStr = string.Format(@"([{0}]*\.+$)|([{0}]+)", invalidChars);

        return Regex.Replace(name, invalidRegStr, "_");
    }

    /// <summary>
    /// Rebuilds each tile's per-player last-building record. All players' entries are reset to -1
    /// and the owner's entry is then set to the current building. Tiles with building id -1 or 14
    /// keep only the reset.
    /// </summary>
    public void ResetLastBuildingID(bool confirmed = false)
    {
        if (!confirmed)
        {
            ShowConfirmation("ResetLastBuildingID", "Are you sure you want to reset the last building ID for all tiles?");
        }
        else
        {
            for (int i = 0; i <= game.mapX + 1; i++)
            {
                for (int j = 0; j <= game.mapZ + 1; j++)
                {
                    // Tiles for which GetTileFromC returns null are skipped.
                    Tile t = game.GetTileFromC(new Vector3(i, 0, j));
                    if (t != null)
                    {
                        t = game.tiles[i, j];
                        for (int k = 0; k < game.playerCount; k++)
                        {
                            t.lastBuildingID[k] = -1;
                        }
                        if (t.buildingID != -1 && t.buildingID != 14)
                        {
                            t.lastBuildingID[t.player] = t.buildingID;
                        }
                    }
                }
            }
        }
    }

    public void ResetTime()
    {
        game.elapsedTime = 0;
        UpdateEditor();
    }

    /// <summary>
    /// Steps the edited player and wraps at both ends: +1 from the last player gives 0, and -1 from
    /// 0 gives the last. Networks and editor fields are then refreshed for the new player.
    /// </summary>
    public void CyclePlayer(int n)
    {
        game.currentPlayer += n;
        if (game.currentPlayer >= game.playerCount)
            game.currentPlayer = 0;
        if (game.currentPlayer < 0)
            game.currentPlayer = game.playerCount - 1;

        game.player = game.players[game.currentPlayer];
        game.modeChanged = true;

        game.UpdateNetworks();
        UpdateEditor();
    }

    public void TogglePlayerBuildingAvailable(int b)
    {
        game.player.buildingAvailable[b] = !game.player.buildingAvailable[b];
        UpdateUIBuildings(true);
    }

    /// <summary>
    /// Makes every upgrade of building b available whose index is at most v and unavailable above
    /// it. For example, v = 1 enables indices 0 and 1, and v = -1 disables them all.
    /// </summary>
    public void SetPlayerMaxUpgrade(int b, int v)
    {
        foreach (Upgrade u in game.player.upgrades)
        {
            if (u.buildingID == b)
            {
                u.available = v >= u.index;
            }
        }
        UpdateEditor();
    }

    public void SetPlayerBuildingDensity(int b, float d)
    {
        game.player.aiBuildingBuildWeight[b] = d;
        UpdateEditor();
    }

    /// <summary>
    /// All three channels must parse or nothing changes and the fields revert. Values are divided
    /// by 255 and clamped to 0..1, so 300 acts as 255 and -20 as 0.
    /// </summary>
    public void SetPlayerColorUI()
    {
        int r;
        if (!int.TryParse(playersColorRInput.text, out r))
        {
            UpdateEditor();
            return;
        }

        int g;
        if (!int.TryParse(playersColorGInput.text, out g))
        {
            UpdateEditor();
            return;
        }

        int b;
        if (!int.TryParse(playersColorBInput.text, out b))
        {
            UpdateEditor();
            return;
        }

        game.player.SetColor(Mathf.Clamp(r / 255f, 0, 1), Mathf.Clamp(g / 255f, 0, 1), Mathf.Clamp(b / 255f, 0, 1));
        UpdateEditor();
    }

    public void SetPlayerBuildDelayUI(string value) //increment
    {
        value = (value == "UI") ? playersBuildDelayInput.text : (float.Parse(value) + game.player.aiBuildDelay).ToString();

        float v;
        if (float.TryParse(value, out v))
        {
            SetPlayerBuildDelay(v);
        }
        else
        {
            UpdateEditor();
        }
    }

    public void SetPlayerDifficulty(int v)
    {
        game.player.SetDifficulty(Mathf.Clamp(v, 0, Game.difficultyName.Count - 1));
        UpdateEditor();
    }
    public void SetPlayerDifficultyUI(string value) //increment
    {
        value = (value == "UI") ? playersDifficultyInput.text : (int.Parse(value) + game.player.difficulty).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            SetPlayerDifficulty(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    /// <summary>
    /// The AI build delay is kept between 0.1 and 9999. Build density below is kept between 1 and
    /// 6.
    /// </summary>
    public void SetPlayerBuildDelay(float v)
    {
        game.player.SetBuildDelay(Mathf.Clamp(v, 0.1f, 9999f), true);
        UpdateEditor();
    }
    public void SetPlayerBuildDensityUI(string value) //increment
    {
        value = (value == "UI") ? playersBuildDensityInput.text : (int.Parse(value) + game.player.aiDensity).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            SetPlayerBuildDensity(v);
        }
        else
        {
            UpdateEditor();
        }
    }
    public void SetPlayerBuildDensity(int v)
    {
        game.player.SetDensity(Mathf.Clamp(v, 1, 6), true);
        UpdateEditor();
    }
    public void TogglePlayerRebuildOnly()
    {
        game.player.rebuildOnly = !game.player.rebuildOnly;
    }

    /// <summary>
    /// Turns every building off when all are on, and on otherwise. For example, one unavailable
    /// building makes the whole list available.
    /// </summary>
    public void SetAllBuildingsOnOff()
    {
        bool all = true;
        foreach (bool a in game.player.buildingAvailable)
        {
            all &= a;
        }

        for (int i = 0; i < game.player.buildingAvailable.Length; i++)
        {
            game.player.buildingAvailable[i] = !all;
        }

        UpdateEditor();
        UpdateUIBuildings(true);
    }

    /// <summary>
    /// Uses the same all-or-nothing rule for upgrade availability: if every upgrade is available
    /// all become unavailable, otherwise all become available.
    /// </summary>
    public void SetAllUpgradesOnOff()
    {
        bool all = true;
        foreach (Upgrade u in game.player.upgrades)
        {
            all &= u.available;
        }

        for (int i = 0; i < game.player.upgrades.Count; i++)
        {
            game.player.upgrades[i].available = !all;
        }

        UpdateEditor();
    }

    public void RandomizePlacementSeed()
    {
        UnityEngine.Random.InitState((int)(DateTime.Now.Millisecond * DateTime.Now.Second * 1000f));
        SetPlacementSeed(UnityEngine.Random.Range(0, 999999999).ToString());
    }
    /// <summary>
    /// Behaves like SetSeed but for starting-building placement. Only the starting buildings are
    /// regenerated, not the terrain.
    /// </summary>
    public void SetPlacementSeed(string seed)
    {
        if (CheckEditorLock())
            return;

        if (seed == "UI")
            seed = basesPlacementSeedInput.text;

        int s;
        if (int.TryParse(seed, out s))
        {
            if (!game.mapPlacementSeed.Equals(s))
            {
                game.mapPlacementSeed = s;
                game.GenerateStartingBuildings();
            }
        }
        UpdateEditor();
    }
    public void SetPlacementRandomUI()
    {
        SetPlacementRandom(basesRandomPlacementToggle.isOn);
    }
    public void SetPlacementRandom(bool set)
    {
        if (CheckEditorLock())
            return;

        game.mapPlacementRandom = set;
        game.GenerateStartingBuildings();
        UpdateEditor();
    }

    public void ToggleEvents()
    {
        ShowEvents(!events.activeSelf);
    }
    /// <summary>
    /// Opening the events panel also opens the editor. The dropdown is rebuilt with one entry per
    /// event, and event eventID is selected without firing the dropdown callback. UpdateElements is
    /// then called directly to show the selected event.
    /// </summary>
    public void ShowEvents(bool show, int eventID = 0)
    {
        events.SetActive(show);
        if (show)
        {
            if (!game.modeEdit)
                ShowEditor(true);
            eventsDropdown.ClearOptions();
            List<string> options = new List<string>();
            for (int i = 0; i < game.events.events.Count; i++)
            {
                // Labels read "index - name", with a bracketed note for disabled or unlogged
                // events. For example, an event that is neither active nor logged reads "3 - Name
                // [Disabled,Not Logged]".
                string name = i + " - " + game.events.events[i].name;
                if (!game.events.events[i].active || !game.events.events[i].log)
                    name += " [";
                if (!game.events.events[i].active)
                    name += "Disabled";
                if (!game.events.events[i].active && !game.events.events[i].log)
                    name += ",";
                if (!game.events.events[i].log)
                    name += "Not Logged";
                if (!game.events.events[i].active || !game.events.events[i].log)
                    name += "]";
                options.Add(name);
            }
            eventsDropdown.AddOptions(options);
            SetDropdownValue(eventsDropdown, eventID);

            UpdateElements();
        }
    }
    /// <summary>
    /// Loads the event selected in the dropdown and rebuilds its trigger and action buttons. Both
    /// lists are stacked in one scroll area, and any selected element is cleared at the end.
    /// </summary>
    public void UpdateElements()
    {
        currentEvent = game.events.events[eventsDropdown.value];

        // Event names use the same filter as file names.
        eventName.onValidateInput = delegate (string input, int charIndex, char addedChar)
        {
            return ValidateFileNameCharacter(addedChar);
        };
        eventName.text = currentEvent.name;

        currentEventTriggers = new List<ElementButton>();
        currentEventActions = new List<ElementButton>();

        eventActiveToggle.isOn = currentEvent.active;
        eventLogToggle.isOn = currentEvent.log;

        Game.DestroyAllChildren2(eventTriggers.gameObject);
        Game.DestroyAllChildren2(eventActions.gameObject);

        eventTriggerHeader.localPosition = new Vector3(0, 0, 0);
        eventTriggers.localPosition = new Vector3(0, 0, 0);
        // The trigger header sits at 0 and rows start 38 units lower, 88 units apart. With two
        // triggers they sit at -38 and -126, the action header at -214, and the first action at
        // -252.
        float y = -38;
        for (int i = 0; i < currentEvent.triggers.Count; i++)
        {
            GameObject button = Instantiate(prefabUIElementButton, eventTriggers);
            button.GetComponent<RectTransform>().localPosition = new Vector3(0, y, 0);
            button.GetComponent<ElementButton>().Setup(game, "Trigger", i, currentEvent.triggers[i].GetElementDisplayText());
            currentEventTriggers.Add(button.GetComponent<ElementButton>());
            y -= 88;
        }

        eventActionHeader.localPosition = new Vector3(0, y, 0);
        eventActions.localPosition = new Vector3(0, 0, 0);
        y -= 38;
        for (int i = 0; i < currentEvent.actions.Count; i++)
        {
            GameObject button = Instantiate(prefabUIElementButton, eventActions);
            button.GetComponent<RectTransform>().localPosition = new Vector3(0, y, 0);
            button.GetComponent<ElementButton>().Setup(game, "Action", i, currentEvent.actions[i].GetElementDisplayText());
            currentEventActions.Add(button.GetComponent<ElementButton>());
            y -= 88;
        }

        // The scroll content height is the distance to the end of the last row.
        eventElementListContent.sizeDelta = new Vector3(0, -y);

        ShowElement(string.Empty, -1);
    }
    /// <summary>
    /// Name, active and log changes reopen the panel on the same event, so the dropdown label with
    /// its status note is rebuilt.
    /// </summary>
    public void SetEventName()
    {
        currentEvent.name = eventName.text;
        ShowEvents(true, eventsDropdown.value);
    }
    public void ToggleEventActive()
    {
        currentEvent.active = !currentEvent.active;
        ShowEvents(true, eventsDropdown.value);
    }
    public void ToggleEventLog()
    {
        currentEvent.log = !currentEvent.log;
        ShowEvents(true, eventsDropdown.value);
    }
    public void AddEvent()
    {
        game.events.AddEvent();
        ShowEvents(true, game.events.events.Count - 1);
    }
    /// <summary>
    /// For each camera-related variable of the current element, writes the matching camera value
    /// into its input and applies it. The same conversions as the edit-mode readout are used.
    /// Variables of other types are left as they are.
    /// </summary>
    public void EventUserCameraValues()
    {
        for (int i = 0; i < currentElement.eventElement.varType.Length; i++)
        {
            switch (currentElement.eventElement.varType[i])
            {
                case "Tile X":
                    eventUIElementVariables[i].input.text = ((int)Game.PtoC(game.cameraPosition.transform.localPosition).x).ToString();
                    eventUIElementVariables[i].UpdateValue();
                    break;
                case "Tile Y":
                    eventUIElementVariables[i].input.text = ((int)Game.PtoC(game.cameraPosition.transform.localPosition).z).ToString();
                    eventUIElementVariables[i].UpdateValue();
                    break;
                case "Zoom":
                    eventUIElementVariables[i].input.text = ((int)(-game.mainCamera.transform.localPosition.z)).ToString();
                    eventUIElementVariables[i].UpdateValue();
                    break;
                case "Tilt":
                    eventUIElementVariables[i].input.text = Mathf.RoundToInt(game.cameraPosition.transform.localRotation.eulerAngles.x).ToString();
                    eventUIElementVariables[i].UpdateValue();
                    break;
                case "Rotation":
                    eventUIElementVariables[i].input.text = Mathf.RoundToInt(game.cameraPosition.transform.localRotation.eulerAngles.y).ToString();
                    eventUIElementVariables[i].UpdateValue();
                    break;
            }
        }
    }
    public void CopyEvent()
    {
        game.events.events.Add(currentEvent.Copy());
        ShowEvents(true, game.events.events.Count - 1);
    }
    /// <summary>
    /// The first event cannot be deleted. After a deletion the panel shows the last event.
    /// </summary>
    public void DeleteEvent()
    {
        if (eventsDropdown.value == 0)
            return;
        game.events.events.Remove(currentEvent);
        ShowEvents(true, game.events.events.Count - 1);
    }

    public void AddElement(string type)
    {
        currentEvent.AddElement(type);
        UpdateElements();
    }
    /// <summary>
    /// Selects trigger or action i of the current event, or clears the selection when t is empty.
    /// The type dropdown is filled and set to the element's current type without firing its
    /// callback. The chosen button is then highlighted.
    /// </summary>
    public void ShowElement(string t, int i)
    {
        currentElementID = i;
        eventElementTypeText.gameObject.SetActive(t != string.Empty);
        eventElementDropdown.gameObject.SetActive(t != string.Empty);
        eventElementHelpText.gameObject.SetActive(t != string.Empty);
        eventUseCameraValues.gameObject.SetActive(false);

        if (t != string.Empty)
        {
            currentElement = t == "Trigger" ? currentEvent.triggers[i] : currentEvent.actions[i];
            currentElementType = t;
            if (t == "Trigger")
                currentElementButton = currentEventTriggers[i];
            else
                currentElementButton = currentEventActions[i];

            eventElementTypeText.text = t + ":";

            // The list starts with an empty entry, which sorts first, followed by the sorted names
            // of element types of kind t. An element with no type selects index 0.
            List<string> options = new List<string>();
            options.Add(string.Empty);
            foreach (EventElement e in game.events.eventElements)
            {
                if (e.type == t)
                {
                    options.Add(e.name);
                }
            }
            options.Sort();
            eventElementDropdown.ClearOptions();
            eventElementDropdown.AddOptions(options);

            SetDropdownValue(eventElementDropdown, currentElement.eventElement == null ? 0 : options.IndexOf(currentElement.eventElement.name));

            // Every button is reset to the prefab's colours. The selected one then gets its
            // pressed colour as its normal colour, so it stays highlighted.
            ColorBlock n = prefabUIElementButton.GetComponent<ElementButton>().button.colors;
            foreach (ElementButton eb in currentEventTriggers)
            {
                eb.button.colors = n;
            }
            foreach (ElementButton eb in currentEventActions)
            {
                eb.button.colors = n;
            }

            ColorBlock pressedButton = n;
            pressedButton.normalColor = pressedButton.pressedColor;
            currentElementButton.button.colors = pressedButton;
        }
        else
        {
            currentElement = null;
        }

        ShowElementInformation();
    }
    /// <summary>
    /// Finds the element type whose name matches the dropdown caption, or null for the empty entry.
    /// It applies that type to the current element when different and rebuilds one input row per
    /// variable, with help text assembled from the type and each variable.
    /// </summary>
    public void ShowElementInformation()
    {
        EventElement e = null;

        foreach (EventElement ele in game.events.eventElements)
        {
            if (ele.name == eventElementDropdown.captionText.text)
            {
                e = ele;
            }
        }

        eventElementHelpText.gameObject.SetActive(currentElement != null);

        Game.DestroyAllChildren2(eventElementVariablesArea.gameObject);
        
        if (currentElement == null) return;

        // Changing the dropdown changes the element's type, so the button label is refreshed to
        // describe the new type.
        if(e != currentElement.eventElement)
        { 
            currentElement.SetEventElement(e);
            UpdateCurrentElementButton();
        }
        

        eventUseCameraValues.gameObject.SetActive(false);

        if (e != null)
        {
            string s = currentElement.eventElement.helpText;
            foreach (string v in currentElement.eventElement.varType)
            {
                s += "\n" + EventElement.GetVariableHelpText(game, v);
                // The camera-values button is shown only for element type ids 7 through 11 that
                // have at least one variable.
                if (currentElement.eventElement.id >= 7 && currentElement.eventElement.id <= 11)
                {
                    eventUseCameraValues.gameObject.SetActive(true);
                }
            }
            eventElementHelpText.text = s;

            // Input fields under the element list content are removed from game.inputFieldsTemp
            // before the new variable inputs are added to it.
            InputField[] previousInputs = eventElementListContent.GetComponentsInChildren<InputField>();
            foreach (InputField f in previousInputs)
            {
                game.inputFieldsTemp.Remove(f);
            }

            eventUIElementVariables = new List<UIElementVariable>();

            // Variable rows are stacked downward by the height of each row's input.
            float y = 0;
            for (int i = 0; i < currentElement.eventElement.varType.Length; i++)
            {
                UIElementVariable variable = Instantiate(prefabUIElementVariableInput, eventElementVariablesArea).GetComponent<UIElementVariable>();
                eventUIElementVariables.Add(variable);
                variable.Setup(game, i, currentElement.eventElement.varType[i], currentElement.@var[i]);
                variable.rectTransform.localPosition = new Vector3(0, y, 0);
                y -= variable.rectTransformInput.sizeDelta.y;
                game.inputFieldsTemp.Add(variable.input);
            }
        }
        else
        {
            eventElementHelpText.text = string.Empty;
        }
    }
    public void UpdateCurrentElementButton()
    {
        currentElementButton.text.text = currentElement.GetElementDisplayText();
    }
    /// <summary>
    /// Appends a new element of the same kind, which is the last in its list. It then copies the
    /// type and every variable value into it, so the copy matches the original.
    /// </summary>
    public void CopyElement()
    {
        if (currentElement == null)
            return;
        currentEvent.AddElement(currentElementType);
        Element copy = currentElementType == "Trigger" ? currentEvent.triggers[currentEvent.triggers.Count - 1] : currentEvent.actions[currentEvent.actions.Count - 1];
        copy.SetEventElement(currentElement.eventElement);
        for (int i = 0; i < currentElement.var.Length; i++)
        {
            copy.@var[i] = currentElement.@var[i];
        }
        UpdateElements();
    }
    /// <summary>
    /// Swaps the selected element with its neighbour above or below within its own list. s is the
    /// position it moves to. At either end nothing is swapped, and the panel is not rebuilt.
    /// </summary>
    public void MoveElement(bool up)
    {
        int i = 0;
        int s = 0;
        Element neighbour = null;
        bool b = false;
        if (up)
        {
            if (currentElementType == "Trigger")
            {
                i = currentEvent.triggers.IndexOf(currentElement);
                s = i - 1;

                if (i > 0)
                {
                    neighbour = currentEvent.triggers[s];
                    currentEvent.triggers[s] = currentElement;
                    currentEvent.triggers[i] = neighbour;
                    b = true;
                }
            }
            else
            {
                i = currentEvent.actions.IndexOf(currentElement);
                s = i - 1;

                if (i > 0)
                {
                    neighbour = currentEvent.actions[s];
                    currentEvent.actions[s] = currentElement;
                    currentEvent.actions[i] = neighbour;
                    b = true;
                }
            }
        }
        else
        {
            if (currentElementType == "Trigger")
            {
                i = currentEvent.triggers.IndexOf(currentElement);
                s = i + 1;

                if (i < currentEvent.triggers.Count - 1)
                {
                    neighbour = currentEvent.triggers[s];
                    currentEvent.triggers[s] = currentElement;
                    currentEvent.triggers[i] = neighbour;
                    b = true;
                }
            }
            else
            {
                i = currentEvent.actions.IndexOf(currentElement);
                s = i + 1;

                if (i < currentEvent.actions.Count - 1)
                {
                    neighbour = currentEvent.actions[s];
                    currentEvent.actions[s] = currentElement;
                    currentEvent.actions[i] = neighbour;
                    b = true;
                }
            }
        }
        // After a swap the lists are rebuilt and the moved element is selected again at its new
        // index.
        if (b)
        {
            UpdateElements();
            ShowElement(currentElementType, s);
        }
    }
    /// <summary>
    /// Removes the selected element from the list named by currentElementType and rebuilds the
    /// panel, which also clears the selection.
    /// </summary>
    public void DeleteElement()
    {
        if (currentElementType == "Trigger")
        {
            currentEvent.triggers.Remove(currentElement);
        }
        else
        {
            currentEvent.actions.Remove(currentElement);
        }
        UpdateElements();
    }
    /// <summary>
    /// Stores the new text for variable i of the selected element and refreshes its button label.
    /// </summary>
    public void UpdateElementVariable(int i, string v)
    {
        currentElement.var[i] = v;
        UpdateCurrentElementButton();
    }

    /// <summary>
    /// Copies every setting into its control and rebuilds the resolution list from the modes the
    /// screen reports, so the list order matches Screen.resolutions.
    /// </summary>
    public void UpdateSettings()
    {
        settingsMusicVolumeInput.text = game.settings.musicVolume.ToString();
        settingsEffectsVolumeInput.text = game.settings.effectsVolume.ToString();

        settingsUIScaleText.text = "UI Scale <color=white>[" + game.controlUIScale + "]</color>";
        settingsUIScaleInput.text = game.settings.uiScale.ToString();

        settingsFullScreenToggle.isOn = game.settings.fullscreen;
        settingsShadowsToggle.isOn = game.settings.shadows;
        settingsAutopauseToggle.isOn = game.settings.autopause;

        settingsHideDisplayText.text = "Hide Display <color=white>[Shift + " + game.controlHideDisplay + "]</color>";
        settingsHideDisplayToggle.isOn = game.settings.hideDisplay;
        settingsShowHealthbarsToggle.isOn = game.settings.showHealthBars;

        settingsMoveMapToggle.isOn = game.settings.moveMapScreenEdge;
        settingsRotateSpeedInput.text = game.settings.rotateSpeed.ToString();
        settingsZoomSpeedInput.text = game.settings.zoomSpeed.ToString();
        settingsPanSpeedInput.text = game.settings.panSpeed.ToString();

        Resolution[] resolutions = Screen.resolutions;
        settingsResolution.ClearOptions();
        int s = -1;
        List<string> options = new List<string>();
        foreach (Resolution res in resolutions)
        {
            options.Add(res.width + " x " + res.height);
            if (Screen.width == res.width && Screen.height == res.height)
            {
                s = options.Count - 1;
            }
        }
        // When the current screen size is not among the reported modes, the last entry is
        // selected.
        if (s == -1)
        {
            s = options.Count - 1;
        }

        settingsResolution.AddOptions(options);
        SetDropdownValue(settingsResolution, s);
    }

    /// <summary>
    /// The volume setters, like the other settings setters, take "UI" or a step and call
    /// UpdateSettings even when parsing fails, so the box shows the stored value again.
    /// </summary>
    public void SetMusicVolumeUI(string value) //increment
    {
        value = (value == "UI") ? settingsMusicVolumeInput.text : (int.Parse(value) + game.settings.musicVolume).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            game.settings.SetMusicVolume(v);
        }
        UpdateSettings();
    }

    public void SetEffectsVolumeUI(string value) //increment
    {
        value = (value == "UI") ? settingsEffectsVolumeInput.text : (int.Parse(value) + game.settings.effectsVolume).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            game.settings.SetEffectsVolume(v);
        }
        UpdateSettings();
    }

    /// <summary>
    /// The dropdown index is used directly as an index into Screen.resolutions. This relies on
    /// UpdateSettings having built the options in that same order.
    /// </summary>
    public void SetResolution()
    {
        Screen.SetResolution(Screen.resolutions[settingsResolution.value].width, Screen.resolutions[settingsResolution.value].height, Screen.fullScreen);
        game.settings.resolution = Screen.resolutions[settingsResolution.value].width + " x " + Screen.resolutions[settingsResolution.value].height;
    }

    /// <summary>
    /// After a scale change, every object in scaledObjects is rescaled at once.
    /// </summary>
    public void SetUIScaleUI(string value) //increment
    {
        value = (value == "UI") ? settingsUIScaleInput.text : (float.Parse(value) + game.settings.uiScale).ToString();

        float v;
        if (float.TryParse(value, out v))
        {
            game.settings.SetUIScale(v);
        }
        UpdateSettings();
        UpdateUIScale();
    }

    public void SetFullScreenUI()
    {
        game.settings.SetFullScreen(settingsFullScreenToggle.isOn);
        UpdateSettings();
    }

    public void SetShadowsUI()
    {
        game.settings.SetShadows(settingsShadowsToggle.isOn);
        UpdateSettings();
        UpdateShadows();
    }

    public void SetAutopauseUI()
    {
        game.settings.SetAutoPause(settingsAutopauseToggle.isOn);
        UpdateSettings();
    }

    public void SetHideDisplay()
    {
        game.settings.SetHideDisplay(settingsHideDisplayToggle.isOn);
        UpdateSettings();
        UpdateDisplay();
    }
    public void SetShowHealthBars()
    {
        game.settings.SetShowHealthBars(settingsShowHealthbarsToggle.isOn);
        UpdateSettings();
    }

    public void SetMoveMap()
    {
        game.settings.SetMoveMapScreenEdge(settingsMoveMapToggle.isOn);
        UpdateSettings();
    }
    public void SetRotateSpeed(string value) //increment
    {
        // As with metal, the float sum must come out whole for int.TryParse to accept it. A
        // fractional speed leaves the setting unchanged. The zoom and pan setters below behave the
        // same.
        value = (value == "UI") ? settingsRotateSpeedInput.text : (float.Parse(value) + game.settings.rotateSpeed).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            game.settings.SetRotateSpeed(v);
        }
        UpdateSettings();
    }

    public void SetZoomSpeed(string value) //increment
    {
        value = (value == "UI") ? settingsZoomSpeedInput.text : (float.Parse(value) + game.settings.zoomSpeed).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            game.settings.SetZoomSpeed(v);
            // Scroll sensitivity depends on the zoom speed, so it is refreshed only here.
            UpdateUIScroll();
        }
        UpdateSettings();
    }

    public void SetPanSpeed(string value) //increment
    {
        value = (value == "UI") ? settingsPanSpeedInput.text : (float.Parse(value) + game.settings.panSpeed).ToString();

        int v;
        if (int.TryParse(value, out v))
        {
            game.settings.SetPanSpeed(v);
        }
        UpdateSettings();
    }

    public void UpdateUIScale()
    {
        foreach (GameObject g in scaledObjects)
        {
            g.GetComponent<RectTransform>().localScale = new Vector3(game.settings.uiScale, game.settings.uiScale, 0);
        }
    }

    /// <summary>
    /// Sensitivity is zoomSpeed / 100 * 2, so a zoom speed of 50 gives 1 and 100 gives 2.
    /// </summary>
    public void UpdateUIScroll()
    {
        foreach (ScrollRect s in scrollingObjects)
        {
            s.scrollSensitivity = (game.settings.zoomSpeed / 100f * 2f);
        }
    }

    /// <summary>
    /// Switches shadow casting on the map bottom and all tile tops and sides. In both branches the
    /// map bottom never receives shadows and the sides always do; only casting, and receiving on
    /// the tops, follow the setting.
    /// </summary>
    public void UpdateShadows()
    {
        if (!game.settings.shadows)
        {
            game.mapBottom.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            game.mapBottom.GetComponent<MeshRenderer>().receiveShadows = false;
            foreach (MeshRenderer m in game.folderMapTops.GetComponentsInChildren<MeshRenderer>())
            {
                m.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                m.receiveShadows = false;
            }
            foreach (MeshRenderer m in game.folderMapSides.GetComponentsInChildren<MeshRenderer>())
            {
                m.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                m.receiveShadows = true;
            }
        }
        else
        {
            game.mapBottom.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            game.mapBottom.GetComponent<MeshRenderer>().receiveShadows = false;
            foreach (MeshRenderer m in game.folderMapTops.GetComponentsInChildren<MeshRenderer>())
            {
                m.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                m.receiveShadows = true;
            }
            foreach (MeshRenderer m in game.folderMapSides.GetComponentsInChildren<MeshRenderer>())
            {
                m.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                m.receiveShadows = true;
            }
        }
    }

    public void UpdateDisplay()
    {
        foreach (GameObject g in hiddenObjects)
        {
            g.SetActive(!game.settings.hideDisplay);
        }
    }

    /// <summary>
    /// Creates one hidden upgrade row per building of the current player whose type is not -1,
    /// indexed by building id. UpdateUpgrades later shows and positions the rows that have upgrades
    /// available.
    /// </summary>
    public void SetupUpgrades()
    {
        Game.DestroyAllChildren2(upgradeContent.gameObject);

        buildingUpgrades = new UIBuildingUpgrade[game.buildingData.Count];

        foreach (BuildingData d in game.player.buildingData)
        {
            if (d.type == -1)
                continue;

            GameObject g = Instantiate(prefabUIBuildingUpgrade, upgradeContent);
            g.SetActive(false);
            buildingUpgrades[d.id] = g.GetComponent<UIBuildingUpgrade>();
            buildingUpgrades[d.id].rectTransform = g.GetComponent<RectTransform>();
            buildingUpgrades[d.id].Setup(game, game.currentPlayer, d.id);
        }
    }

    public void UpdateUpgrades()
    {
        if (!game.modeUpgrades)
            return;

        upgradeAvailableText.text = (game.player.technology - game.player.technologySpent) + " Tech Available";
        upgradeUsedText.text = game.player.technologySpent + " Tech Used";

        // Rows follow type 0 to 2 and then build key 1 to 9. Each building with at least one
        // available upgrade takes the next 150-unit slot, and the others stay hidden.
        int y = 0;
        for (int j = 0; j <= 2; j++)
        {
            for (int k = 1; k <= 9; k++)
            {
                foreach (BuildingData d in game.player.buildingData)
                {
                    if (d.type != j || d.buildKey != k)
                        continue;
                    int c = 0;
                    foreach (Upgrade u in game.player.upgrades)
                    {
                        if (u.buildingID == d.id && u.available)
                            c++;
                    }
                    buildingUpgrades[d.id].gameObject.SetActive(c > 0);
                    if (c > 0)
                    {
                        buildingUpgrades[d.id].rectTransform.localPosition = new Vector3(0, y * -150, 0);
                        y++;
                    }
                }
            }
        }

        upgradeContent.sizeDelta = new Vector2(upgradeContent.sizeDelta.x, y * 150);
    }

    /// <summary>
    /// With on true, shows upgrade u 130 units above position. With on false, hides the popup when
    /// u is null, when it still shows u, or when u has a negative id.
    /// </summary>
    public void SetUpgradeHover(Upgrade u, bool on, Vector3 position)
    {
        if (on)
        {
            upgradePopup.gameObject.SetActive(true);
            upgradePopup.position = position + new Vector3(0, 130, 0);

            upgradePopupID = u.id;
            // Builds the level numeral from a fixed " I" plus a suffix. Index 0 gives "I", 1 gives
            // "II", 2 gives "III" and 3 gives "IV".
            upgradePopupName.text = game.buildingData[u.buildingID].name + " I";
            if (u.index == 1)
                upgradePopupName.text += "I";
            if (u.index == 2)
                upgradePopupName.text += "II";
            if (u.index == 3)
                upgradePopupName.text += "V";

            string s = "Technology: <color=white>" + u.cost + "</color>\n";
            s += u.GetDescription();

            upgradePopupText.text = s;
        }
        else
        {
            if (u == null)
            {
                upgradePopup.gameObject.SetActive(false);
            }
            else if (upgradePopupID == u.id || u.id < 0)
            {
                upgradePopup.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A value of -1 means the current player. Every upgrade of that player is locked again before
    /// AI processing, building data, territory and the build bar are recomputed.
    /// </summary>
    public void ResetUpgrades(int p = -1)
    {
        if (p == -1) p = game.currentPlayer;
        foreach (Upgrade u in game.players[p].upgrades)
        {
            u.unlocked = false;
        }
        game.players[p].ProcessAI();
        game.players[p].UpdateBuildingDataUpgrades();
        game.UpdateTileTerritory();
        UpdateUpgrades();
        game.ui.UpdateUIBuildings(true);
    }

    /// <summary>
    /// Creates one selection row per building of type 0 or higher, indexed by building id, then
    /// fills them at once.
    /// </summary>
    public void SetupSelection()
    {
        Game.DestroyAllChildren2(selectionBuildings.gameObject);

        selectionBuilding = new UIBuildingSelection[game.buildingData.Count];

        for (int i = 0; i < game.buildingData.Count; i++)
        {
            if (game.buildingData[i].type <= -1)
                continue;

            selectionBuilding[i] = Instantiate(prefabUIBuildingSelection, selectionBuildings).GetComponent<UIBuildingSelection>();
            selectionBuilding[i].Setup(game, i);
        }
        UpdateSelection();
    }
    public void UpdateSelection()
    {
        if (selection.gameObject.activeSelf)
        {
            // Each toggle is on when at least one selected tile uses that mode. This needs
            // modeTarget and modePriority in 0..3, and four toggles in each array.
            bool[] anyTarget = new bool[4];
            bool[] anyPriority = new bool[4];
            foreach (Tile t in game.selectionTiles)
            {
                anyTarget[t.modeTarget] = true;
                anyPriority[t.modePriority] = true;
            }
            for (int i = 0; i < 4; i++)
            {
                selectionTarget[i].isOn = anyTarget[i];
                selectionPriority[i].isOn = anyPriority[i];
            }
        }

        // The panels are rebuilt only when the game flags a selection change. The toggles above
        // are refreshed on every call while the panel is open.
        if (!game.selectionChanged)
            return;

        if (game.selectionTiles.Count > 0)
        {
            buildings.SetActive(false);
            selection.gameObject.SetActive(true);

            // Counts the selected tiles per building id; tiles without a building, id -1, are
            // skipped.
            int[] numOfBuildingInSelection = new int[game.buildingData.Count];
            foreach (Tile t in game.selectionTiles)
            {
                if (t.buildingID > -1)
                    numOfBuildingInSelection[t.buildingID]++;
            }

            // Buildings present in the selection fill a two-column grid in hotkey order. x is the
            // column 0 or 1 and y the row, and absent buildings still receive UpdateInfo with a
            // count of 0.
            int x = 0;
            int y = 0;
            for (int i = 0; i <= 2; i++)
            {
                for (int j = 1; j <= 9; j++)
                {
                    foreach (BuildingData d in game.player.buildingData)
                    {
                        if (d.type != i || d.buildKey != j)
                            continue;
                        selectionBuilding[d.id].UpdateInfo(x, y, numOfBuildingInSelection[d.id]);
                        if (numOfBuildingInSelection[d.id] > 0)
                        {
                            x++;
                            if (x > 1)
                            {
                                x = 0;
                                y++;
                            }
                        }
                    }
                }
            }
            // Widens the panel by 116 per grid step. Three building types end at x = 1 and y = 1,
            // giving (1 + 1) * 116 + 390 = 622.
            selection.sizeDelta = new Vector3((y + x) * 116 + 390, selection.sizeDelta.y);
        }
        else
        {
            buildings.SetActive(!game.settings.hideDisplay);
            selection.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Changes apply only when the edited player owns the selection. Each tile's current weapon
    /// target is cleared when its mode changes.
    /// </summary>
    public void SetTargetMode(int m)
    {
        if (game.currentPlayer == game.selectionPlayer)
            foreach (Tile t in game.selectionTiles)
            {
                t.modeTarget = m;
                t.weaponTarget = null;
            }
        UpdateSelection();
    }
    public void SetPriorityMode(int m)
    {
        if (game.currentPlayer == game.selectionPlayer)
            foreach (Tile t in game.selectionTiles)
            {
                t.modePriority = m;
                t.weaponTarget = null;
            }
        UpdateSelection();
    }

    /// <summary>
    /// Empties every dialogue queue, including the menu items, and hides the panel.
    /// </summary>
    public void ClearDialogue()
    {
        dialogueShowing = false;
        dialoguePanel.SetActive(false);
        dialogueType = new List<string>();
        dialogueMessage = new List<string>();
        dialogueBuildingID = new List<int>();
        dialogueUpgradeID = new List<int>();
        dialogueMenuItemTitle = new List<string>();
        dialogueMenuItemEventID = new List<int>();
    }
    /// <summary>
    /// "message", "menu" and "technology" entries are queued and shown at once if nothing is
    /// showing. "menu item" entries only collect buttons for a menu, so they must be added before
    /// their "menu" entry when no dialogue is open. Other types are ignored.
    /// </summary>
    public void AddDialogue(string type, string message = "", int var1 = 0, int var2 = 0)
    {
        switch (type)
        {
            case "message":
            case "menu":
            case "technology":
                dialogueType.Add(type);
                dialogueMessage.Add(message);
                dialogueBuildingID.Add(var1);
                dialogueUpgradeID.Add(var2);
                if (!dialogueShowing)
                {
                    ShowNextDialogue();
                }
                break;
            case "menu item":
                dialogueMenuItemTitle.Add(message);
                dialogueMenuItemEventID.Add(var1);
                break;
        }
    }
    public void ShowNextDialogue()
    {
        if (dialogueType.Count == 0)
        {
            ClearDialogue();
        }
        else
        {
            dialogueShowing = true;
            dialoguePanel.SetActive(true);

            dialogueDisplayMessages.SetActive(dialogueType[0] == "message");
            dialogueDisplayMenu.SetActive(dialogueType[0] == "menu");
            dialogueDisplayTechnology.SetActive(dialogueType[0] == "technology");

            switch (dialogueType[0])
            {
                case "message":
                    dialogueDisplayMessagesText.text = dialogueMessage[0];
                    break;
                case "menu":
                    // Shows a button for each collected menu item, up to eight. The items are not
                    // dequeued here and stay until ClearDialogue. dialogueDisplayMenuButton must
                    // have an entry for every item.
                    for (int i = 0; i < 8; i++)
                    {
                        dialogueDisplayMenuButton[i].gameObject.SetActive(dialogueMenuItemTitle.Count > i);
                    }
                    for (int i = 0; i < dialogueMenuItemTitle.Count; i++)
                    {
                        dialogueDisplayMenuButton[i].GetComponentInChildren<Text>().text = dialogueMenuItemTitle[i];
                    }
                    break;
                case "technology":
                    dialogueDisplayTechnologyTitle.text = game.buildingData[dialogueBuildingID[0]].name + (dialogueUpgradeID[0] == 1 ? " I" : "") + (dialogueUpgradeID[0] == 2 ? " II" : "") + (dialogueUpgradeID[0] == 3 ? " III" : "") + (dialogueUpgradeID[0] == 4 ? " IV" : "");
                    dialogueDisplayTechnologyImage.sprite = game.prefabBuildingSprites[dialogueBuildingID[0]];
                    if (dialogueUpgradeID[0] == 0)
                    {
                        dialogueDisplayTechnologyText.text = game.buildingData[dialogueBuildingID[0]].description;
                    }
                    else
                    {
                        // The upgrade id counts from 1 (I to IV), the upgrade index from 0. If several
                        // upgrades match, the description of the last one is kept.
                        foreach (Upgrade u in game.upgrades)
                        {
                            if (u.buildingID == dialogueBuildingID[0] && u.index == dialogueUpgradeID[0] - 1)
                            {
                                dialogueDisplayTechnologyText.text = u.GetDescription();
                            }
                        }
                    }
                    break;
            }
            // The front entry is removed as soon as it is displayed, so the next ShowNextDialogue
            // call shows the following entry, or closes the panel when none remain.
            dialogueType.RemoveAt(0);
            dialogueMessage.RemoveAt(0);
            dialogueBuildingID.RemoveAt(0);
            dialogueUpgradeID.RemoveAt(0);
        }
    }
    /// <summary>
    /// Activates the event stored for item b, ignoring ids outside the event list. It then clears
    /// all dialogue, including entries still queued.
    /// </summary>
    public void ClickDialogueMenuButton(int b)
    {
        int e = dialogueMenuItemEventID[b];
        if (e >= 0 && e < game.events.events.Count)
        {
            game.events.events[e].active = true;
        }
        ClearDialogue();
    }

    /// <summary>
    /// Marks the game ended, plays the matching sound and shows the result banner with a prompt.
    /// Victory offers only "Continue", which exits. Defeat offers "Restart" or "Quit".
    /// </summary>
    public void EndGame(bool win)
    {
        game.gameEnded = true;
        // Places the RectTransform found from the victory object, whose own transform is checked
        // first, at the horizontal centre and 60% of the screen height.
        gameEndVictory.GetComponentInParent<RectTransform>().position = new Vector3(Screen.width / 2f, Screen.height * 0.60f, 0);
        if (win)
        {
            game.CreateSoundEffect(28, game.mainCamera.transform.position);
            gameEndVictory.SetActive(true);
            ShowConfirmation("Victory", "Mission complete!", "Continue", string.Empty);
            // Campaign progress is recorded only for campaign missions with a mission id of 0 or
            // more, at the campaign difficulty.
            if (game.gameMode == "Campaign")
            {
                if (game.missionID > -1)
                {
                    game.settings.SetCampaignProgress(game.missionID, game.campaignDifficulty, 0, true);
                }
            }
        }
        else
        {
            game.CreateSoundEffect(31, game.mainCamera.transform.position);
            gameEndDefeat.SetActive(true);
            ShowConfirmation("Defeat", "Mission failed!", "Restart", "Quit");
        }
    }

    /// <summary>
    /// Sets a dropdown without triggering its inspector-assigned handler, which it expects at index
    /// 0. That listener is switched off, the value is set, and the listener is restored in
    /// RuntimeOnly state.
    /// </summary>
    public static void SetDropdownValue(Dropdown d, int v)
    {
        d.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
        d.value = v;
        d.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
    }
    /// <summary>
    /// Keeps letters, digits, space, hyphen and underscore. Any other character becomes the null
    /// character, which an InputField's onValidateInput treats as "do not insert".
    /// </summary>
    public static char ValidateFileNameCharacter(char c)
    {
        if ((c >= 'a' && c <= 'z') ||
            (c >= 'A' && c <= 'Z') ||
            (c >= '0' && c <= '9') ||
            (c == ' ') ||
            (c == '-') ||
            (c == '_'))
        {
            return c;
        }
        return (char)0;
    }
    /// <summary>
    /// Applies the same rule as the file-name filter but with a wider set, adding punctuation used
    /// in element variables as well as carriage return and line feed.
    /// </summary>
    public static char ValidateElementVariableCharacter(char c)
    {
        if ((c >= 'a' && c <= 'z') ||
            (c >= 'A' && c <= 'Z') ||
            (c >= '0' && c <= '9') ||
            (c == ' ') ||
            (c == '-') ||
            (c == '+') ||
            (c == '_') ||
            (c == '.') ||
            (c == '=') ||
            (c == '<') ||
            (c == '>') ||
            (c == '?') ||
            (c == '\\') ||
            (c == '/') ||
            (c == ',') ||
            (c == '\r') ||
            (c == '\n'))
        {
            return c;
        }
        return (char)0;
    }
}
