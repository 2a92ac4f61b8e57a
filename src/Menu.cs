/*
 * Drives the main menu scene: a rotating planet or a skirmish preview behind panels for the
 * campaign, skirmish and map editor modes, plus settings, controls, save/load and a shared
 * confirmation dialog. Switching mode clears selection, animates the camera out, regenerates the
 * planet once the zoom-out ends, then zooms back in; Update runs that sequence and blocks other
 * mouse input while the zoom is animating. Every route into a level first records the mission
 * through Settings.SetMission and then loads the "Level" scene. Editor maps live as level files
 * named after their mission, so creating, copying, moving, renaming and deleting keep the file,
 * the planet's mission list and the tile color in step before saving the mission data. Errors from
 * Start and Update become an "Error" confirmation whose second button quits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Steamworks;

public class Menu : MonoBehaviour
{
    public Camera mainCamera;
    public GameObject cameraPosition;

    /// <summary>
    /// Modifier states, refreshed by ManageInput each frame the camera zoom is not animating;
    /// Update's shortcut keys read the last refreshed values.
    /// </summary>
    public bool shift = false;
    public bool control = false;
    public bool alt = false;

    public Vector3 currentMousePosition = Vector3.zero;
    public Vector3 currentMousePositionWorld = Vector3.zero;
    public Vector3 currentMousePositionUI = Vector3.zero;

    public Vector3 previousMousePosition = Vector3.zero;
    public Vector3 previousMousePositionWorld = Vector3.zero;
    public Vector3 previousMousePositionUI = Vector3.zero;

    /// <summary>
    /// Drag anchors kept as state alongside the per-frame mouse positions; the methods here do not
    /// write them.
    /// </summary>
    public Vector3 currentMouseDownStart = Vector3.zero;
    public Vector3 cameraPositionStart = Vector3.zero;

    public bool currentMouseDown = false;
    public bool currentMouseRightDown = false;
    public bool mousePositionChanged = false;

    /// <summary>
    /// True while the camera is easing toward zoomTarget; during that time ManageInput is skipped
    /// and Update decides which of the planet and the preview is shown.
    /// </summary>
    public bool scrollLocked = false;
    public float zoomTarget = 0;

    public Settings settings;
    public Planet planet;
    public GameObject planetObject;
    public GameObject prefabPlanetTile;
    public string missionType = "Skirmish";
    public string missionTypePrevious;

    /// <summary>
    /// 1 means a planet regeneration is pending and will run on the first frame no zoom is
    /// animating; 0 means the current mode is fully shown.
    /// </summary>
    public int targetPhase = 0;

    public GamePreview gamePreview;

    public Transform lightDirection;

    public RectTransform[] clickBlocker;
    public bool clickBlocked = false;

    public Mission selectedMission;

    public List<GameObject> scaledObjects;   // Components whose scale should update when UI scale is changed
    public List<GameObject> hiddenObjects;   // Components that should disappear when game hides UI display

    public Button menuButtonCampaign;
    public Button menuButtonSkirmish;
    public Button menuButtonEditor;

    public InputField[] inputFields;

    public GameObject missionPanel;
    public Text missionName;
    public Text missionDescription;
    public Sprite[] prefabBuildingSprites;

    public GameObject campaignPanel;
    public Text campaignNumber;
    public Text campaignName;
    public Text campaignDescription;
    public Image[] campaignNewBuildings;
    public Image[] campaignNewUpgrades;
    public Text[] campaignNewUpgradeLabels;
    /// <summary>
    /// -1 when no campaign panel is open, otherwise the value last passed to ShowCampaignMap.
    /// </summary>
    public int campaignMissionSelected = 0;
    public Dropdown campaignDifficultyDropdown;
    public GameObject campaignDifficultyPanel;
    public GameObject campaignDifficultyPopup;

    public GameObject[] editorMenu;
    public Toggle[] editorNewTypeToggle;
    /// <summary>
    /// -1 until a type toggle is chosen; 0 to 2 map to the three "Editor-New-" mission types, and 2
    /// needs a save file picked from the list.
    /// </summary>
    public int editorNewType = -1;
    public InputField editorNewNameText;
    public RectTransform editorNewFileList;
    public GameObject prefabUIFileName;
    public string editorNewFileName = string.Empty;
    /// <summary>
    /// Which editor panel is open: -1 none, 0 the create-new-map screen, 1 the details of the
    /// selected saved map; any other index just shows that panel.
    /// </summary>
    public int editorMenuID = -1;
    public Text editorMapName;
    /// <summary>
    /// Set while waiting for a target tile after MoveMap or CopyMap was called with no tile; Escape
    /// and ShowEditorMenu clear both.
    /// </summary>
    public bool editorMapMove = false;
    public bool editorMapCopy = false;
    public Button editorButtonFinalize;
    public Button editorButtonRevert;
    public Button editorButtonEdit;
    public InputField editorDescriptionInput;

    public GameObject menuObject;
    public GameObject saveloadObject;
    public GameObject controlsObject;
    public GameObject settingsObject;

    public RectTransform saveloadContent;
    public InputField saveloadInput;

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

    public RectTransform confirmationPanel;
    public Text confirmationText;
    public Text confirmationButton1;
    public Text confirmationButton2;
    /// <summary>
    /// Key that ConfirmationAction uses to route the button press; an empty string makes the dialog
    /// a plain message.
    /// </summary>
    public string confirmationAction;
    public InputField confirmationInput;

    public KeyCode controlCameraUp = KeyCode.W;
    public KeyCode controlCameraLeft = KeyCode.A;
    public KeyCode controlCameraRight = KeyCode.D;
    public KeyCode controlCameraDown = KeyCode.S;
    public KeyCode controlUIScale = KeyCode.U;
    public KeyCode controlHideDisplay = KeyCode.H;
    public KeyCode controlEscape = KeyCode.Escape;

    void Start()
    {
        try
        {
            // Forces a regeneration and zoom-in on the first Update, after the instant zoom-out
            // below.
            targetPhase = 1;
            gamePreview.gameObject.SetActive(false);

            // Settings.missionType holds the menu mode to return to; anything other than the two
            // menu values opens the campaign.
            settings.LoadData();
            if (settings.missionType == "Menu-Skirmish")
            {
                missionType = "Skirmish";
            }
            else if (settings.missionType == "Menu-Editor")
            {
                missionType = "Editor";
            }
            else
            {
                missionType = "Campaign";
            }
            // missionType already equals the argument here, so SetMissionType only sets buttons
            // and text and skips its reset branch, which would touch the planet before it is
            // created on the next line.
            SetMissionType(missionType);

            planet = new Planet();
            planet.Generate(this, missionType);

            ShowCampaignMap(-1);
            ShowEditorMenu(-1);

            // Starts fully zoomed out without animation, matching the -750 threshold that hides
            // the planet during transitions.
            SetZoomTarget(-750, true);

            Time.timeScale = 1;
            confirmationPanel.gameObject.SetActive(false);
            ShowMenu(false);

            UpdateSettings();
            UpdateDisplay();
            UpdateUIScale();
            ShowCampaignDifficultyPopup(false);
        }
        catch (Exception exception)
        {
            HandleException(exception, this);
        }
    }

    /// <summary>
    /// Updates the mode buttons and description for the given mode; when the mode actually changes
    /// it also remembers the old one, clears the selection, closes the campaign and editor panels
    /// and starts the zoom-out that Update follows with a regeneration.
    /// </summary>
    public void SetMissionType(string type)
    {
        // The active mode's button is disabled so it cannot be clicked again.
        menuButtonCampaign.interactable = type != "Campaign";
        menuButtonSkirmish.interactable = type != "Skirmish";
        menuButtonEditor.interactable = type != "Editor";

        if (type == "Campaign")
        {
            // Reloads saved data so the dropdown shows the stored campaign difficulty;
            // SetDropdownValue keeps this from firing SetCampaignDifficulty.
            settings.LoadData();
            SetDropdownValue(campaignDifficultyDropdown, settings.campaignDifficulty);
        }

        campaignDifficultyPanel.SetActive(type == "Campaign");
        ShowCampaignDifficultyPopup(false);

        missionPanel.SetActive(true);
        missionName.text = type;
        if (type == "Campaign") missionDescription.text = "This is the main campaign for Hexogin.\n\nClick on a tile to preview the mission. Red tiles are not available until you progress further through the campaign. Orange tiles are available missions that you have not completed yet. Green tiles are completed missions that you can play again with tech you've gained from later missions.\n\nChange the difficulty below to set how hard the campaign is. Completing harder difficulties will complete the easier version of it. Progress is tracked separately for each difficulty setting.\n\nRight click and drag the mouse to rotate the planet.";
        if (type == "Skirmish") missionDescription.text = "Skirmish maps allow you to quickly generate random maps and play them.\n\nUse the settings on the right to create your map. There are many settings you can adjust to modify how the map is generated. Once you are satisfied with the map, number of players and difficulty press Play to start the map.\n\nThese settings are saved.\n\nRight click and drag the mouse to rotate the map.";
        if (type == "Editor") missionDescription.text = "In the editor you can create your own custom maps and add scripted events for highly customizable levels.\n\nSelect a blue tile to get started. Select the type of map you want, give it a name, then click Create. In the map editor you will have many options available to customize the map, players and scripted events.\n\nFor saved maps select the map tile to modify the name, descripion or play/edit the map.\n\nRight click and drag the mouse to rotate the planet.";

        // Pushes any pending achievement stats to Steam each time the mode is set, only when the
        // Steam API started.
        if (SteamManager.Initialized)
        {
            SteamAPI.RunCallbacks();
            SteamUserStats.StoreStats();
        }

        if (type != missionType)
        {
            // Kept so Update can keep the skirmish preview visible while zooming out of Skirmish
            // into another mode.
            missionTypePrevious = missionType;
            missionType = type;
            targetPhase = 1;
            selectedMission = null;
            SetZoomTarget(-750);
            ShowEditorMenu(-1);
            ShowCampaignMap(-1);
        }
    }

    void Update()
    {
        try
        {
            // Regeneration waits for the zoom-out started by SetMissionType to finish, so the
            // planet is rebuilt while it is hidden at -750.
            if (targetPhase > 0)
            {
                if (targetPhase == 1 && !scrollLocked)
                {
                    planet.Generate(this, missionType);
                    targetPhase = 0;

                    // Sync camera move and zoom
                    if (missionType == "Skirmish")
                    {
                        // Skirmish shows a flat preview, so the camera tilts to 45 degrees and
                        // zooms to -20; other modes face the planet level at -5 with matching
                        // light.
                        SetZoomTarget(-20);
                        Vector3 euler = cameraPosition.transform.localRotation.eulerAngles;
                        cameraPosition.transform.localRotation = Quaternion.Euler(45, euler.y, 0);
                        lightDirection.localRotation = Quaternion.Euler(46, 186, 0);
                    }
                    else
                    {
                        SetZoomTarget(-5);
                        Vector3 euler = cameraPosition.transform.localRotation.eulerAngles;
                        cameraPosition.transform.localRotation = Quaternion.Euler(0, euler.y, 0);
                        lightDirection.localRotation = Quaternion.Euler(0, 180, 0);
                    }
                }
            }

            if (planetObject != null)
            {
                // Idle spin of 5 degrees per second in unscaled time, so it keeps turning even if
                // the time scale is changed.
                if (missionType != "Editor" || editorMenuID == -1) // Rotate the planet unless an editor menu is open
                {
                    if (!settingsObject.activeSelf && planet.hoverTile == -1) // Don't rotate while settings are open or a tile is hovered
                    {
                        planetObject.transform.Rotate(0f, 5 * Time.unscaledDeltaTime, 0f);
                    }
                }
            }

            if (scrollLocked)
            {
                float zoom = mainCamera.transform.localPosition.z;
                bool moveIn = zoomTarget < zoom;
                // Exponential ease: each frame closes a share of the remaining distance. Example:
                // zoom -750, target -5, deltaTime 0.02 gives -750 - (-745 * 0.08) = -690.4.
                zoom -= (zoom - zoomTarget) * Time.deltaTime * 4;

                // Check if we have bounced outside of zoomTarget, then we've reached our target
                if ((moveIn && zoom < zoomTarget + 0.25f) || (!moveIn && zoom > zoomTarget - 0.25f))
                {
                    // Clamps an overshoot past the target back onto it.
                    if ((moveIn && zoom < zoomTarget) || (!moveIn && zoom > zoomTarget)) // Set final position in bounds
                    {
                        zoom = zoomTarget;
                    }
                    scrollLocked = false;
                }

                // The planet is hidden while zoomed out past -500, while the skirmish preview is
                // up, and while leaving Skirmish before regeneration.
                planetObject.SetActive(!(zoom < -500 || (missionType == "Skirmish" && targetPhase == 0) || (missionTypePrevious == "Skirmish" && targetPhase == 1)));
                // The preview shows in Skirmish after regeneration, or while zooming out of
                // Skirmish until the camera passes -500, so the old view stays visible during the
                // transition.
                gamePreview.gameObject.SetActive(missionType == "Skirmish" && targetPhase == 0 || missionTypePrevious == "Skirmish" && targetPhase == 1 && zoom > -500);
                gamePreview.editor.SetActive(gamePreview.gameObject.activeSelf);
                // Setup runs every animating frame the preview is visible.
                if (gamePreview.gameObject.activeSelf) gamePreview.Setup(this);

                mainCamera.transform.localPosition = new Vector3(mainCamera.transform.localPosition.x, mainCamera.transform.localPosition.y, zoom);
            }
            else
            {
                ManageInput();
            }

            // Esc button
            if (Input.GetKeyDown(controlEscape))
            {
                // Escape closes everything open at once, clearing copy/move modes too; with
                // nothing open it opens the menu.
                if (campaignPanel.activeSelf || editorMapCopy || editorMapMove || confirmationPanel.gameObject.activeSelf ||
                     editorMenuID != -1 || menuObject.activeSelf)
                {
                    editorMapCopy = false;
                    editorMapMove = false;
                    confirmationPanel.gameObject.SetActive(false);
                    ShowMenu(false);
                    ShowCampaignMap(-1);
                    ShowEditorMenu(-1);
                }
                else
                {
                    ShowMenu(true);
                }
            }

            // Shortcut keys
            bool inputFieldSelected = false;
            // Shortcuts are ignored while any listed input field has focus, so typing a name does
            // not change the UI scale or hide the display.
            foreach (InputField input in inputFields)
            {
                inputFieldSelected |= input.isFocused;
            }

            if (!inputFieldSelected)
            {
                // U raises the UI scale by 0.25 and Shift+U lowers it; Settings.SetUIScale
                // receives the new value and the widgets and scaled objects are refreshed from
                // settings afterward.
                if (Input.GetKeyDown(controlUIScale) && !shift)
                {
                    settings.SetUIScale(settings.uiScale + 0.25f);
                    UpdateSettings();
                    UpdateUIScale();
                }

                if (Input.GetKeyDown(controlUIScale) && shift)
                {
                    settings.SetUIScale(settings.uiScale - 0.25f);
                    UpdateSettings();
                    UpdateUIScale();
                }

                if (Input.GetKeyDown(controlHideDisplay) && shift)
                {
                    settings.SetHideDisplay(!settings.hideDisplay);
                    UpdateSettings();
                    UpdateDisplay();
                }
            }
        }
        catch (Exception exception)
        {
            HandleException(exception, this);
        }
    }

    /// <summary>
    /// Writes a 4096 by 4096 star field to stars.png in the saves folder: black everywhere, then
    /// 10000 white pixels, 1000 2x2 and 250 3x3 white squares at random positions.
    /// </summary>
    public void GenerateStarImage()
    {
        // Generate white noise stars and save to saves folder
        int textureSize = 4096;
        int textureSizeMod = 4096;

        Texture2D texture = new Texture2D(textureSize, textureSizeMod);
        for (int x = 0; x < textureSize; x++)
        {
            for (int y = 0; y < textureSizeMod; y++)
            {
                texture.SetPixel(x, y, Color.black);
            }
        }
        for (int a = 0; a < 10000; a++) // single pixels
        {
            // Random.Range with ints excludes its upper bound, so pixels land in 0 to 4094; the
            // square loops subtract 3 and 4 so each square stays inside the texture.
            texture.SetPixel(UnityEngine.Random.Range(0, textureSizeMod - 1), UnityEngine.Random.Range(0, textureSizeMod - 1), Color.white);
        }
        for (int b = 0; b < 1000; b++) // 2x2
        {
            int x = UnityEngine.Random.Range(0, textureSizeMod - 3);
            int y = UnityEngine.Random.Range(0, textureSizeMod - 3);
            for (int c = 0; c < 2; c++)
            {
                for (int d = 0; d < 2; d++)
                {
                    texture.SetPixel(x + c, y + d, Color.white);
                }
            }
        }
        for (int e = 0; e < 250; e++) // 3x3
        {
            int x = UnityEngine.Random.Range(0, textureSizeMod - 4);
            int y = UnityEngine.Random.Range(0, textureSizeMod - 4);
            for (int f = 0; f < 3; f++)
            {
                for (int g = 0; g < 3; g++)
                {
                    texture.SetPixel(x + f, y + g, Color.white);
                }
            }
        }

        texture.Apply();

        byte[] bytes = texture.EncodeToPNG();
        // The texture is only needed for its PNG bytes, so it is destroyed before writing the
        // file.
        Destroy(texture);

        File.WriteAllBytes(FileManager.GetFolderSaves() + "/stars.png", bytes);
    }

    /// <summary>
    /// Reads modifiers and mouse state, decides whether the pointer is over a blocking panel,
    /// rotates the camera on right drag and zooms on the wheel; it runs only when no zoom is
    /// animating.
    /// </summary>
    public void ManageInput()
    {
        shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        control = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);

        // Previous positions hold the last frame's values, so the drag below works from per-frame
        // deltas.
        previousMousePosition = currentMousePosition;
        previousMousePositionUI = currentMousePositionUI;
        previousMousePositionWorld = currentMousePositionWorld;
        currentMousePositionUI = Input.mousePosition;
        currentMouseRightDown = Input.GetMouseButton(1);
        mousePositionChanged |= (previousMousePosition != currentMousePosition);

        // Check if mouse click is valid
        clickBlocked = false;
        Vector2 mousePosition = Input.mousePosition;

        // Any active blocker rect under the pointer stops zooming; the first hit is enough.
        foreach (RectTransform rect in clickBlocker)
        {
            if (rect.gameObject.activeSelf)
            {
                if (RectTransformToScreenSpace(rect).Contains(mousePosition))
                {
                    clickBlocked = true;
                    break;
                }
            }
        }

        // Rotate camera
        if (currentMouseRightDown && !shift)
        {
            float value;
            Vector3 rotation = cameraPosition.transform.localRotation.eulerAngles;

            // Vertical drag tilts: pixel delta / 10 * rotateSpeed/100 * deltaTime * 100. Example:
            // 20 pixels at speed 100 and deltaTime 0.016 changes the tilt by 3.2 degrees.
            value = rotation.x - ((currentMousePositionUI.y - previousMousePositionUI.y) / 10 * (settings.rotateSpeed / 100.0f) * Time.unscaledDeltaTime * 100);
            if (missionType == "Skirmish")
            {
                // Euler angles come back in 0 to 360. Skirmish keeps the tilt between 20 and 90;
                // values below 20, including negatives from the subtraction, snap to 20.
                if (value > 90 && value < 180) value = 90;
                if (value < 20) value = 20;
            }
            else
            {
                // Elsewhere the tilt stays within 45 degrees above and 35 below level; 325 is the
                // wrapped form of -35.
                if (value > 45 && value < 180) value = 45;
                if (value > 180 && value < 325) value = 325;
            }
            float y = rotation.y + ((currentMousePositionUI.x - previousMousePositionUI.x) / 10 * (settings.rotateSpeed / 100.0f) * Time.unscaledDeltaTime * 100);
            cameraPosition.transform.localRotation = Quaternion.Euler(value, y, 0f);
        }

        if (clickBlocked) return;

        // Zoom
        if (Math.Abs(Input.GetAxis("Mouse ScrollWheel")) > float.Epsilon)
        {
            // The step is multiplied by the current z, so scrolling moves further when far out.
            // Clamped to -100..-5 in Skirmish and -25..-5 otherwise; x and y are reset to 0.
            mainCamera.transform.localPosition = new Vector3(0, 0, Mathf.Clamp(mainCamera.transform.localPosition.z - (Input.GetAxis("Mouse ScrollWheel") * 10 * (settings.zoomSpeed / 100.0f) * Time.unscaledDeltaTime) * mainCamera.transform.localPosition.z, missionType == "Skirmish" ? -100 : -25, -5));
        }
    }

    /// <summary>
    /// instant moves the camera at once and unlocks input; otherwise Update eases toward z and
    /// input stays locked until it arrives.
    /// </summary>
    public void SetZoomTarget(float z, bool instant = false)
    {
        if (instant)
        {
            mainCamera.transform.localPosition = new Vector3(mainCamera.transform.localPosition.x, mainCamera.transform.localPosition.y, z);
            scrollLocked = false;
        }
        else
        {
            scrollLocked = true;
            zoomTarget = z;
        }
    }

    public void ExitGame()
    {
        Debug.Log("Exit game");
        Application.Quit();
    }

    public void PlayGame(string type, int level = 0)
    {
        // Name and file are left empty for these generated missions; the level scene reads the
        // rest from settings.
        settings.SetMission(type, level, String.Empty, String.Empty);
        SceneManager.LoadScene("Level");
    }

    /// <summary>
    /// Converts a RectTransform to an axis-aligned rect from its world position and lossy scale,
    /// for comparison with Input.mousePosition. Example: width 200, scale 1, pivot 0.5, x position
    /// 500 gives a left edge at 400.
    /// </summary>
    public Rect RectTransformToScreenSpace(RectTransform transform)
    {
        Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        float x = transform.position.x - (transform.pivot.x * size.x);
        float y = transform.position.y - (transform.pivot.y * size.y);
        return new Rect(x, y, size.x, size.y);
    }

    /////////// Campaign

    public void ShowCampaignMap(int i)
    {
        // -1 closes the panel; any other value opens it for selectedMission, which must already be
        // set, and keeps it closed when that mission is not available.
        campaignMissionSelected = i;
        campaignPanel.SetActive(i > -1);
        if (i == -1) return;

        campaignPanel.SetActive(selectedMission.available);
        if (!selectedMission.available) return;

        campaignNumber.text = "Mission " + selectedMission.number;
        campaignName.text = selectedMission.name;
        campaignDescription.text = selectedMission.description;
        // Substitutes the Steam persona name for the placeholder in the description.
        campaignDescription.text = campaignDescription.text.Replace("<UserName>", SteamFriends.GetPersonaName());
        campaignDescription.text = campaignDescription.text.Replace("<UserName>", "Jordan");

        // All five slots are hidden first, so only slots filled below for this mission show.
        for (int slot = 0; slot < 5; slot++)
        {
            campaignNewBuildings[slot].gameObject.SetActive(false);
            campaignNewUpgrades[slot].gameObject.SetActive(false);
            campaignNewUpgradeLabels[slot].gameObject.SetActive(false);
        }

        int b = 0;
        int u = 0;
        foreach (string newTech in selectedMission.tech)
        {
            // Each tech entry starts with a two-digit building index; from index 3 every second
            // character is a one-digit level. A six-character entry reads indices 3 and 5.
            int buildingIndex = int.Parse(newTech.Substring(0, 2));
            for (int position = 3; position <= newTech.Length; position += 2)
            {
                int level = int.Parse(newTech.Substring(position, 1));
                // Level 0 unlocks the building itself; levels 1 to 4 add an upgrade icon, and
                // unknown building indexes or levels of 5 and up are skipped.
                if (level == 0)
                {
                    if (buildingIndex < prefabBuildingSprites.Length)
                    {
                        campaignNewBuildings[b].gameObject.SetActive(true);
                        campaignNewBuildings[b].sprite = prefabBuildingSprites[buildingIndex];
                        b++;
                    }
                }
                else
                {
                    if (level < 5 && buildingIndex < prefabBuildingSprites.Length)
                    {
                        campaignNewUpgrades[u].gameObject.SetActive(true);
                        campaignNewUpgrades[u].sprite = prefabBuildingSprites[buildingIndex];
                        campaignNewUpgradeLabels[u].gameObject.SetActive(true);
                        // char plus string concatenates into a Roman numeral: level 1 gives "I", 2
                        // "II", 3 "I"+"II" = "III", 4 "I"+"V" = "IV".
                        campaignNewUpgradeLabels[u].text = 'I' + (level == 2 ? "I" : String.Empty) + (level == 3 ? "II" : String.Empty) + (level == 4 ? "V" : String.Empty);
                        u++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores the dropdown choice, closes the mission panel and rebuilds the planet so the tiles
    /// reflect progress for the new difficulty.
    /// </summary>
    public void SetCampaignDifficulty()
    {
        settings.campaignDifficulty = campaignDifficultyDropdown.value;
        settings.SaveData();
        ShowCampaignMap(-1);
        planet.Generate(this, missionType);
    }

    public void ShowCampaignDifficultyPopup(bool show)
    {
        campaignDifficultyPopup.SetActive(show);
    }

    public void PlayCampaignMap()
    {
        // The campaign mission ID is passed both as the level number and, as text, as the file
        // argument.
        settings.SetMission("Campaign", selectedMission.missionID, selectedMission.name, selectedMission.missionID.ToString());
        SceneManager.LoadScene("Level");
    }

    /////////// Editor

    public void ShowEditorMenu(int i)
    {
        editorMenuID = i;
        confirmationPanel.gameObject.SetActive(false);

        for (int a = 0; a < editorMenu.Length; a++)
        {
            editorMenu[a].SetActive(a == i);
        }

        editorMapMove = false;
        editorMapCopy = false;

        if (i == -1)
        {
            // Closing the panels resets the selected tile's mesh, when a tile is selected.
            if (planet.selectedTile > -1)
            {
                planet.planetTiles[planet.selectedTile].ResetMesh();
            }
        }
        else if (i == 0) // Show the create new map screen, clear the file select and repopulate it with file names
        {
            // Syncs the three type toggles to editorNewType, and restricts typed name characters
            // to those UI.ValidateFileNameCharacter returns.
            for (int typeIndex = 0; typeIndex < 3; typeIndex++) editorNewTypeToggle[typeIndex].isOn = typeIndex == editorNewType;
            editorNewNameText.onValidateInput = (string input, int charIndex, char addedChar) => { return UI.ValidateFileNameCharacter(addedChar); };
            editorNewFileName = String.Empty;
            // The save file list is only relevant to type 2, which builds a map from a save game.
            editorNewFileList.parent.parent.gameObject.SetActive(editorNewType == 2);

            // The list is rebuilt from disk each time: rows 40 units apart and content height rows
            // * 40 so scrolling covers every row.
            Game.DestroyAllChildren2(editorNewFileList.gameObject);

            int row = 0;
            foreach (string file in Directory.GetFiles(FileManager.GetFolderSaves()))
            {
                if (Path.GetExtension(file) == "." + FileManager.fileExtension)
                {
                    GameObject ui = Instantiate(prefabUIFileName, editorNewFileList);
                    ui.GetComponent<RectTransform>().localPosition = new Vector3(0, row * -40, 0);
                    ui.GetComponent<UIFileName>().SetupMenu(this, file);

                    row++;
                }
            }

            editorNewFileList.sizeDelta = new Vector2(editorNewFileList.sizeDelta.x, row * 40);
        }
        else if (i == 1)
        {
            editorMapName.text = selectedMission.name;
            editorDescriptionInput.text = selectedMission.description;
            // A finalized map offers Revert; an unfinalized one offers Finalize and Edit.
            editorButtonFinalize.gameObject.SetActive(!selectedMission.finalized);
            editorButtonRevert.gameObject.SetActive(selectedMission.finalized);
            editorButtonEdit.gameObject.SetActive(!selectedMission.finalized);
        }
    }

    public void SetEditorDescription()
    {
        // Saves the edited description straight into the mission list.
        selectedMission.description = editorDescriptionInput.text;
        planet.saveEditorMissionData();
    }

    /// <summary>
    /// Called by the type toggles; reopening panel 0 refreshes the toggles and shows or hides the
    /// file list.
    /// </summary>
    public void SetEditorNewType(int i)
    {
        editorNewType = i;
        ShowEditorMenu(0);
    }

    public void CreateEditorMap()
    {
        // Check a valid mission name and not overlapping another existing name
        if (editorNewNameText.text == String.Empty)
        {
            ShowConfirmation(String.Empty, "Invalid map name", "OK", String.Empty);
            return;
        }

        foreach (Mission mission in planet.missions)
        {
            if (mission.name.ToLower() == editorNewNameText.text.ToLower())
            {
                ShowConfirmation(String.Empty, "Map name already used", "OK", String.Empty);
                return;
            }
        }

        if (editorNewType == 2 && editorNewFileName == String.Empty)
        {
            ShowConfirmation(String.Empty, "Select a save game file", "OK", String.Empty);
            return;
        }

        if (editorNewType == -1)
        {
            ShowConfirmation(String.Empty, "Select a type of map to create", "OK", String.Empty);
            return;
        }

        // The new mission is placed on the selected tile, which also serves as its mission ID, and
        // is saved before the level loads.
        planet.missions.Add(new Mission(planet.selectedTile, editorNewNameText.text, planet.selectedTile, false, false, String.Empty));
        planet.saveEditorMissionData();

        if (editorNewType == 0) settings.SetMission("Editor-New-0", -1, editorNewNameText.text, String.Empty);
        else if (editorNewType == 1) settings.SetMission("Editor-New-1", -1, editorNewNameText.text, String.Empty);
        else if (editorNewType == 2) settings.SetMission("Editor-New-2", -1, editorNewNameText.text, editorNewFileName);

        SceneManager.LoadScene("Level");
    }

    /// <summary>
    /// One dialog serves every prompt: Action names what ConfirmationAction does, an empty button
    /// text hides that button, "Error" gets a larger panel, and the input box is cleared and shown
    /// only when showInput is set.
    /// </summary>
    public void ShowConfirmation(string Action, string Message, string button1Text = "Yes", string button2Text = "Cancel", bool showInput = false)
    {
        confirmationAction = Action;
        confirmationText.text = Message;
        confirmationButton1.text = button1Text;
        confirmationButton2.text = button2Text;

        confirmationPanel.gameObject.SetActive(true);
        if (Action == "Error") confirmationPanel.sizeDelta = new Vector2(800, 600);
        else confirmationPanel.sizeDelta = new Vector2(600, 200);
        confirmationButton1.rectTransform.parent.gameObject.SetActive(button1Text != String.Empty);
        confirmationButton2.rectTransform.parent.gameObject.SetActive(button2Text != String.Empty);
        confirmationInput.text = String.Empty;
        confirmationInput.gameObject.SetActive(showInput);
        confirmationInput.onValidateInput = (string input, int charIndex, char addedChar) => { return UI.ValidateFileNameCharacter(addedChar); };
    }

    /// <summary>
    /// b is 1 for the first button and 2 for the second. The panel is hidden before dispatch, so a
    /// handler that reopens it, such as a rename with a used name, stays visible.
    /// </summary>
    public void ConfirmationAction(int b)
    {
        confirmationPanel.gameObject.SetActive(false);
        switch (confirmationAction)
        {
            // Destructive actions run only on the first button; for errors the second button
            // quits.
            case "DeleteMap": if (b == 1) DeleteMap(true); break;
            case "RenameMap": if (b == 1) RenameMap(confirmationInput.text); break;
            case "FinalizeMap": if (b == 1) FinalizeMap(true); break;
            case "DeleteGame": if (b == 1) DeleteGame(true); break;
            case "Error": if (b == 2) Application.Quit(); break;
            default: break;
        }
    }

    /// <summary>
    /// First call asks for confirmation; ConfirmationAction calls back with confirmed set, which
    /// deletes the level file, drops the mission, empties the tile and saves.
    /// </summary>
    public void DeleteMap(bool confirmed = false)
    {
        if (!confirmed)
        {
            ShowConfirmation("DeleteMap", "Are you sure you want to delete this map?");
        }
        else
        {
            File.Delete(FileManager.BuildLevelFilePath(FileManager.GetFolderEditor(), selectedMission.name));
            planet.missions.Remove(selectedMission);
            // The tile is turned back to an empty Void tile, removing the map marker.
            planet.planetTiles[planet.selectedTile].color = (int)TileType.Void;
            planet.planetTiles[planet.selectedTile].ResetMesh();
            planet.saveEditorMissionData();
            ShowEditorMenu(-1);
        }
    }

    /// <summary>
    /// With no tile, enters copy mode and shows a message with no buttons; with a tile, copies the
    /// selected map there only if no mission uses that tile, otherwise nothing happens.
    /// </summary>
    public void CopyMap(int tileID = -1)
    {
        if (tileID > -1)
        {
            Mission mission = null;
            foreach (Mission m in planet.missions)
            {
                if (m.tileID == tileID)
                {
                    mission = m;
                    break;
                }
            }

            if (mission == null)
            {
                string newName = selectedMission.name;

                // Picks the first unused " n" suffix from 1 to 999; setting i to 1000 ends the
                // loop. Example: with "Base 1" taken, copying "Base" gives "Base 2".
                for (int i = 1; i < 1000; i++)
                {
                    bool nameExists = false;
                    foreach (Mission m in planet.missions)
                    {
                        if (m.name == newName + " " + i.ToString())
                        {
                            nameExists = true;
                            break;
                        }
                    }
                    if (!nameExists)
                    {
                        newName += " " + i.ToString();
                        i = 1000;
                    }
                }

                planet.missions.Add(new Mission(tileID, newName, tileID, false, false, String.Empty));
                planet.saveEditorMissionData();

                // Color 8 marks an unfinalized editor map, so the copy starts unfinalized even if
                // the source was finalized.
                planet.planetTiles[tileID].color = 8;
                planet.planetTiles[tileID].ResetMesh();

                // The level file is copied under the new name so the copy's mission and file stay
                // paired by name.
                File.Copy(FileManager.BuildLevelFilePath(FileManager.GetFolderEditor(), selectedMission.name), FileManager.BuildLevelFilePath(FileManager.GetFolderEditor(), newName));

                ShowEditorMenu(-1);
            }
        }
        else
        {
            editorMapCopy = true;
            ShowConfirmation(String.Empty, "Select an empty tile to copy map to.", String.Empty, String.Empty);
        }
    }

    /// <summary>
    /// Same two-step pattern as CopyMap: with no tile, enters move mode; with an empty tile, moves
    /// the selected mission there.
    /// </summary>
    public void MoveMap(int tileID = -1)
    {
        if (tileID > -1)
        {
            Mission mission = null;
            foreach (Mission m in planet.missions) // Search existing missions for holding this tileID
            {
                if (m.tileID == tileID)
                {
                    mission = m;
                    break;
                }
            }

            if (mission == null)
            {
                // The old tile is cleared before the mission's tile and mission IDs are switched
                // to the new tile.
                planet.planetTiles[planet.selectedTile].color = (int)TileType.Void;
                planet.planetTiles[planet.selectedTile].ResetMesh();

                selectedMission.tileID = tileID;
                selectedMission.missionID = tileID;
                // Tile colors follow the mission state: 10 completed, 9 finalized, 8 otherwise.
                if (selectedMission.completed) planet.planetTiles[tileID].color = 10;
                else if (selectedMission.finalized) planet.planetTiles[tileID].color = 9;
                else planet.planetTiles[tileID].color = 8;
                planet.planetTiles[tileID].ResetMesh();

                ShowEditorMenu(-1);
                planet.saveEditorMissionData();
            }
        }
        else
        {
            editorMapMove = true;
            ShowConfirmation(String.Empty, "Select an empty tile to move map to.", String.Empty, String.Empty);
        }
    }

    /// <summary>
    /// An empty name opens the rename prompt prefilled with the current name and focused;
    /// ConfirmationAction returns the typed text here, and clearing it reopens the prompt.
    /// </summary>
    public void RenameMap(string n)
    {
        if (n == String.Empty)
        {
            ShowConfirmation("RenameMap", "Enter a new name for the map:", "OK", "Cancel", true);
            confirmationInput.text = selectedMission.name;
            confirmationInput.Select();
            confirmationInput.ActivateInputField();
        }
        else
        {
            foreach (Mission mission in planet.missions)
            {
                // The check covers every mission, including the selected one, so a change of
                // letter case alone is rejected.
                if (mission.name.ToLower() == n.ToLower()) // Check the name is not already used
                {
                    ShowConfirmation("RenameMap", "Enter a new name for the map:\nMap name already used.", "OK", "Cancel", true);
                    return;
                }
            }

            // The file is moved before the mission name changes, since both paths are built from
            // names.
            File.Move(FileManager.BuildLevelFilePath(FileManager.GetFolderEditor(), selectedMission.name), FileManager.BuildLevelFilePath(FileManager.GetFolderEditor(), n));

            selectedMission.name = n;
            editorMapName.text = selectedMission.name;
            planet.saveEditorMissionData();
        }
    }

    /// <summary>
    /// Edit mode opens the map for editing; otherwise a finalized map plays as "Editor-Final" and
    /// an unfinalized one as "Editor". The map name is passed as both name and file.
    /// </summary>
    public void PlayEditorMap(bool editMode)
    {
        if (editMode)
        {
            settings.SetMission("Editor-Edit", -1, selectedMission.name, selectedMission.name);
            SceneManager.LoadScene("Level");
        }
        else if (selectedMission.finalized)
        {
            settings.SetMission("Editor-Final", -1, selectedMission.name, selectedMission.name);
            SceneManager.LoadScene("Level");
        }
        else
        {
            settings.SetMission("Editor", -1, selectedMission.name, selectedMission.name);
            SceneManager.LoadScene("Level");
        }
    }

    /// <summary>
    /// Marks the selected map finalized, recolors its tile to 9 and reopens panel 1 so the buttons
    /// switch to Revert.
    /// </summary>
    public void FinalizeMap(bool confirmed = false)
    {
        selectedMission.finalized = true;
        planet.saveEditorMissionData();

        planet.planetTiles[planet.selectedTile].color = 9;
        planet.planetTiles[planet.selectedTile].ResetMesh();

        ShowEditorMenu(1);
    }

    /// <summary>
    /// Undoes FinalizeMap: tile color 8 and the Finalize and Edit buttons return.
    /// </summary>
    public void RevertMap()
    {
        selectedMission.finalized = false;
        planet.saveEditorMissionData();

        planet.planetTiles[planet.selectedTile].color = 8;
        planet.planetTiles[planet.selectedTile].ResetMesh();

        ShowEditorMenu(1);
    }

    /////////// Menu

    public void UpdateSettings()
    {
        settingsMusicVolumeInput.text = settings.musicVolume.ToString();
        settingsEffectsVolumeInput.text = settings.effectsVolume.ToString();

        settingsUIScaleText.text = "UI Scale <color=white>[" + controlUIScale.ToString() + "]</color>";
        settingsUIScaleInput.text = settings.uiScale.ToString();

        settingsFullScreenToggle.isOn = settings.fullscreen;
        settingsShadowsToggle.isOn = settings.shadows;
        settingsAutopauseToggle.isOn = settings.autopause;

        settingsHideDisplayText.text = "Hide Display <color=white>[Shift + " + controlHideDisplay.ToString() + "]</color>";
        settingsHideDisplayToggle.isOn = settings.hideDisplay;
        settingsShowHealthbarsToggle.isOn = settings.showHealthBars;
        settingsMoveMapToggle.isOn = settings.moveMapScreenEdge;

        settingsRotateSpeedInput.text = settings.rotateSpeed.ToString();
        settingsZoomSpeedInput.text = settings.zoomSpeed.ToString();
        settingsPanSpeedInput.text = settings.panSpeed.ToString();

        Resolution[] resolutions = Screen.resolutions;
        settingsResolution.ClearOptions();
        int i = -1;
        List<string> option = new List<string>();
        foreach (Resolution r in resolutions)
        {
            option.Add(r.width + " x " + r.height);
            // Selects the entry matching the current screen size; with no match the last entry is
            // selected.
            if (Screen.width == r.width && Screen.height == r.height) i = option.Count - 1;
        }
        if (i == -1) i = option.Count - 1;
        settingsResolution.AddOptions(option);
        // Set without firing SetResolution, which would otherwise apply the resolution again.
        SetDropdownValue(settingsResolution, i);
    }

    /// <summary>
    /// "UI" reads the typed field; any other value is a signed step added to the stored volume,
    /// e.g. "-5" with volume 50 stores 45. An unparsable field is ignored and the field is reset.
    /// </summary>
    public void SetMusicVolumeUI(string value)
    {
        value = (value == "UI") ? settingsMusicVolumeInput.text : ((int.Parse(value) + settings.musicVolume).ToString());
        if (int.TryParse(value, out int v)) settings.SetMusicVolume(v);
        UpdateSettings();
    }

    public void SetEffectsVolumeUI(string value)
    {
        value = (value == "UI") ? settingsEffectsVolumeInput.text : ((int.Parse(value) + settings.effectsVolume).ToString());
        if (int.TryParse(value, out int v)) settings.SetEffectsVolume(v);
        UpdateSettings();
    }

    public void SetResolution()
    {
        // The dropdown index refers to Screen.resolutions because UpdateSettings built the options
        // in that order; the current full-screen mode is kept.
        Screen.SetResolution(Screen.resolutions[settingsResolution.value].width, Screen.resolutions[settingsResolution.value].height, Screen.fullScreen);
        settings.SetResolution(Screen.resolutions[settingsResolution.value].width + " x " + Screen.resolutions[settingsResolution.value].height);
    }

    public void SetUIScaleUI(string value)
    {
        // Same "UI" or step convention as the volumes, with floats, and the new scale is applied
        // to the scaled objects at once.
        value = (value == "UI") ? settingsUIScaleInput.text : ((float.Parse(value) + settings.uiScale).ToString());
        if (float.TryParse(value, out float v)) settings.SetUIScale(v);
        UpdateSettings();
        UpdateUIScale();
    }

    public void SetFullScreenUI()
    {
        settings.SetFullScreen(settingsFullScreenToggle.isOn);
        UpdateSettings();
    }

    public void SetShadowsUI()
    {
        settings.SetShadows(settingsShadowsToggle.isOn);
        UpdateSettings();
    }

    public void SetAutopauseUI()
    {
        settings.SetAutoPause(settingsAutopauseToggle.isOn);
        UpdateSettings();
    }

    public void SetHideDisplay()
    {
        settings.SetHideDisplay(settingsHideDisplayToggle.isOn);
        UpdateSettings();
        UpdateDisplay();
    }

    public void SetShowHealthBars()
    {
        settings.SetShowHealthBars(settingsShowHealthbarsToggle.isOn);
        UpdateSettings();
    }

    public void SetMoveMap()
    {
        settings.SetMoveMapScreenEdge(settingsMoveMapToggle.isOn);
        UpdateSettings();
    }

    /// <summary>
    /// The sum is formatted from a float and then parsed as an int, so a whole result like 110 is
    /// stored while a fractional one fails TryParse and is ignored.
    /// </summary>
    public void SetRotateSpeed(string value)
    {
        value = (value == "UI") ? settingsRotateSpeedInput.text : ((float.Parse(value) + settings.rotateSpeed).ToString());
        if (int.TryParse(value, out int v)) settings.SetRotateSpeed(v);
        UpdateSettings();
    }

    public void SetZoomSpeed(string value)
    {
        value = (value == "UI") ? settingsZoomSpeedInput.text : ((float.Parse(value) + settings.zoomSpeed).ToString());
        if (int.TryParse(value, out int v)) settings.SetZoomSpeed(v);
        UpdateSettings();
    }

    public void SetPanSpeed(string value)
    {
        value = (value == "UI") ? settingsPanSpeedInput.text : ((float.Parse(value) + settings.panSpeed).ToString());
        if (int.TryParse(value, out int v)) settings.SetPanSpeed(v);
        UpdateSettings();
    }

    /////////// UI

    public void UpdateUIScale()
    {
        foreach (GameObject obj in scaledObjects)
        {
            // z scale is set to 0; x and y both take the UI scale.
            obj.GetComponent<RectTransform>().localScale = new Vector3(settings.uiScale, settings.uiScale, 0);
        }
    }

    /// <summary>
    /// Turns off the first persistent listener while setting the value so a programmatic change
    /// does not run the dropdown's handler, then turns it back on for runtime calls.
    /// </summary>
    public void SetDropdownValue(Dropdown d, int v)
    {
        d.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
        d.value = v;
        d.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
    }

    /////////// Menu panel

    public void ToggleMenu()
    {
        ShowMenu(!menuObject.activeSelf);
    }

    /// <summary>
    /// Every sub panel is closed whatever show is, so ShowSaveLoad, ShowSettings and ShowControls
    /// call this first and then open their own panel.
    /// </summary>
    public void ShowMenu(bool show)
    {
        menuObject.SetActive(show);
        saveloadObject.SetActive(false);
        settingsObject.SetActive(false);
        controlsObject.SetActive(false);
    }

    public void ShowSaveLoad()
    {
        ShowMenu(false);
        saveloadObject.SetActive(true);
        // Rebuilds the file list from the saves folder each time, one row per file with the level
        // extension, 40 units apart.
        Game.DestroyAllChildren2(saveloadContent.gameObject);

        int i = 0;
        foreach (string file in Directory.GetFiles(FileManager.GetFolderSaves()))
        {
            if (Path.GetExtension(file) == "." + FileManager.fileExtension)
            {
                GameObject ui = Instantiate(prefabUIFileName, saveloadContent);
                ui.GetComponent<RectTransform>().localPosition = new Vector3(0, i * -40, 0);
                ui.GetComponent<UIFileName>().SetupMenu(this, file);

                i++;
            }
        }

        saveloadContent.sizeDelta = new Vector2(saveloadContent.sizeDelta.x, i * 40);
        // Typed save names are limited to characters UI.ValidateFileNameCharacter allows.
        saveloadInput.onValidateInput = (string input, int charIndex, char addedChar) => { return UI.ValidateFileNameCharacter(addedChar); };
    }

    public void ShowSettings()
    {
        ShowMenu(false);
        settingsObject.SetActive(true);
        UpdateSettings();
    }

    public void ShowControls()
    {
        ShowMenu(false);
        controlsObject.SetActive(true);

        // A Game instance is built here only to read its key binding fields, so the list shows the
        // in-level keys.
        Game game = new Game();
        string text1 = "<color=cyan>Buildings</color>\n";
        text1 += "Economy Tab <color=white>[" + game.controlBuildTab1.ToString() + "]</color>\n";
        text1 += "Weapons Tab <color=white>[" + game.controlBuildTab2.ToString() + "]</color>\n";
        text1 += "Defense Tab <color=white>[" + game.controlBuildTab3.ToString() + "]</color>\n";
        text1 += "Building Hotkeys <color=white>[1-9]</color>\n";

        text1 += "\n";
        text1 += "<color=cyan>Other</color>\n";
        text1 += "Show Upgrades <color=white>[" + game.controlToggleUpgrades.ToString() + "]</color>\n";
        text1 += "Cancel Action <color=white>[" + game.controlCancel.ToString() + "]</color>\n";
        text1 += "Destroy Building <color=white>[Shift + " + game.controlDestroyBuilding.ToString() + "]</color>\n";
        text1 += "Pause <color=white>[" + game.controlPause.ToString() + "]</color>\n";

        text1 += "Adjust UI Scale <color=white>[" + game.controlUIScale.ToString() + " / Shift + " + game.controlUIScale.ToString() + "]</color>\n";
        text1 += "Hide Display <color=white>[Shift + " + game.controlHideDisplay.ToString() + "]</color>\n";
        text1 += "Show Menu <color=white>[" + game.controlMenu.ToString() + "]</color>\n";
        text1 += "Show Console <color=white>[" + game.controlToggleConsole.ToString() + "]</color>\n";

        text1 += "Speed Up/Down <color=white>[" + game.controlSpeedUp.ToString() + "/" + game.controlSpeedDown.ToString() + "]</color>\n";

        controlsText1.text = text1;

        string text2 = "<color=cyan>Map</color>\n";
        text2 += "Move Map <color=white>[WASD]</color> or touch screen edge\n";
        text2 += "Rotate/Tilt Map <color=white>[Right Click + Drag]</color>\n";
        text2 += "Zoom <color=white>[Scroll Up/Down]</color>\n";

        text2 += "\n";
        text2 += "<color=cyan>Selection</color>\n";
        text2 += "Select Object <color=white>Click</color>\n";
        text2 += "Add/Remove <color=white>Shift + Click</color>\n";
        text2 += "Select Same Within 3 Tiles <color=white>Double Click</color>\n";
        text2 += "Add Same Within 3 Tiles <color=white>Shift + Double Click</color>\n";
        text2 += "Select All Of Same Type <color=white>Ctrl + Click</color>\n";
        text2 += "Add All Of Same Type <color=white>Ctrl + Shift + Click</color>\n";
        text2 += "Select All Within 3 Tiles <color=white>Alt + Click</color>\n";
        text2 += "Add All Within 3 Tiles <color=white>Alt + Shift + Click</color>\n";
        text2 += "Select All <color=white>Ctril + Alt + Click</color>\n";

        text2 += "\n";
        text2 += "<color=cyan>Groups</color>\n";
        text2 += "Select Group <color=white>Ctrl+[0-9]</color>\n";
        text2 += "Add Group to Selection <color=white>Ctrl+Shift+[0-9]</color>\n";
        text2 += "Create Group <color=white>Alt+[0-9]</color>\n";
        text2 += "Add Selection to Group <color=white>Alt+Shift+[0-9]</color>\n";

        controlsText2.text = text2;
    }

    /// <summary>
    /// Loads the save named in the input box if its file exists in the saves folder; otherwise an
    /// OK/Cancel message is shown.
    /// </summary>
    public void LoadGame()
    {
        string fileLoad = FileManager.BuildLevelFilePath(FileManager.GetFolderSaves(), saveloadInput.text);
        if (File.Exists(fileLoad))
        {
            settings.SetMission("Save", -1, saveloadInput.text, saveloadInput.text);
            SceneManager.LoadScene("Level");
        }
        else
        {
            ShowConfirmation(String.Empty, "File does not exist", "OK", "Cancel");
        }
    }

    public void DeleteGame(bool confirmed = false)
    {
        // The typed name is passed through UI.MakeValidFileName, and nothing happens when that
        // file does not exist.
        string fileCheck = FileManager.BuildLevelFilePath(FileManager.GetFolderSaves(), UI.MakeValidFileName(saveloadInput.text));
        if (!File.Exists(fileCheck)) return;

        // First call asks to confirm; the confirmed call deletes the file and rebuilds the list.
        if (!confirmed && File.Exists(fileCheck))
        {
            ShowConfirmation("DeleteGame", "Are you sure you want to delete this save file?");
        }
        else
        {
            File.Delete(fileCheck);
            ShowSaveLoad();
        }
    }

    public void UpdateDisplay()
    {
        // Every listed object is set active here, whatever the hide setting holds.
        foreach (GameObject o in hiddenObjects)
        {
            o.SetActive(true);
        }

        // Reapplying the open editor panel refreshes it, but also closes the confirmation dialog
        // and ends any copy or move mode.
        ShowEditorMenu(editorMenuID);
        gamePreview.editor.SetActive(gamePreview.gameObject.activeSelf);
    }

    /// <summary>
    /// Logs the exception with its context and shows it in the large "Error" dialog with the game
    /// version, message and stack trace; "Close" dismisses it and "Exit Game" quits.
    /// </summary>
    public void HandleException(Exception e, UnityEngine.Object context)
    {
        Debug.LogException(e, context);
        ShowConfirmation("Error", "An error occured - Game version: " + Settings.version + "\n" + context + ": " + e.Message + " > " + e.StackTrace, "Close", "Exit Game", false);
    }
}
