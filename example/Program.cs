// The start: does Unity's part for the game's scripts and no more. It loads the scene Main, runs
// frames, turns typed commands into taps, drags and the back key, and prints the screen.
// Commands (one a line): look | click NAME | drag N CELLS | key back | away | wait SECONDS | quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// A console host for the game. Each command runs through Run, which finds its target through
/// FindTarget or Drag, then steps the engine. The look command prints the state through Look,
/// Describe and Board.
/// </summary>
public static class Program
{
    const float FRAME = 1f / 30f;
    /// <summary>
    /// The game seconds run after click, key, away and drag before the next command is read. Look,
    /// wait and quit do not step.
    /// </summary>
    const float AFTER_COMMAND = 1f;

    public static int Main(string[] args)
    {
        // Without a caller-given data path, each run gets its own new, empty directory under the
        // temp folder, named by a fresh GUID.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_PATH")))
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        }

        // The local NTP responder's port goes into GAME_NTP_SERVER before the scene loads, since
        // NtpDateTime reads that variable in Awake.
        var ntp = new Ntp.NtpResponder();
        Environment.SetEnvironmentVariable("GAME_NTP_SERVER", "127.0.0.1:" + ntp.Start());

        // FrameTime must be set before the first Step; the two seconds that follow let the scene
        // start before any command is read.
        EngineHost.FrameTime = FRAME;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
        EngineHost.Step(2f);

