using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Qualetro;
using Qualetro.EventBusSystem;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the start (example) in a child process on a data folder, types commands and reads what it
/// prints. A command's output ends where the echo of the next command begins.
/// </summary>
public sealed class GameRun : IDisposable
{
    const string MARK = "wait 0";
    static readonly TimeSpan TIMEOUT = TimeSpan.FromSeconds(120);

    readonly Process process;
    readonly BlockingCollection<string> lines = new BlockingCollection<string>();

    public string DataDir { get; }
    /// <summary>The cloud's folder: a fresh one unless another run's is shared.</summary>
    public string CloudDir { get; }
    public string Started { get; }

    /// <param name="locale">The device's locale, as LC_ALL gives it; this machine's when null.</param>
    public GameRun(string dataDir = null, string cloudDir = null, string locale = null)
    {
        DataDir = dataDir ?? NewDataDir();
        CloudDir = cloudDir ?? NewDataDir();
        var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
            StandardOutputEncoding = Encoding.UTF8,
        };
        info.Environment["GAME_DATA_PATH"] = DataDir;
        info.Environment["GAME_CLOUD_PATH"] = CloudDir;
        if (null != locale) info.Environment["LC_ALL"] = locale;
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { if (null == e.Data) lines.CompleteAdding(); else lines.Add(e.Data); };
        process.BeginOutputReadLine();
        Started = Do(null);
    }

    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>A fresh data folder holding saved prefs the game itself writes, given as key, value
    /// pairs; past the first check-in, in English.</summary>
    public static string Saved(params string[] pairs)
    {
        var prefs = new Dictionary<string, string> { ["FirstAttendance"] = "0", ["Language"] = "en" };
        for (int i = 0; i < pairs.Length; i += 2) prefs[pairs[i]] = pairs[i + 1];
        string dir = NewDataDir();
        File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), JsonSerializer.Serialize(prefs));
        return dir;
    }

    /// <summary>Types a command and returns what it printed.</summary>
    public string Do(string command)
    {
        if (null != command) process.StandardInput.WriteLine(command);
        process.StandardInput.WriteLine(MARK);
        process.StandardInput.Flush();
        var output = new StringBuilder();
        string line;
        while (lines.TryTake(out line, TIMEOUT))
        {
            if ("> " + MARK == line) return output.ToString();
            output.AppendLine(line);
        }
        throw new Exception("the start stopped or hung after: " + command + "\n" + output);
    }

    public string Look() => Do("look");

    /// <summary>Runs the commands in order and returns the screen after them.</summary>
    public string Play(params string[] commands)
    {
        foreach (string c in commands) Do(c);
        return Look();
    }

    /// <summary>Title, Play, the level, the stage: the game screen.</summary>
    public string Enter(string level, int stage)
    {
        return Play("click btnPlay", "click " + level + "/btn", "click " + (stage - 1).ToString("00") + "/btnStage");
    }

    /// <summary>Plays the drags that solve the shown board and returns the screen after them.</summary>
    public string Solve() => Play(SolvingDrags(Look()).ToArray());

    /// <summary>
    /// Plays the drags (by default those that solve the shown board), answers what the clear chain
    /// opens before the clear popup (waiting out what closes by itself), skips its act and closes
    /// what opens after it; returns the screen with the clear popup on top.
    /// </summary>
    public string Clear(IEnumerable<string> drags = null)
    {
        string screen = null == drags ? Solve() : Play(drags.ToArray());
        for (int i = 0; i < 10; i++)
        {
            string top = Top(screen);
            if ("clear" == top && !screen.Contains("button btnSkip")) return screen;
            string shown = null == top ? "" : Popup(screen, top);
            screen = Play("clear" == top ? "click btnSkip" : shown.Contains("button btnNo") ? "click btnNo" : shown.Contains("button btnClose") ? "click btnClose" : "wait 1");
        }
        throw new Exception("no clear popup:\n" + screen);
    }

    /// <summary>The name of the topmost open popup, or null.</summary>
    public static string Top(string screen)
    {
        string line = screen.Split('\n').Select(l => l.Trim()).LastOrDefault(l => l.StartsWith("popup "));
        return null == line ? null : line.Substring(6);
    }

    /// <summary>The screen from the named popup on (the popups above it included).</summary>
    public static string Popup(string screen, string name)
    {
        int at = screen.IndexOf("popup " + name + "\n");
        Assert.True(0 <= at, "no popup " + name + " in:\n" + screen);
        return screen.Substring(at);
    }

    /// <summary>The board the screen shows: row strings of block numbers and dots.</summary>
    public static string[] BoardRows(string screen)
    {
        var rows = screen.Split('\n').SkipWhile(l => !l.Contains("board (")).Skip(1).Take(6)
            .Select(l => l.Trim().Replace(" ", "")).ToArray();
        return 6 == rows.Length ? rows : null;
    }

    /// <summary>The drags that solve the shown board, found by the game's own solver.</summary>
    public static List<string> SolvingDrags(string screen)
    {
        string[] rows = BoardRows(screen);
        var found = new Dictionary<char, List<(int r, int c)>>();
        for (int r = 0; r < 6; r++)
        {
            for (int c = 0; c < rows[r].Length; c++)
            {
                char ch = rows[r][c];
                if ('.' == ch) continue;
                if (!found.ContainsKey(ch)) found[ch] = new List<(int, int)>();
                found[ch].Add((r, c));
            }
        }
        var keys = found.Keys.Where(k => '#' != k).OrderBy(Index).ToList();
        var blocks = keys.Select(k =>
        {
            var cells = found[k];
            bool horizontal = 1 == cells.Count || cells[0].r == cells[1].r;
            var type = '0' == k ? Qualetro.BlockType.player : Qualetro.BlockType.obstacle;
            var orientation = horizontal ? BlockOrientation.Orientation.Horizontal : BlockOrientation.Orientation.Vertical;
            return new Block(orientation, type, cells[0].r, cells[0].c, cells.Count);
        }).ToList();
        if (found.ContainsKey('#'))
        {
            blocks.AddRange(found['#'].Select(f => new Block(BlockOrientation.Orientation.Horizontal, Qualetro.BlockType.obstacleFixed, f.r, f.c, 1)));
        }
        var drags = new List<string>();
        Board before = null;
        foreach (Board after in Puzzle.FindSolutionBFS(new Board(blocks.ToArray())).Moves)
        {
            for (int i = 0; null != before && i < keys.Count; i++)
            {
                Block a = before._blocks[i], b = after._blocks[i];
                int delta = (b.Column - a.Column) + (b.Row - a.Row);
                if (0 != delta) drags.Add("drag " + Index(keys[i]) + " " + delta);
            }
            before = after;
        }
        return drags;
    }

    static int Index(char ch) => char.IsDigit(ch) ? ch - '0' : ch - 'a' + 10;

    /// <summary>The saved PlayerPrefs of the data folder.</summary>
    public Dictionary<string, JsonElement> Prefs()
    {
        string file = Path.Combine(DataDir, "PlayerPrefs.json");
        return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
    }

    public string Pref(string key) => Prefs().TryGetValue(key, out JsonElement v) ? v.ToString() : null;

    public static string Line(string screen, string start)
    {
        return screen.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(start));
    }

    public void Dispose()
    {
        try
        {
            if (!process.HasExited)
            {
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                if (!process.WaitForExit(20000)) process.Kill(true);
            }
        }
        catch (InvalidOperationException)
        {
        }
        process.Dispose();
    }

    /// <summary>Types a command after which the start ends, and returns what it printed until it exited.</summary>
    public string DoLast(string command)
    {
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
        var output = new StringBuilder();
        string line;
        while (lines.TryTake(out line, TIMEOUT)) output.AppendLine(line);
        process.WaitForExit();
        return output.ToString();
    }
}

