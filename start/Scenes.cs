/*
 * Builds the Menu and Level scenes in code. It creates the game objects, wires the scripts' fields
 * to each other and turns template objects into prefabs through Engine.Prefab. Register has to run
 * before a scene loads, because the engine looks each builder up by its scene name. Both builders
 * use the same small helpers: Add makes one object with one component, Array and Blank fill
 * arrays, ScrollContent nests a scroll view's content, and CameraUnder and MusicObject make the
 * camera rig and the music player. BuildingPrefabs and EnvironmentPrefabs create new objects on
 * every call, so each scene load, and GamePreview and Game each, get their own prefab copies.
 */
using System;
using System.Collections.Generic;
using RENVETEC;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of the two scenes, "Menu" and "Level": the objects, the references between them,
/// the arrays the scripts index and the prefabs they instantiate, as the scene files would hold them.
/// Every other serialized engine field gets a blank placeholder when the scene loads. Art and sound
/// are blank placeholders too.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Building ids run from 0 to 16. This count sizes the building prefab array and both sprite
    /// arrays, so the turret ids named below must stay under it.
    /// </summary>
    public const int buildingCount = 17;

    /// <summary>
    /// This only stores the two builders under their scene names; nothing is built until a scene
    /// load calls one.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Menu", BuildMenu);
        Engine.RegisterScene("Level", BuildLevel);
    }

    /// <summary>
    /// Creates a new object named name under parent (a null parent leaves it at the top level) and
    /// returns a component of type T. UI behaviours and RectTransform get an object made with a
    /// RectTransform. For Transform or RectTransform the object's existing transform is fetched
    /// instead of added, since an object cannot hold a second one; any other T is added. For
    /// example, Add&lt;Text&gt;("Text", b) gives a child of b that has a RectTransform and a new
    /// Text.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        bool rect = typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(typeof(T)) || typeof(T) == typeof(RectTransform);
        GameObject g = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // With false, the local position, rotation and scale stay at their defaults relative to
        // the new parent instead of being adjusted to keep a world pose.
        g.transform.SetParent(parent, false);
        return typeof(T) == typeof(Transform) || typeof(T) == typeof(RectTransform) ? g.GetComponent<T>() : g.AddComponent<T>();
    }

    /// <summary>
    /// Makes length sibling objects named name0, name1, and so on under parent, each holding a new
    /// T. A length of 0 gives an empty array and creates no objects.
    /// </summary>
    static T[] Array<T>(int length, string name, Transform parent) where T : Component
    {
        T[] a = new T[length];
        for (int i = 0; i < length; i++) a[i] = Add<T>(name + i, parent);
        return a;
    }

    /// <summary>
    /// Fills the array with separate instances made by the parameterless constructor. These are not
    /// attached to any object; they only give the scripts something to index, such as sprites and
    /// audio clips.
    /// </summary>
    static T[] Blank<T>(int length) where T : new()
    {
        T[] a = new T[length];
        for (int i = 0; i < length; i++) a[i] = new T();
        return a;
    }

    // A scroll view whose content the scripts fill; its ScrollRect goes on the scrolling list if there is one
    static RectTransform ScrollContent(string name, Transform parent, List<ScrollRect> scrolling = null)
    {
        ScrollRect s = Add<ScrollRect>(name, parent);
        scrolling?.Add(s);
        // The chain is the ScrollRect's object, then Viewport, then Content, and only Content is
        // returned. A caller that needs the ScrollRect itself has to take it from the scrolling
        // list.
        return Add<RectTransform>("Content", Add<RectTransform>("Viewport", s.transform));
    }

    /// <summary>
    /// The camera sits 10 units back along the pivot's local z axis and faces +z toward the pivot.
    /// Rotating or moving the pivot therefore orbits or pans the view.
    /// </summary>
    static Camera CameraUnder(out GameObject pivot)
    {
        pivot = new GameObject("Camera Position");
        Camera camera = Add<Camera>("Main Camera", pivot.transform);
        // In Unity, Camera.main finds the camera carrying this tag, and the engine's mouse events
        // raycast from Camera.main.
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 0, -10);
        return camera;
    }

    /// <summary>
    /// The AudioSource goes on the music object itself. The object gets three blank tracks and the
    /// same Settings instance the scene's other scripts receive.
    /// </summary>
    static Music MusicObject(Settings settings)
    {
        Music music = Add<Music>("Music");
        music.sound = music.gameObject.AddComponent<AudioSource>();
        music.tracks = Blank<AudioClip>(3);
        music.settings = settings;
        return music;
    }

    /// <summary>
    /// Engine.Prefab detaches the new object from the scene and marks it as an asset, so its
    /// scripts are not woken and it stays out of play until something copies it.
    /// </summary>
    static GameObject Prefab(string name, params Type[] components)
    {
        return Engine.Prefab(new GameObject(name, components));
    }

    // Buildings by id. The flags, parts and cannons fit each building's data in Game: 0 Terminal,
    // 1 Extractor, 2 Solar panel, 6 Shield, 8 Converter, and the turrets 3, 4, 5, 11, 12, 15, 16.
    public static GameObject[] BuildingPrefabs()
    {
        GameObject[] prefabs = new GameObject[buildingCount];
        for (int id = 0; id < buildingCount; id++)
        {
            GameObject g = Prefab("Building " + id);
            Building b = g.AddComponent<Building>();
            // Ids 0, 1, 2, 6 and 8 each get one role flag, and the seven turret ids get isTurret.
            // Ids 7, 9, 10, 13 and 14 get no flag.
            b.isTerminal = id == 0;
            b.isExtractor = id == 1;
            b.isPanel = id == 2;
            b.isShield = id == 6;
            b.isConverter = id == 8;
            b.isTurret = id == 3 || id == 4 || id == 5 || id == 11 || id == 12 || id == 15 || id == 16;
            b.hitboxRadius = 0.35f;
            // Only building 14 has a shorter hitbox: 0.5 high against 1 for the rest.
            b.hitboxHeight = id == 14 ? 0.5f : 1;
            b.constructionHeight = 1;
            // Each building has one Color renderer child as its only player-colour renderer.
            b.playerColors = new Renderer[] { Add<MeshRenderer>("Color", g.transform) };
            // Building 4 carries two cannons and every other id carries one. Outside the turret
            // branch the slot is left null here.
            b.turretCannon = new GameObject[id == 4 ? 2 : 1];
            if (b.isTurret)
            {
                // The cannons sit on the pitch part, inside the yaw part, above the ground
                b.turretRotate1 = Add<Transform>("Rotate 1", g.transform).gameObject;
                // The yaw part is raised 0.6 above the building's origin, and the pitch part and
                // cannons inherit that height.
                b.turretRotate1.transform.localPosition = new Vector3(0, 0.6f, 0);
                b.turretRotate2 = Add<Transform>("Rotate 2", b.turretRotate1.transform).gameObject;
                for (int i = 0; i < b.turretCannon.Length; i++) b.turretCannon[i] = Add<Transform>("Cannon " + i, b.turretRotate2.transform).gameObject;
            }
            // Two panel slots, left null here.
            b.panels = new Transform[2];
            prefabs[id] = g;
        }
        return prefabs;
    }

    public static GameObject[] EnvironmentPrefabs()
    {
        // Eight environment prefabs, each an empty object with no components.
        GameObject[] prefabs = new GameObject[8];
        for (int i = 0; i < prefabs.Length; i++) prefabs[i] = Prefab("Environment " + i);
        return prefabs;
    }

    /// <summary>
    /// The Menu object's transform serves as the UI root, and every control goes under it. Order
    /// matters wherever a part is parented under one made earlier: the confirmation controls go
    /// under confirmationPanel, and the file list goes under editorMenu[0].
    /// </summary>
    static void BuildMenu()
    {
        Camera camera = CameraUnder(out GameObject pivot);
        Settings settings = Add<Settings>("Settings");
        MusicObject(settings);

        GamePreview preview = Add<GamePreview>("Game Preview");
        // These building and environment prefabs belong to the preview alone; the Level scene
        // builds its own set.
        preview.prefabBuildings = BuildingPrefabs();
        preview.environmentObjects = EnvironmentPrefabs();

        Menu menu = Add<Menu>("Menu");
        Transform ui = menu.transform;
        menu.mainCamera = camera;
        menu.cameraPosition = pivot;
        menu.settings = settings;
        menu.gamePreview = preview;
        menu.planetObject = new GameObject("Planet");
        menu.prefabPlanetTile = Prefab("Planet Tile", typeof(MeshFilter), typeof(MeshCollider), typeof(MeshRenderer), typeof(PlanetTile));
        menu.prefabUIFileName = Prefab("UI File Name", typeof(RectTransform), typeof(UIFileName));
        // One blank sprite per building id, 17 in all.
        menu.prefabBuildingSprites = Blank<Sprite>(buildingCount);
        menu.campaignNewBuildings = Array<Image>(5, "New Building", ui);
        menu.campaignNewUpgrades = Array<Image>(5, "New Upgrade", ui);
        menu.campaignNewUpgradeLabels = Array<Text>(5, "New Upgrade Label", ui);
        // The new-map screen and the saved map's details: the display keeps them, and ShowEditorMenu picks one
        menu.editorMenu = new GameObject[] { Add<RectTransform>("New Map", ui).gameObject, Add<RectTransform>("Map Details", ui).gameObject };
        menu.editorNewTypeToggle = Array<Toggle>(3, "New Map Type", ui);
        menu.campaignDifficultyDropdown = Add<Dropdown>("Campaign Difficulty", ui);
        // The options are the names in Game.difficultyName in their list order, so the dropdown's
        // value is a position in that list.
        menu.campaignDifficultyDropdown.AddOptions(Game.difficultyName);
        menu.editorNewNameText = Add<InputField>("New Map Name", ui);
        menu.editorDescriptionInput = Add<InputField>("Map Description", ui);
        menu.saveloadInput = Add<InputField>("Save Name", ui);
        // The confirmation's button labels sit on their buttons, and the new-map file list in a scroll
        // view: ShowConfirmation and ShowEditorMenu show and hide those parents.
        menu.confirmationPanel = Add<RectTransform>("Confirmation", ui);
        menu.confirmationInput = Add<InputField>("Confirmation Input", menu.confirmationPanel);
        // Each label is a Text child of its Button, and the field holds the Text, not the Button.
        menu.confirmationButton1 = Add<Text>("Text", Add<Button>("Button 1", menu.confirmationPanel).transform);
        menu.confirmationButton2 = Add<Text>("Text", Add<Button>("Button 2", menu.confirmationPanel).transform);
        menu.editorNewFileList = ScrollContent("Save Files", menu.editorMenu[0].transform);
        menu.settingsMusicVolumeInput = Add<InputField>("Music Volume", ui);
        menu.settingsEffectsVolumeInput = Add<InputField>("Effects Volume", ui);
        menu.settingsUIScaleInput = Add<InputField>("UI Scale", ui);
        menu.settingsRotateSpeedInput = Add<InputField>("Rotate Speed", ui);
        menu.settingsZoomSpeedInput = Add<InputField>("Zoom Speed", ui);
        menu.settingsPanSpeedInput = Add<InputField>("Pan Speed", ui);
        // Holds all ten input fields created above, in the order they were made.
        menu.inputFields = new InputField[] { menu.editorNewNameText, menu.editorDescriptionInput, menu.saveloadInput, menu.confirmationInput,
            menu.settingsMusicVolumeInput, menu.settingsEffectsVolumeInput, menu.settingsUIScaleInput, menu.settingsRotateSpeedInput,
            menu.settingsZoomSpeedInput, menu.settingsPanSpeedInput };
        menu.clickBlocker = new RectTransform[0];
        // The confirmation panel and both editor panels are the menu's only scaled objects.
        menu.scaledObjects = new List<GameObject> { menu.confirmationPanel.gameObject, menu.editorMenu[0], menu.editorMenu[1] };
        // A new list made from the editorMenu array, so it starts with both editor panels, and
        // changing the list leaves the array as it is.
        menu.hiddenObjects = new List<GameObject>(menu.editorMenu);
    }

    /// <summary>
    /// Game and UI point at each other through game.ui and ui.game. The UI object's transform is
    /// the canvas for every interface element, and the health bar folder also sits under it.
    /// </summary>
    static void BuildLevel()
    {
        Camera camera = CameraUnder(out GameObject pivot);
        // Tilted inside the manual camera's range, 30 to 90
        pivot.transform.localRotation = Quaternion.Euler(60, 0, 0);
        Settings settings = Add<Settings>("Settings");
        MusicObject(settings);

        Game game = Add<Game>("Game");
        UI ui = Add<UI>("UI");
        Transform canvas = ui.transform;
        game.ui = ui;
        game.settings = settings;
        game.mainCamera = camera;
        game.cameraPosition = pivot;
        ui.game = game;

        // World
        game.mapBottom = new GameObject("Map Bottom", typeof(MeshFilter), typeof(MeshRenderer));
        game.prefabBuildings = BuildingPrefabs();
        game.environmentObjects = EnvironmentPrefabs();
        game.prefabBuildingSprites = Blank<Sprite>(buildingCount);
        // The construction prefab has a Building but no Color child, so its colour list is set to
        // an empty array instead of the one-renderer array that BuildingPrefabs gives.
        game.prefabConstruction = Prefab("Construction", typeof(Building));
        game.prefabConstruction.GetComponent<Building>().playerColors = new Renderer[0];
        game.prefabShield = Prefab("Shield", typeof(MeshRenderer), typeof(RENVETECShield));
        game.prefabSmoke = new GameObject[] { Prefab("Smoke"), Prefab("Shocked") };
        // Seven projectile types. Each prefab stores its own index as its type and its explosion
        // id, so explosion i belongs to projectile i.
        game.prefabProjectiles = new GameObject[7];
        for (int i = 0; i < game.prefabProjectiles.Length; i++)
        {
            GameObject g = Prefab("Projectile " + i, typeof(MeshRenderer), typeof(AudioSource), typeof(Projectile));
            Projectile p = g.GetComponent<Projectile>();
            p.type = i;
            p.audioSource = g.GetComponent<AudioSource>();
            p.explosionID = i;
            // Sound ids are 10 plus the type and 20 plus the type. Projectile 3, for example, uses
            // sounds 13 and 23, and the highest, 16 and 26, still fall inside the 32 blank clips.
            p.soundID1 = 10 + i;
            p.soundID2 = 20 + i;
            // Missiles (2) start slow and speed up
            p.speed = i == 2 ? 2 : 6;
            p.health = 10;
            game.prefabProjectiles[i] = g;
        }
        game.prefabExplosions = new GameObject[7];
        for (int i = 0; i < game.prefabExplosions.Length; i++)
        {
            GameObject g = Prefab("Explosion " + i, typeof(MeshRenderer), typeof(ShrinkOverTime));
            ShrinkOverTime s = g.GetComponent<ShrinkOverTime>();
            // Each explosion starts at size 1 and shrinks over half a second.
            s.startSize = 1;
            s.duration = 0.5f;
            game.prefabExplosions[i] = g;
        }
        game.soundEffects = Blank<AudioClip>(32);
        GameObject healthBar = Prefab("Health Bar", typeof(RectTransform), typeof(HealthBar));
        HealthBar h = healthBar.GetComponent<HealthBar>();
        // The bar's rectTransform field points at the prefab's own transform. Both fills are
        // children of the prefab and so belong to it.
        h.rectTransform = (RectTransform)healthBar.transform;
        h.fill1 = Add<RectTransform>("Fill 1", healthBar.transform);
        h.fill2 = Add<RectTransform>("Fill 2", healthBar.transform);
        game.prefabHealthBar = healthBar;
        game.folderHealthBars = Add<RectTransform>("Health Bars", canvas);

        // Interface
        ui.folderUINetworksRectTransform = Add<RectTransform>("Networks", canvas);
        ui.folderUINetworks = ui.folderUINetworksRectTransform.gameObject;
        // Three build tabs, named Build Tab0 to Build Tab2, directly under the canvas.
        ui.folderUIBuildings = Array<RectTransform>(3, "Build Tab", canvas);
        // The console panel holds its input and the scroll view, whose content holds the output
        ui.consoleDisplay = Add<RectTransform>("Console", canvas).gameObject;
        ui.consoleInput = Add<InputField>("Console Input", ui.consoleDisplay.transform);
        ui.scrollingObjects = new List<ScrollRect> { Add<ScrollRect>("Console Output", ui.consoleDisplay.transform) };
        // Index 0 is the console's ScrollRect. It must be added to the list before the
        // ScrollContent calls below append theirs.
        ui.consoleOutputScrollView = (RectTransform)ui.scrollingObjects[0].transform;
        // These five calls each append their ScrollRect, so scrollingObjects ends up holding six.
        ui.saveloadContent = ScrollContent("Save Files", canvas, ui.scrollingObjects);
        ui.upgradeContent = ScrollContent("Upgrades", canvas, ui.scrollingObjects);
        ui.playersBuildingScrollContent = ScrollContent("Player Buildings", canvas, ui.scrollingObjects);
        ui.basesScrollContent = ScrollContent("Bases", canvas, ui.scrollingObjects);
        ui.eventElementListContent = ScrollContent("Event Elements", canvas, ui.scrollingObjects);
        // The output Text sits in a Content object directly under the console's scroll view, with
        // no Viewport in between, unlike the views made by ScrollContent.
        ui.consoleOutput = Add<Text>("Text", Add<RectTransform>("Content", ui.consoleOutputScrollView));
        ui.selectionTarget = Array<Toggle>(4, "Target Mode", canvas);
        ui.selectionPriority = Array<Toggle>(4, "Priority Mode", canvas);
        ui.menu = Array<RectTransform>(3, "Menu", canvas);
        ui.menuButton = Array<Button>(3, "Menu Button", canvas);
        // Five editor tab slots, left null here.
        ui.editorTab = new GameObject[5];
        ui.editorTabHoverA = Array<Image>(5, "Editor Tab Hover A", canvas);
        ui.editorTabHoverB = Array<Image>(5, "Editor Tab Hover B", canvas);
        ui.gameEndVictory = Add<RectTransform>("Victory", canvas).gameObject;
        ui.gameEndDefeat = Add<RectTransform>("Defeat", canvas).gameObject;
        ui.dialogueDisplayMenuButton = Array<Button>(8, "Dialogue Option", canvas);
        // Each of the eight dialogue buttons gets a Text child to hold its option label.
        foreach (Button b in ui.dialogueDisplayMenuButton) Add<Text>("Text", b.transform);
        // The panels scale with the UI scale; hiding the display hides the networks and the health bars
        ui.scaledObjects = new List<GameObject> { ui.folderUINetworks, ui.consoleDisplay, ui.gameEndVictory, ui.gameEndDefeat };
        // The four panels listed above, plus three build tabs and three menus, make ten scaled
        // objects.
        foreach (RectTransform r in ui.folderUIBuildings) ui.scaledObjects.Add(r.gameObject);
        foreach (RectTransform r in ui.menu) ui.scaledObjects.Add(r.gameObject);
        ui.hiddenObjects = new List<GameObject> { ui.folderUINetworks, game.folderHealthBars.gameObject };

        ui.prefabUINetwork = Prefab("UI Network", typeof(RectTransform), typeof(UINetwork));
        ui.prefabUIBuilding = Prefab("UI Building", typeof(RectTransform), typeof(UIBuilding));
        // The Level scene has its own file-name prefab, separate from the one BuildMenu makes.
        ui.prefabUIFileName = Prefab("UI File Name", typeof(RectTransform), typeof(UIFileName));
        ui.prefabBuildingEditor = Prefab("Building Editor", typeof(RectTransform), typeof(UIBuildingEditor));
        ui.prefabPlayerEditor = Prefab("Player Editor", typeof(RectTransform), typeof(UIPlayerEditor));
        ui.prefabBaseEditor = Prefab("Base Editor", typeof(RectTransform), typeof(UIBaseEditor));
        UIBaseEditor baseEditor = ui.prefabBaseEditor.GetComponent<UIBaseEditor>();
        // Children added under a prefab's transform are part of that prefab and are copied with
        // it.
        baseEditor.typeDropdown = Add<Dropdown>("Type", baseEditor.transform);
        // The options are the BaseType names in the order Enum.GetNames returns them, so the
        // dropdown index follows that order.
        baseEditor.typeDropdown.AddOptions(new List<string>(Enum.GetNames(typeof(BaseType))));
        ui.prefabUIElementButton = Prefab("Element Button", typeof(RectTransform), typeof(ElementButton));
        ui.prefabUIBuildingUpgrade = Prefab("Building Upgrade", typeof(RectTransform), typeof(UIBuildingUpgrade));
        UIBuildingUpgrade upgrade = ui.prefabUIBuildingUpgrade.GetComponent<UIBuildingUpgrade>();
        // Four upgrade buttons inside the upgrade prefab.
        upgrade.buttons = Array<Button>(4, "Upgrade", upgrade.transform);
        ui.prefabUIBuildingSelection = Prefab("Building Selection", typeof(RectTransform), typeof(UIBuildingSelection));
        UIBuildingSelection selection = ui.prefabUIBuildingSelection.GetComponent<UIBuildingSelection>();
        selection.rectTransform = (RectTransform)selection.transform;
        ui.prefabUIElementVariableInput = Prefab("Element Variable", typeof(RectTransform), typeof(UIElementVariable));
        UIElementVariable variable = ui.prefabUIElementVariableInput.GetComponent<UIElementVariable>();
        variable.rectTransform = (RectTransform)variable.transform;
        variable.input = Add<InputField>("Input", variable.transform);
        // This points at the input's own transform, a child of the variable prefab, apart from the
        // prefab's rectTransform.
        variable.rectTransformInput = (RectTransform)variable.input.transform;
    }
}
