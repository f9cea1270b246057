/*
 * Builds the two scenes the engine can load: index 0 is the main menu and index 1 is the game for
 * a given seed. Each builder creates GameObjects with their components, then fills them through
 * chained Set calls. Each Set call takes a member name and a value and returns the component, so
 * the next call can follow. Other code looks several objects up by name or tag, so the names Menu,
 * BuildMenu, DescriptionPanel, NavMesh, TilePointer, Elder and GameManager, and the tags Unit and
 * GridTile, must stay as written. Tiles and buildings both pass through OnGrid.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using NavMeshPlus.Components;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static ResourceManager;

// The game's two scenes, built object by object as Unity would load them, with the values an inspector would hold.
public static class Scenes
{
    /// <summary>
    /// Session.Map reads this again to size its grid and centre rows and columns, so it has to
    /// match what the generator was given. Game reads it when scene 1 is built, so a change takes
    /// effect on the next load of that scene.
    /// </summary>
    public static int mapSize = 30;

    /// <summary>
    /// The game builder captures the seed in a closure, so every load of scene 1 hands MapGenerator
    /// the same seed.
    /// </summary>
    public static void Register(int seed)
    {
        Engine.RegisterScene(0, MainMenu);
        Engine.RegisterScene(1, () => Game(seed));
    }

    /// <summary>
    /// RectTransform is always put first. Rect and Session.Show cast these objects' transforms to
    /// RectTransform, and Show finds UI objects by that type.
    /// </summary>
    static GameObject Ui(string name, params Type[] components) => new(name, components.Prepend(typeof(RectTransform)).ToArray());
    /// <summary>
    /// Sprites carry only a name, and that name is what Session.Show prints for an image.
    /// </summary>
    static Sprite Blank(string name) => new() { name = name };
    /// <summary>
    /// Numbering starts at 0, so Blanks("dirt", 3) gives dirt_0, dirt_1 and dirt_2.
    /// </summary>
    static Sprite[] Blanks(string name, int count) => Enumerable.Range(0, count).Select(i => Blank($"{name}_{i}")).ToArray();
    static RectTransform Rect(GameObject go, float x, float y)
    {
        var rect = (RectTransform)go.transform;
        rect.anchoredPosition = new Vector2(x, y);
        return rect;
    }

    static void MainMenu()
    {
        GameObject start = Ui("Start");
        // Play and Exit start far off to the sides, at x -1200 and 1200, and the title starts at y
        // 700. The three targetPositions and speed 5 go to Main_menu along with them.
        RectTransform title = Rect(Ui("NameGame"), 0, 700);
        RectTransform play = Rect(Ui("Play"), -1200, 0);
        RectTransform exit = Rect(Ui("Exit"), 1200, -150);
        // Session.Press finds this object by the name Menu for the Play and Exit commands.
        // TestMove gets the same Start object that Main_menu holds.
        new GameObject("Menu", typeof(Main_menu), typeof(TestMove)).GetComponent<Main_menu>()
            .Set("buttons", new[] { play, exit })
            .Set("NameGame", title)
            .Set("targetPositions", new[] { new Vector2(0, 0), new Vector2(0, -150), new Vector2(0, 300) })
            .Set("Start", start)
            .Set("speed", 5)
            .GetComponent<TestMove>().Start = start;
    }

    public static void Game(int seed)
    {
        // Camera.main looks for the MainCamera tag, and Session turns every typed world coordinate
        // into screen space through that camera, so move, click and drag all depend on it.
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraMovement)) { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 0, -10);
        // An orthographic size of 5 is half the view height, so the view spans 10 world units
        // vertically.
        camera.GetComponent<Camera>().orthographicSize = 5;

        GameObject grid = new("Grid", typeof(MapGenerator));
        // Tiles whose last Tile argument is true (stone, forest, spruce forest and gold) also get
        // TileUnitAppointToWork.
        grid.GetComponent<MapGenerator>()
            .Set("mapSize", mapSize).Set("seed", seed)
            .Set("tileObj", new TilePrefabs
            {
                dirtTile = Tile("DirtTile", "Земля", "dirt", false),
                rockTile = Tile("RockTile", "Скала", "rock", false),
                stoneTile = Tile("StoneTile", "Камень", "stone", true),
                waterTile = Tile("WaterTile", "Вода", "water", false),
                forestTile = Tile("ForestTile", "Лес", "forest", true),
                spruceForestTile = Tile("SpruceForestTile", "Ельник", "spruce", true),
                goldTile = Tile("GoldTile", "Золото", "gold", true),
                riverTile = Tile("RiverTile", "Река", "river", false),
            })
            .Set("tileSprites", new TileSprites
            {
                dirtTile = Blanks("dirt", 3), rockTile = Blanks("rock", 2), stoneTile = Blanks("stone", 2), waterTile = Blanks("water", 2),
                forestTile = Blanks("forest", 2), spruceForestTile = Blanks("spruce", 2), goldTile = Blanks("gold", 2), riverTile = Blanks("river", 5),
            })
            .Set("dirtDecayIterations", 20)
            .Set("stoneSettings", new TileSettings { clustersCount = 3, minHeight = 0.45f, chance = 0.3f })
            .Set("forestSettings", new TileSettings { clustersCount = 2, minHeight = 0.45f, chance = 0.4f })
            .Set("goldSettings", new TileSettings { clustersCount = 2, minHeight = 0.5f, chance = 0.3f })
            .Set("riverCount", 2);

        // The manager carries two AudioSource components. UnitSpawner finds this object by the
        // name GameManager to raise peopleCount.
        var manager = new GameObject("GameManager", typeof(ResourceManager), typeof(AudioManager), typeof(AudioSource), typeof(AudioSource), typeof(ClickManager), typeof(EraManager));
        ResourceManager resources = manager.GetComponent<ResourceManager>().Set("happiness", 50);
        // Each word gives both a field and a UI object: "food" sets foodText to the text on
        // FoodText, and "foodIncome" sets foodIncomeText to the one on FoodIncomeText.
        foreach (string text in new[] { "food", "wood", "stone", "gold", "happiness", "housing", "foodIncome", "woodIncome", "stoneIncome", "goldIncome" })
            resources.Set(text + "Text", Ui(char.ToUpper(text[0]) + text[1..] + "Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());

        // Session.Show finds the pointer by the name TilePointer and prints its position and
        // colour.
        var pointer = new GameObject("TilePointer", typeof(SpriteRenderer));
        pointer.GetComponent<SpriteRenderer>().sprite = Blank("pointer");
        // The mask covers the same two layers that UnitMovement raycasts against and that OnGrid
        // and Unit put objects on.
        manager.GetComponent<ClickManager>().Set("TilePointer", pointer).clickLayer = LayerMask.GetMask("GridTile", "Unit");
        manager.GetComponent<EraManager>().Set("eraName", Ui("EraName", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>()).Set("newEraTime", 60f)
            .bar = Ui("EraBar", typeof(Image)).GetComponent<Image>();

        // Session.Press finds this object by name for the Bake command.
        new GameObject("NavMesh", typeof(NavMeshSurface), typeof(NavMeshBake));

        GameObject menu = Ui("BuildMenu", typeof(BuildMenu));
        GameObject open = new("BuildMenuOpen"), closed = new("BuildMenuClosed");
        // The menu starts at the closed point, 320 units below the open one.
        open.transform.position = new Vector3(960, 120);
        menu.transform.position = closed.transform.position = new Vector3(960, -200);
        menu.GetComponent<BuildMenu>().Set("pointOpen", open).Set("pointClose", closed);
        // Each entry gives the resource the building yields, its income, then the cost pairs. The
        // Market, for one, costs 2 wood and 5 gold and yields 3 gold.
        Entry<Farm>(menu, "Ферма", ResourceType.food, 2, (ResourceType.wood, 4));
        Entry<House>(menu, "Дом", ResourceType.food, 0, (ResourceType.wood, 3), (ResourceType.stone, 2));
        Entry<Barn>(menu, "Амбар", ResourceType.food, 0, (ResourceType.wood, 4));
        Entry<Market>(menu, "Рынок", ResourceType.gold, 3, (ResourceType.wood, 2), (ResourceType.gold, 5));
        Entry<Mine>(menu, "Шахта", ResourceType.stone, 2, (ResourceType.wood, 4));
        Entry<Sawmill>(menu, "Лесопилка", ResourceType.wood, 2, (ResourceType.stone, 4));

        // UnitSpawner clones this prefab, which gets the same parts and setup as the three units
        // placed below.
        GameObject unit = Unit(Engine.Prefab("Unit", UnitParts));
        var spawner = new GameObject("UnitSpawner", typeof(UnitSpawner));
        spawner.transform.position = new Vector3(0, 0, -1);
        spawner.GetComponent<UnitSpawner>().Set("unitPrefab", unit);
        // x is 0.1 times (i - 1), so the starting units stand at -0.1, 0 and 0.1, at the same z of
        // -1 as the spawner.
        for (int i = 0; i < 3; i++)
            Unit(new GameObject($"Unit {i}", UnitParts)).transform.position = new Vector3(0.1f * (i - 1), 0, -1);

        // Session.Press finds the panel by the name DescriptionPanel for the Close command. The
        // Name text becomes its child.
        Ui("Name", typeof(TextMeshProUGUI)).transform.parent = Ui("DescriptionPanel", typeof(Image), typeof(DescriptionPanel)).transform;
        Ui("HappinessIcon", typeof(Image), typeof(HappinessStat)).GetComponent<HappinessStat>()
            .Set("resourceManager", manager).Set("sprites", Blanks("happiness", 5));
        // Constructing the EventSystem makes it EventSystem.current, which UnitMovement asks
        // whether the pointer is over UI.
        new GameObject("EventSystem", typeof(EventSystem));

        GameObject window = Ui("PhraseWindow", typeof(ElderTextManager));
        window.GetComponent<ElderTextManager>().Set("offset", new Vector3(0, 120));
        GameObject phrase = Ui("Phrase", typeof(TextMeshProUGUI));
        phrase.transform.parent = window.transform;
        // The dialogue file is read from a Case_study folder beside the running program. If the
        // file is absent, File.ReadAllText throws while the scene is being built.
        string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Case_study", "ElderDialogueData.json"));
        var elder = new GameObject("Elder", typeof(Animator), typeof(SpriteRenderer), typeof(ElderBehaviour));
        // The elder starts hidden, and Session.Show reports this same Animator flag.
        elder.GetComponent<Animator>().SetBool("invisible", true);
        // IncludeFields makes System.Text.Json read public fields, which it skips by default.
        elder.GetComponent<ElderBehaviour>()
            .Set("phraseField", phrase.GetComponent<TextMeshProUGUI>())
            .phrases = JsonSerializer.Deserialize<ElderDialogueData>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    /// <summary>
    /// The unit prefab and the starting units share this list, and Unit relies on it containing
    /// BoxCollider2D, NavMeshAgent and SpriteRenderer.
    /// </summary>
    static readonly Type[] UnitParts = { typeof(SpriteRenderer), typeof(Animator), typeof(NavMeshAgent), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(UnitMovement), typeof(UnitAnimation) };

    static GameObject Unit(GameObject go)
    {
        // UnitMovement checks the Unit tag on a click and Session.Show lists objects by it. The
        // Unit layer puts units under the click masks.
        go.tag = "Unit";
        go.layer = LayerMask.NameToLayer("Unit");
        go.GetComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.1f);
        // With Session's 0.05-second steps, speed 1 moves a unit 0.05 world units per step, so
        // crossing one 0.32-wide tile takes 7 steps.
        go.GetComponent<NavMeshAgent>().speed = 1f;
        go.GetComponent<SpriteRenderer>().sprite = Blank("villager");
        return go;
    }

    static GameObject OnGrid(GameObject go, string title, Sprite sprite)
    {
        // The GridTile tag and layer let Session.Map and Show find tiles and buildings and let
        // clicks hit them. The trigger box matches the 0.32 by 0.25 cell that Session.Map divides
        // positions by.
        go.tag = "GridTile";
        go.layer = LayerMask.NameToLayer("GridTile");
        var box = go.GetComponent<BoxCollider2D>();
        box.size = new Vector2(0.32f, 0.25f);
        box.isTrigger = true;
        go.GetComponent<DescriptionPanel>().descriptionName = title;
        // The sprite may be null, as Entry passes for buildings.
        go.GetComponent<SpriteRenderer>().sprite = sprite;
        return go;
    }

    static GameObject Tile(string name, string title, string sprite, bool work)
    {
        Type[] parts = { typeof(SpriteRenderer), typeof(TileBehaviour), typeof(BoxCollider2D), typeof(DescriptionPanel) };
        // For stone this gives a StoneTile prefab with TileUnitAppointToWork added and sprite
        // stone_0, the same name as the first of its Blanks list.
        return OnGrid(Engine.Prefab(name, work ? parts.Append(typeof(TileUnitAppointToWork)).ToArray() : parts), title, Blank(sprite + "_0"));
    }

    // A build menu entry (a Toggle with the building switched off the grid) and the prefab it places.
    static void Entry<T>(GameObject menu, string title, ResourceType resource, int income, params (ResourceType type, int value)[] cost) where T : Building
    {
        // The type name serves as the prefab name, the menu entry name and the sprite stem: Farm
        // gives farm_0 to farm_3.
        string name = typeof(T).Name;
        GameObject prefab = OnGrid(Engine.Prefab(name, typeof(SpriteRenderer), typeof(T), typeof(BoxCollider2D), typeof(DescriptionPanel)), title, null);
        T building = prefab.GetComponent<T>()
            .Set("constructSprites", Blanks(name.ToLower(), 4)).Set("constructTime", 3f).Set("income", income).Set("resourceType", resource);
        // This marks the placed building as a building tile, which Session.Map prints by its
        // tileType.
        building.tileType = MapGenerator.TileType.building;

        // The menu entry is a second object named like the type, carrying a Toggle and the same
        // component. Session.Press switches this Toggle on when given the name, as in "press
        // Farm".
        var entry = new GameObject(name, typeof(Toggle), typeof(T));
        entry.transform.parent = menu.transform;
        entry.GetComponent<T>().Set("buildingObj", prefab)
            .Set("buildCost", cost.Select(c => new Building.typeCount { type = c.type, value = c.value }).ToArray())
            .onGrid = false;
    }
}