/// <summary>The scene Main in this process, for the rule tests and the paid paths.</summary>
public static class InProcess
{
    /// <summary>Loads Main on a fresh data folder with the given saved prefs and the local clock server.</summary>
    public static Ntp.NtpResponder LoadMain(bool clock = true, params string[] prefs)
    {
        ForgetHandlers();
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", GameRun.Saved(prefs));
        Environment.SetEnvironmentVariable("GAME_CLOUD_PATH", GameRun.NewDataDir());
        var ntp = new Ntp.NtpResponder();
        int port = ntp.Start();
        // Without the clock the game asks a port where nothing answers.
        Environment.SetEnvironmentVariable("GAME_NTP_SERVER", "127.0.0.1:" + (clock ? port : 9));
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
        for (int i = 0; i < 100 && clock && !SingletonMB<NtpDateTime>.instance.DateSynchronized; i++)
        {
            EngineHost.Step(0.1f);
            System.Threading.Thread.Sleep(20);
        }
        EngineHost.Step(2f);
        return ntp;
    }

    /// <summary>Ends the in-process game: its handlers leave the static event bus.</summary>
    public static void Unload(Ntp.NtpResponder ntp)
    {
        ForgetHandlers();
        EngineHost.Reset();
        ntp.Stop();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
        Environment.SetEnvironmentVariable("GAME_CLOUD_PATH", null);
        Environment.SetEnvironmentVariable("GAME_NTP_SERVER", null);
    }

    /// <summary>Takes every handler of the game's events off the static event bus.</summary>
    public static void ForgetHandlers()
    {
        Type handlers = typeof(EventBus).GetNestedType("Handlers`1", BindingFlags.NonPublic).MakeGenericType(typeof(GameEventType));
        ((List<Delegate>)handlers.GetField("list").GetValue(null)).Clear();
    }

    public static void Tap(string path)
    {
        GameObject go = Find(path);
        Assert.True(null != go && go.activeInHierarchy, path + " is not on screen");
        UICamera.Tap(go);
        EngineHost.Step(1f);
    }

    /// <summary>The object at a path from a root object, or null.</summary>
    public static GameObject Find(string path)
    {
        int cut = path.IndexOf('/');
        GameObject root = EngineHost.RootObjects().FirstOrDefault(g => g.name == path.Substring(0, cut));
        Transform t = null == root ? null : root.transform.Find(path.Substring(cut + 1));
        return null == t ? null : t.gameObject;
    }

    public static bool IsOpen(string path) => null != Find(path) && Find(path).activeInHierarchy;

    public static string Text(string path) => Find(path).GetComponent<UILabel>().text;
}