        string line;
        // The loop ends at end of input, or as soon as the game asks to quit, even with lines
        // still waiting.
        while (!EngineHost.QuitRequested && null != (line = Console.ReadLine()))
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank or all-space lines are skipped without an echo.
            if (0 == words.Length)
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            string error = Run(words);
            if (null != error)
            {
                Console.WriteLine("! " + error);
            }
            // Checked after Run, which returns null for quit without stepping.
            if ("quit" == words[0])
            {
                break;
            }
        }
        if (EngineHost.QuitRequested)
        {
            Console.WriteLine("application quit");
        }
        // Saving and stopping happen on every way out of the loop, and the exit code is always 0.
        PlayerPrefs.Save();
        ntp.Stop();
        return 0;
    }

    /// <summary>
    /// Returns an error text for the caller to print, or null. Click, key back and away fall
    /// through to the shared step below; drag steps inside Drag, and wait steps only by its own
    /// amount.
    /// </summary>
    static string Run(string[] words)
    {
        switch (words[0])
        {
            case "look":
                Console.Write(Look());
                return null;
            case "click":
                if (words.Length < 2) return "usage: click NAME";
                GameObject target = FindTarget(words[1]);
                if (null == target) return "no active button " + words[1];
                // NGUI buttons and toggles are tapped through UICamera. Anything else that
                // FindTarget accepts as clickable, such as a board coin, is tapped through
                // EasyTouch.
                if (null != target.GetComponent<UIButton>() || null != target.GetComponent<CustomToggle>())
                {
                    UICamera.Tap(target);
                }
                else
                {
                    EasyTouch.Tap(target);
                }
                break;
            case "drag":
                int index, cells;
                if (words.Length < 3 || !int.TryParse(words[1], out index) || !int.TryParse(words[2], out cells)) return "usage: drag N CELLS";
                return Drag(index, cells);
            case "key":
                if (words.Length < 2 || "back" != words[1]) return "usage: key back";
                Input.PressKey(KeyCode.Escape);
                break;
            case "away":
                EngineHost.PauseAndResume();
                break;
            case "wait":
                float seconds;
                // Parsed with the invariant culture, so "0.5" means half a second whatever the
                // machine's locale.
                if (words.Length < 2 || !float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) return "usage: wait SECONDS";
                EngineHost.Step(seconds);
                return null;
            case "quit":
                return null;
            default:
                return "unknown command " + words[0];
        }
        EngineHost.Step(AFTER_COMMAND);
        return null;
    }

    /// <summary>The open popups, topmost last, as PopupControl keeps them.</summary>
    static List<KeyValuePair<string, GameObject>> OpenPopups()
    {
        var result = new List<KeyValuePair<string, GameObject>>();
        PopupControl control = UnityEngine.Object.FindObjectOfType<PopupControl>();
        if (null == control) return result;
        // PopupControl keeps both lists in private fields, so they are read by reflection; popups
        // is indexed by the int value of each open popup type.
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        var open = (List<Qualetro.PopupType>)typeof(PopupControl).GetField("openPopups", flags).GetValue(control);
        var popups = (List<PopupBase>)typeof(PopupControl).GetField("popups", flags).GetValue(control);
        foreach (Qualetro.PopupType type in open)
        {
            result.Add(new KeyValuePair<string, GameObject>(type.ToString(), popups[(int)type].gameObject));
        }
        return result;
    }

    /// <summary>
    /// Null when there is no SceneChanger or no SceneBase reports the changer's current scene type.
    /// </summary>
    static SceneBase CurrentScene()
    {
        SceneChanger changer = UnityEngine.Object.FindObjectOfType<SceneChanger>();
        if (null == changer) return null;
        Qualetro.SceneType type = changer.GetCurSceneType();
        return UnityEngine.Object.FindObjectsOfType<SceneBase>().FirstOrDefault(s => s.GetSceneType() == type);
    }

    /// <summary>The topmost open popup first, then the current scene, then anything on screen.</summary>
    static GameObject FindTarget(string name)
    {
        var roots = new List<GameObject>();
        var popups = OpenPopups();
        if (0 < popups.Count) roots.Add(popups[popups.Count - 1].Value);
        SceneBase scene = CurrentScene();
        if (null != scene) roots.Add(scene.gameObject);
        roots.AddRange(EngineHost.RootObjects());
        foreach (GameObject root in roots)
        {
            foreach (GameObject go in Active(root))
            {
                string path = PathFrom(root, go);
                // A name matches the object's own name, its full path below the root, or any tail
                // of that path after a slash. For the path "Bottom/Panel/Play", the names "Play",
                // "Panel/Play" and "Bottom/Panel/Play" all match. The first clickable match in
                // depth-first order wins.
                if (Clickable(go) && (go.name == name || path == name || path.EndsWith("/" + name))) return go;
            }
        }
        return null;
    }

    static bool Clickable(GameObject go)
    {
        // A finger picks a board coin only while its collider is on (a tapped coin turns it off).
        return null != go.GetComponent<UIButton>() || null != go.GetComponent<CustomToggle>() || (null != go.GetComponent<IngameCoin>() && go.GetComponent<Collider>().enabled);
    }

    /// <summary>The active objects on the screen (720 x 1280 around the origin): what lies off it, as a
    /// slid-out button, is neither shown nor tapped, unless a scroll list brings it in with a swipe.</summary>
    static IEnumerable<GameObject> Active(GameObject root)
    {
        Vector3 at = root.transform.position;
        // Each object is tested by its own world position against half the screen size. With a
        // width of 720, x = 400 lies off screen, and that object and its whole subtree are
        // skipped.
        bool offScreen = Screen.width / 2f < Math.Abs(at.x) || Screen.height / 2f < Math.Abs(at.y);
        // GetComponentInParent also looks at the object itself, so a scroll view, or anything
        // under one, is kept even when it is off screen.
        if (!root.activeInHierarchy || offScreen && null == root.GetComponentInParent<UIScrollView>()) yield break;
        yield return root;
        for (int i = 0; i < root.transform.childCount; i++)
        {
            foreach (GameObject go in Active(root.transform.GetChild(i).gameObject)) yield return go;
        }
    }

    static string PathFrom(GameObject root, GameObject go)
    {
        var names = new List<string>();
        // Root's own name is left out. If go is not under root, the walk goes up to the top of the
        // hierarchy.
        for (Transform t = go.transform; null != t && t != root.transform; t = t.parent) names.Insert(0, t.name);
        // For the root itself the path is just its name.
        return 0 == names.Count ? go.name : string.Join("/", names);
    }

    static string Look()
    {
        var sb = new StringBuilder();
        SceneBase scene = CurrentScene();
        if (null != scene)
        {
            sb.AppendLine("scene " + scene.GetSceneType());
            Describe(sb, scene.gameObject);
            // The board text follows the scene's own lines. Popups come after, bottom first, in
            // the order OpenPopups returns them.
            if (scene is SceneGame || scene is SceneDailyPuzzle) Board(sb);
        }
        foreach (var popup in OpenPopups())
        {
            sb.AppendLine("popup " + popup.Key);
            Describe(sb, popup.Value);
        }
        return sb.ToString();
    }

    static void Describe(StringBuilder sb, GameObject root)
    {
        foreach (GameObject go in Active(root))
        {
            string path = PathFrom(root, go);
            UILabel label = go.GetComponent<UILabel>();
            // One object can give several lines, one for each kind of component it has.
            if (null != label && !string.IsNullOrEmpty(label.text)) sb.AppendLine("  label " + path + ": " + label.text);
            UISprite sprite = go.GetComponent<UISprite>();
            if (null != sprite && !string.IsNullOrEmpty(sprite.spriteName)) sb.AppendLine("  sprite " + path + ": " + sprite.spriteName);
            UIButton button = go.GetComponent<UIButton>();
            if (null != button) sb.AppendLine("  button " + path + (button.isEnabled ? "" : " (disabled)"));
            CustomToggle toggle = go.GetComponent<CustomToggle>();
            if (null != toggle) sb.AppendLine("  toggle " + path + (toggle.On ? " on" : " off"));
            UIProgressBar bar = go.GetComponent<UIProgressBar>();
            // The "0.##" format prints 0.5 as "0.5", 1 as "1" and 0.333 as "0.33".
            if (null != bar) sb.AppendLine("  progress " + path + ": " + bar.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
            if (null != go.GetComponent<IngameCoin>()) sb.AppendLine("  coin " + path);
        }
    }

    static void Board(StringBuilder sb)
    {
        Board board = GameControllerBase.GameBoard;
        if (null == board) return;
        // Seven columns: the seventh is the exit column. It stays blank unless a block stands
        // there, and TrimEnd drops the blank from the row.
        var grid = new char[6, 7];
        for (int r = 0; r < 6; r++) for (int c = 0; c < 7; c++) grid[r, c] = c < 6 ? '.' : ' ';
        for (int i = 0; i < board._blocks.Length; i++)
        {
            Block block = board._blocks[i];
            bool horizontal = block.Orientation == BlockOrientation.Orientation.Horizontal;
            for (int k = 0; k < block.Length; k++)
            {
                int r = block.Row + (horizontal ? 0 : k), c = block.Column + (horizontal ? k : 0);
                // Fixed obstacles print '#'. Block indexes 0 to 9 print as digits and 10 on as
                // letters, so index 11 prints 'b'. A later block overwrites an earlier one in a
                // shared cell.
                if (0 <= r && r < 6 && 0 <= c && c < 7) grid[r, c] = Qualetro.BlockType.obstacleFixed == block.BlockType ? '#' : i < 10 ? (char)('0' + i) : (char)('a' + i - 10);
            }
        }
        sb.AppendLine("  board (block numbers, # fixed; player 0 exits on the right of row " + board._blocks[0].Row + ")");
        for (int r = 0; r < 6; r++)
        {
            var row = new StringBuilder("  ");
            for (int c = 0; c < 7; c++) row.Append(grid[r, c]).Append(' ');
            sb.AppendLine(row.ToString().TrimEnd());
        }
        // The coins on the board (scene roots) that a finger can still pick, by the cell they sit on.
        foreach (IngameCoin coin in UnityEngine.Object.FindObjectsOfType<IngameCoin>().Where(c => Clickable(c.gameObject)))
        {
            // Rows grow downward while world y grows upward, so y is negated. An offset of 1.5
            // cells right and 0.2 cells down gives row 0, column 1.
            Vector3 at = coin.transform.position - (Vector3)GameControllerBase.LeftTopPosition;
            float size = GameControllerBase.BoxSize / 100f;
            sb.AppendLine("  coin " + coin.name + " on row " + Mathf.FloorToInt(-at.y / size) + ", column " + Mathf.FloorToInt(at.x / size));
        }
        // The hint ghost (hint mode or an idle hint): the block it points at and the drag that follows it.
        GameObject ghost = null == GameControllerBase.hintBlock ? null : new[] { GameControllerBase.hintBlock.hintObj_2, GameControllerBase.hintBlock.hintObj_3 }.FirstOrDefault(g => null != g && g.activeSelf);
        BlockMovement hinted = (GameControllerBase.gameObjs ?? new GameObject[0]).Where(g => null != g).Select(g => g.GetComponent<BlockMovement>()).FirstOrDefault(m => null != m && m.isthiscurrHintObj);
        if (null != ghost && null != hinted && ghost.transform.position.x < 100f)
        {
            Block from = board._blocks[hinted.thisblockId];
            float cell = GameControllerBase.BoxSize / 100f;
            // Rounded rather than floored, since the ghost sits on whole cells.
            int col = Mathf.RoundToInt((ghost.transform.position.x - GameControllerBase.LeftTopPosition.x) / cell), row = Mathf.RoundToInt((GameControllerBase.LeftTopPosition.y - ghost.transform.position.y) / cell);
            // The distance is printed in the drag command's own form. A horizontal block at column
            // 1 with its ghost at column 3 gives "hint: drag N 2".
            sb.AppendLine("  hint: drag " + hinted.thisblockId + " " + (BlockOrientation.Orientation.Horizontal == from.Orientation ? col - from.Column : row - from.Row));
        }
    }

    static string Drag(int index, int cells)
    {
        Board board = GameControllerBase.GameBoard;
        SceneBase scene = CurrentScene();
        // A null scene fails the type test, so it also gives "no board".
        if (null == board || !(scene is SceneGame || scene is SceneDailyPuzzle)) return "no board";
        // The block is found by its GameObject's name, which must equal the index in digits, first
        // among the scene's active objects and then among the root objects.
        GameObject block = Active(scene.gameObject).Concat(EngineHost.RootObjects().SelectMany(Active))
            .FirstOrDefault(go => go.name == index.ToString() && null != go.GetComponent<BlockMovement>());
        if (null == block || index >= board._blocks.Length) return "no block " + index;
        float cell = GameControllerBase.BoxSize / 100f;
        bool horizontal = board._blocks[index].Orientation == BlockOrientation.Orientation.Horizontal;
        // Positive cells move right or down, and negative cells left or up. The y is negated as in
        // Board, so 2 cells of size 1.2 give a delta of (0, -2.4, 0) for a vertical block.
        Vector3 delta = horizontal ? new Vector3(cells * cell, 0, 0) : new Vector3(0, -cells * cell, 0);
        EasyTouch.Drag(block, block.transform.position + delta, 6);
        EngineHost.Step(AFTER_COMMAND);
        return null;
    }
}
