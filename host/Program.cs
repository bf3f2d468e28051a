// The start: plays the engine's part (see README.md). It builds the boot object with AppController,
// holds the scene table, runs the frames and reads typed commands, one a line:
//   show | click <path> | tap <path> | drag <path> <path> | escape | pause | resume | wait <seconds> | quit
// A path part "Name[2]" is the third active object of that name among its siblings (show prints the index).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    private const float Step = 0.05f;

    /// <summary>
    /// Scene name -> the root component classes the scene holds. A class not (yet) in the game is
    /// left out, so the table follows the build.
    /// </summary>
    private static readonly string[][] SceneTable =
    {
        new[] { "menu", "MenuGUIController" },
        new[] { "map", "MapGUIController", "PanelsController", "OffersShowController", "HappyHourButton", "Autumn2016OfferMapButton", "PaperBoat2016OfferMapButton", "SmileFestival2016OfferMapButton", "SpringFall2017Button", "ValentinesDay2017Button" },
        new[] { "game", "PanelsController", "OffersShowController", "FieldController", "TaskController", "FieldGenerator", "TilePoolController", "FieldParticlesController", "FieldGUIController", "FieldWindowsHelper", "HintController", "FieldTutorialsContoller", "TaskParticlesController", "TaskStarEmmiter", "BonusesController", "Hoop", "Dolphin" },
        new[] { "seafriends", "SavedFishesController" },
        new[] { "special_season", "SpecialSeasonMapController", "PanelsController" }
    };

    public static int Main(string[] args)
    {
        EngineHost.PrefsPath = Environment.GetEnvironmentVariable("GAME_PREFS") ?? "player.prefs";
        // The game is a phone game: it runs as the Android player, with that player's purchase check.
        Application.platform = RuntimePlatform.Android;
        Boot();
        Console.Out.Write(View(false));
        string line;
        while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length > 0)
            {
                Console.Out.Write(Execute(line.Trim()));
            }
        }
        return 0;
    }

    /// <summary>
    /// Registers the scenes, makes the boot object and runs until the first scene is up.
    /// </summary>
    public static void Boot()
    {
        Assembly game = typeof(AppController).Assembly;
        foreach (string[] scene in SceneTable)
        {
            List<Type> roots = new List<Type>();
            for (int i = 1; i < scene.Length; i++)
            {
                Type type = game.GetType(scene[i]);
                if (type != null)
                {
                    roots.Add(type);
                }
            }
            EngineHost.RegisterScene(scene[0], roots.ToArray());
        }
        EngineHost.CreateFromClass(typeof(AppController));
        EngineHost.RunFor(1f, Step);
    }

    /// <summary>
    /// Runs one command and returns what is printed for it.
    /// </summary>
    public static string Execute(string line)
    {
        string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = parts.Length > 1 ? parts[1].Trim() : "";
        try
        {
            switch (parts[0])
            {
                case "show":
                    return View(true);
                case "click":
                case "tap":
                    GameObject target = Target(argument);
                    if (target == null)
                    {
                        return "no active object at '" + argument + "'\n";
                    }
                    GameObject cover = EngineHost.Cover(target);
                    if (cover != null)
                    {
                        string topWindow;
                        OpenWindows(out topWindow);
                        return "'" + argument + "' is covered by " + (topWindow ?? cover.name) + ": the tap goes nowhere\n";
                    }
                    EngineHost.Click(target);
                    EngineHost.RunFor(0.5f, Step);
                    break;
                case "drag":
                    // Names may hold spaces ("Main Camera"): the two paths split at the first space that leaves both found.
                    GameObject from = null;
                    GameObject to = null;
                    for (int i = argument.IndexOf(' '); i > 0 && (from == null || to == null); i = argument.IndexOf(' ', i + 1))
                    {
                        from = Target(argument.Substring(0, i).Trim());
                        to = Target(argument.Substring(i + 1).Trim());
                    }
                    if (from == null || to == null)
                    {
                        return "no two active objects at '" + argument + "' (drag <path> <path>)\n";
                    }
                    EngineHost.Drag(from, to);
                    EngineHost.RunFor(0.5f, Step);
                    break;
                case "escape":
                    EngineHost.PressKey(KeyCode.Escape);
                    EngineHost.RunFor(0.5f, Step);
                    break;
                case "pause":
                case "resume":
                    // The app goes to the background or comes back (OnApplicationPause).
                    EngineHost.Pause(parts[0] == "pause");
                    EngineHost.RunFor(0.5f, Step);
                    break;
                case "wait":
                    EngineHost.RunFor(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture), Step);
                    break;
                default:
                    return "commands: show, click <path>, tap <path>, drag <path> <path>, escape, pause, resume, wait <seconds>, quit\n";
            }
        }
        catch (Exception e)
        {
            return "error: " + e.Message + "\n";
        }
        return View(false);
    }

    /// <summary>
    /// The active object at the path ("field/I/J" a piece of the field), or null.
    /// </summary>
    private static GameObject Target(string path)
    {
        GameObject target = path.StartsWith("field/", StringComparison.Ordinal) ? FieldCell(path) : EngineHost.Find(path);
        return target != null && target.activeInHierarchy ? target : null;
    }

    /// <summary>
    /// The renderer's stand-in. Short: the scene, the open windows and the buttons that can be
    /// clicked. Full: the tree of active objects with their texts and sprites, and the field.
    /// </summary>
    public static string View(bool full)
    {
        StringBuilder text = new StringBuilder();
        text.Append("scene: ").Append(SceneManager.GetActiveScene().name).Append('\n');
        string topWindow;
        text.Append("windows: ").Append(string.Join(", ", OpenWindows(out topWindow))).Append('\n');
        List<string> buttons = new List<string>();
        foreach (GameObject root in EngineHost.Roots)
        {
            if (root.activeInHierarchy)
            {
                Walk(root, PathPart(root), 0, full ? text : null, buttons);
            }
        }
        // With a window open, only its buttons are listed (the window covers the rest).
        if (topWindow != null)
        {
            buttons.RemoveAll(path => path != topWindow && !path.StartsWith(topWindow + "/", StringComparison.Ordinal));
        }
        text.Append("buttons: ").Append(string.Join("  ", buttons)).Append('\n');
        if (full)
        {
            AppendField(text);
        }
        return text.ToString();
    }

    private static void Walk(GameObject go, string path, int depth, StringBuilder tree, List<string> buttons)
    {
        if (go.GetComponent<tk2dUIItem>() != null)
        {
            buttons.Add(path);
        }
        if (tree != null)
        {
            tree.Append(' ', depth * 2).Append(path.Substring(path.LastIndexOf('/') + 1)).Append(Describe(go)).Append('\n');
        }
        foreach (Transform child in go.transform)
        {
            if (child.gameObject.activeSelf)
            {
                Walk(child.gameObject, path + "/" + PathPart(child.gameObject), depth + 1, tree, buttons);
            }
        }
    }

    /// <summary>
    /// The object's name in a path: "Name[k]" when active siblings share the name (k its place among them).
    /// </summary>
    private static string PathPart(GameObject go)
    {
        IEnumerable siblings = go.transform.parent != null ? go.transform.parent : EngineHost.Roots;
        int count = 0;
        int index = 0;
        foreach (object sibling in siblings)
        {
            GameObject other = sibling is Transform t ? t.gameObject : (GameObject)sibling;
            if (other.activeSelf && other.name == go.name)
            {
                if (other == go)
                {
                    index = count;
                }
                count++;
            }
        }
        return count > 1 ? go.name + "[" + index + "]" : go.name;
    }

    private static string Describe(GameObject go)
    {
        StringBuilder text = new StringBuilder();
        TextMeshController label = go.GetComponent<TextMeshController>();
        TextMesh mesh = go.GetComponent<TextMesh>();
        if (label != null || (mesh != null && mesh.text.Length > 0))
        {
            text.Append(" \"").Append(label != null ? label.Text : mesh.text).Append('"');
        }
        tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
        if (sprite != null && sprite.spriteName.Length > 0)
        {
            text.Append(" [").Append(sprite.spriteName).Append(']');
        }
        if (go.GetComponent<tk2dUIItem>() != null)
        {
            text.Append(" (button)");
        }
        return text.ToString();
    }

    /// <summary>
    /// The open windows, oldest first; top: the path of the newest window's object.
    /// </summary>
    private static List<string> OpenWindows(out string top)
    {
        top = null;
        List<string> names = new List<string>();
        AppController app = AppController.GetInstance();
        if (app == null)
        {
            return names;
        }
        FieldInfo field = typeof(WindowsController).GetField("_activeWindows", BindingFlags.Instance | BindingFlags.NonPublic);
        if (field != null && field.GetValue(app.WindowsController) is IEnumerable windows)
        {
            foreach (WindowsController.ActiveWindowData window in windows)
            {
                if (window.Window == null)
                {
                    continue;
                }
                names.Add(window.Type + " (" + window.Window.gameObject.name + ")");
                top = PathPart(window.Window.gameObject);
                for (Transform parent = window.Window.transform.parent; parent != null; parent = parent.parent)
                {
                    top = PathPart(parent.gameObject) + "/" + top;
                }
            }
        }
        return names;
    }

    /// <summary>
    /// The pieces of the playing field (field[I, J]: I the column, J the row, 0 on top), or null.
    /// </summary>
    private static BaseItem[,] FieldGrid()
    {
        FieldController field = UnityEngine.Object.FindObjectOfType<FieldController>();
        FieldInfo cells = typeof(FieldController).GetField("_mainField", BindingFlags.Instance | BindingFlags.NonPublic);
        return field == null || cells == null ? null : cells.GetValue(field) as BaseItem[,];
    }

    /// <summary>
    /// "field/I/J": the piece in that cell (the pieces' object names repeat, so a path can't
    /// tell them apart).
    /// </summary>
    private static GameObject FieldCell(string path)
    {
        string[] parts = path.Split('/');
        BaseItem[,] grid = FieldGrid();
        BaseItem item = grid == null || parts.Length != 3 ? null : grid[int.Parse(parts[1]), int.Parse(parts[2])];
        return item == null ? null : item.gameObject;
    }

    /// <summary>
    /// The field row by row from the top: each piece's kind, "." when empty, in brackets when it takes no swap (in a conch
    /// or sand, under a crab, in oil, ...: the piece's own IsCanSelect, while the field takes input); then the special
    /// pieces (line, cross, colour bomb) by their cells.
    /// </summary>
    private static void AppendField(StringBuilder text)
    {
        BaseItem[,] grid = FieldGrid();
        if (grid == null)
        {
            return;
        }
        MethodInfo canSelect = typeof(SelectableItem).GetMethod("IsCanSelect", BindingFlags.Instance | BindingFlags.NonPublic);
        bool locked = UnityEngine.Object.FindObjectOfType<FieldController>().GetInputLockedState();
        StringBuilder special = new StringBuilder();
        text.Append("field (tap field/I/J; I the column, J the row):\n");
        for (int j = 0; j < grid.GetLength(1); j++)
        {
            text.Append(j).Append(':');
            for (int i = 0; i < grid.GetLength(0); i++)
            {
                BaseItem item = grid[i, j];
                string kind = item == null ? "." : item.Type.ToString();
                if (item is SelectableItem && !locked && !(bool)canSelect.Invoke(item, null))
                {
                    kind = "(" + kind + ")";
                }
                if (item is Fish fish && fish.GetSuperType() != FigureType.Simple)
                {
                    special.Append(' ').Append(i).Append('/').Append(j).Append(' ').Append(fish.GetSuperType());
                }
                text.Append(' ').Append(kind.PadRight(10));
            }
            text.Append('\n');
        }
        if (special.Length > 0)
        {
            text.Append("special pieces:").Append(special).Append('\n');
        }
    }
}
