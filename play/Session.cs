/*
 * Drives the engine from typed commands. Start registers the scenes, queues scene 0 and runs one
 * frame, so the menu exists before the first command. Run splits a line into words; input commands
 * set Input or EventSystem fields and then step one or more frames of FrameStep seconds. The show
 * and map commands print the current objects without stepping. Commands give coordinates in world
 * units, which the main camera turns into screen positions. Malformed arguments come out as one
 * printed line instead of ending the run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Unity's part: runs the frames and turns the player's typed commands into the input of a frame.
public static class Session
{
    /// <summary>
    /// Each frame advances 0.05 seconds, so "wait 1" runs 20 frames.
    /// </summary>
    public const float FrameStep = 0.05f;
    /// <summary>
    /// The character at index n stands for the tile type whose number is n, and the legend printed
    /// by Map lists them in the same order.
    /// </summary>
    const string MapLegend = "~.o^fFg=rB";

    public static void Start(int seed)
    {
        // The invariant culture keeps int.Parse and the printed numbers the same on every machine;
        // F also parses floats with it explicitly.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.quit = false;
        Scenes.Register(seed);
        // LoadScene only records the index, so the Step that follows is what builds the menu.
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Engine.Step(FrameStep);
    }

    static void Frame() => Engine.Step(FrameStep);
    static void Print(string line) => Engine.output(line);

    public static void Run(string line)
    {
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # do nothing and run no frame.
        if (a.Length == 0 || a[0].StartsWith('#')) return;
        // A missing argument makes a[i] throw IndexOutOfRangeException, and a non-number throws
        // FormatException; both are caught below.
        float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
        try
        {
            switch (a[0])
            {
                case "wait":
                    // Seconds are rounded to whole frames: "wait 0.12" runs round(2.4) = 2 frames.
                    // The loop stops as soon as a frame sets Engine.quit.
                    for (int i = (int)MathF.Round(F(1) / FrameStep); i > 0 && !Engine.quit; i--) Frame();
                    break;
                case "key":
                    // Key names match KeyCode ignoring case, so "key space" works. An unknown name
                    // throws ArgumentException.
                    Input.keysDown.Add(Enum.Parse<KeyCode>(a[1], true));
                    Frame();
                    break;
                case "move":
                    Input.mousePosition = ToScreen(F(1), F(2));
                    Frame();
                    break;
                case "click":
                    // The optional fourth word picks the button, 0 by default. Down, held and up
                    // are all set for one frame, so the click starts and ends within it.
                    int button = a.Length > 3 ? int.Parse(a[3]) : 0;
                    Input.mousePosition = ToScreen(F(1), F(2));
                    Input.buttonDown[button] = Input.buttonHeld[button] = Input.buttonUp[button] = true;
                    Frame();
                    break;
                case "drag":
                    // A drag uses button 2 over three frames: press at the start point, hold at
                    // the end point, then release there.
                    Vector3 from = ToScreen(F(1), F(2)), to = ToScreen(F(3), F(4));
                    Input.mousePosition = from;
                    Input.buttonDown[2] = Input.buttonHeld[2] = true;
                    Frame();
                    Input.mousePosition = to;
                    Input.buttonHeld[2] = true;
                    Frame();
                    Input.mousePosition = to;
                    Input.buttonUp[2] = true;
                    Frame();
                    break;
                case "scroll":
                    Input.scrollWheel = F(1);
                    Frame();
                    break;
                case "press":
                    // The pointer is marked as over UI so that world-click handlers such as
                    // UnitMovement skip this frame. The element's handler is then called directly,
                    // before the frame runs.
                    EventSystem.pointerOverUI = true;
                    Press(a[1]);
                    Frame();
                    break;
                case "show":
                    // Both show and map print the state without running a frame.
                    Show();
                    break;
                case "map":
                    Map();
                    break;
                default:
                    Print($"Неизвестная команда: {a[0]}");
                    break;
            }
        }
        catch (Exception e) when (e is FormatException or IndexOutOfRangeException or ArgumentException or NullReferenceException)
        {
            Print($"Не понял «{line}»: {e.Message}");
        }
    }

    /// <summary>
    /// The camera turns world coordinates into the screen position that Input.mousePosition holds,
    /// with z taken as 0.
    /// </summary>
    static Vector3 ToScreen(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y));

    // What the UI element of that name does when it is pressed.
    static void Press(string name)
    {
        switch (name)
        {
            case "Play": GameObject.Find("Menu").GetComponent<Main_menu>().PlayGame(); break;
            case "Exit": GameObject.Find("Menu").GetComponent<Main_menu>().ExitGame(); break;
            case "BuildMenu": GameObject.Find("BuildMenu").GetComponent<BuildMenu>().ChangeBuildingMenuPosition(); break;
            case "Close": GameObject.Find("DescriptionPanel").GetComponent<DescriptionPanel>().CloseDescription(); break;
            case "Bake": GameObject.Find("NavMesh").GetComponent<NavMeshBake>().BakeNavMesh(); break;
            // Any other name is taken as an object with a Toggle, such as the build menu entry
            // Farm from Scenes.Entry, and that Toggle is switched on.
            default: GameObject.Find(name).GetComponent<Toggle>().isOn = true; break;
        }
    }

    static void Show()
    {
        // UI objects show their anchored and world positions only when these are non-zero. Text
        // appears only when non-empty, with its colour only when not white, and an image appears
        // as its sprite and fill or as hidden.
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<RectTransform>().Select(r => r.gameObject))
        {
            var parts = new List<string>();
            Vector2 anchored = ((RectTransform)go.transform).anchoredPosition;
            if (anchored.magnitude > 0) parts.Add($"на {anchored}");
            if (((Vector2)go.transform.position).magnitude > 0) parts.Add($"в {(Vector2)go.transform.position}");
            if (go.TryGetComponent(out TextMeshProUGUI text) && text.text != "")
                parts.Add($"«{text.text}»" + (text.color.Equals(Color.white) ? "" : $" цвет {text.color}"));
            if (go.TryGetComponent(out Image image))
                parts.Add(image.enabled ? $"картинка {image.sprite?.name ?? "-"}, заполнение {image.fillAmount:F2}" : "скрыта");
            Print(parts.Count > 0 ? $"{go.name}: {string.Join(", ", parts)}" : go.name);
        }
        Camera camera = Camera.main;
        if (camera != null) Print($"Камера: {(Vector2)camera.transform.position}, размер {camera.orthographicSize:F2}");
        GameObject pointer = GameObject.Find("TilePointer");
        if (pointer != null) Print($"Указатель: {(Vector2)pointer.transform.position}, цвет {pointer.GetComponent<SpriteRenderer>().color}");
        GameObject elder = GameObject.Find("Elder");
        if (elder != null) Print($"Старейшина: {(Vector2)elder.transform.position}, {(elder.GetComponent<Animator>().GetBool("invisible") ? "скрыт" : "виден")}");
        foreach (GameObject unit in GameObject.FindGameObjectsWithTag("Unit"))
        {
            var move = unit.GetComponent<UnitMovement>();
            // The target shown is UnitMovement.previousTile, the tile the unit was last sent to.
            Print($"{unit.name}: {(Vector2)unit.transform.position}, работает {(move.working ? "да" : "нет")}, цель {(move.previousTile != null ? move.previousTile.name : "-")}, moving {unit.GetComponent<Animator>().GetInteger("moving")}");
        }
        foreach (GameObject tile in GameObject.FindGameObjectsWithTag("GridTile"))
        {
            var sprite = tile.GetComponent<SpriteRenderer>();
            // Buildings are always listed; other tiles appear only when their colour is not white,
            // printed as highlighted.
            if (tile.TryGetComponent(out Building _)) Print($"{tile.name}: {(Vector2)tile.transform.position}, спрайт {sprite.sprite?.name}, цвет {sprite.color}");
            else if (!sprite.color.Equals(Color.white)) Print($"Выделен {tile.name}: {(Vector2)tile.transform.position}");
        }
    }

    // The grid row by row, the top row first, one character per tile; even rows sit half a tile to the right.
    static void Map()
    {
        // half centres the grid: mapSize 30 gives half 15, so a tile at y 0 lands in row 15.
        int half = Scenes.mapSize / 2;
        var cells = new char[Scenes.mapSize, Scenes.mapSize];
        foreach (GameObject tile in GameObject.FindGameObjectsWithTag("GridTile"))
        {
            Vector3 p = tile.transform.position;
            int row = (int)MathF.Round(p.y / 0.25f) + half;
            // Even rows are shifted by 0.16, half a tile width, before dividing: at y 0.25 (row
            // 16), x 0.48 gives (0.48 - 0.16) / 0.32 = 1, so column 16.
            int col = (int)MathF.Round((p.x - (row % 2 == 0 ? 0.16f : 0f)) / 0.32f) + half;
            // Tiles that fall outside the grid are dropped rather than indexed.
            if (row >= 0 && row < Scenes.mapSize && col >= 0 && col < Scenes.mapSize)
                cells[row, col] = MapLegend[(int)tile.GetComponent<TileBehaviour>().tileType];
        }
        for (int row = Scenes.mapSize - 1; row >= 0; row--)
            Print((row % 2 == 0 ? " " : "") + string.Join(" ", Enumerable.Range(0, Scenes.mapSize).Select(col => cells[row, col] == 0 ? ' ' : cells[row, col])));
        Print("~ вода, . земля, o камень, ^ скала, f лес, F ельник, g золото, = река, r исток, B постройка");
    }
}
