using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game as Play does, on a temporary copy of the data folder, and runs actions on it.
/// </summary>
public sealed class Session : IDisposable
{
    public readonly string DataPath;
    readonly StringWriter log = new StringWriter();
    readonly Actions actions;

    public Session()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        CopyDirectory(Path.Combine(RepoRoot(), "Assets", "Resources"), Path.Combine(DataPath, "Resources"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        Debug.Writer = log;
        actions = new Actions(log);
        Program.Setup();
    }

    public string Log { get { return log.ToString(); } }

    /// <summary> Runs each action line, as typed into the start. </summary>
    public Session Do(params string[] lines)
    {
        foreach (var line in lines) actions.Execute(line);
        return this;
    }

    /// <summary> Writes a world's seed so that it generates the same terrain every time. </summary>
    public void WriteSeed(string world, int seed)
    {
        Directory.CreateDirectory(Path.Combine(DataPath, "SaveFiles", world));
        File.WriteAllText(Path.Combine(DataPath, "SaveFiles", world, "seed"), seed.ToString());
    }

    /// <summary> Creates (or opens) the world from the menu and runs frames until it has loaded. </summary>
    public Session StartWorld(string world, int seed = 1234)
    {
        Do("wait 1");
        if (seed != 0) WriteSeed(world, seed);
        return Do("type Canvas/New World Input " + world, "ui Canvas/Create World Button", "wait 5");
    }

    /// <summary> Opens the command console, submits each command into it, then closes it. </summary>
    public Session Command(params string[] commands)
    {
        Do("key Period");
        foreach (var c in commands) Do("type Canvas/Command Panel/Input Field " + c);
        return Do("key Escape");
    }

    /// <summary> The name of the tile at a cell of the tilemap Grid/LAYER, or null. </summary>
    public static string TileAt(string layer, int x, int y)
    {
        var tile = GameObject.Find("Grid/" + layer).GetComponent<UnityEngine.Tilemaps.Tilemap>().GetTile(new Vector3Int(x, y, 0));
        return tile == null ? null : tile.name;
    }

    public string Screen(string path = "Canvas")
    {
        var writer = new StringWriter();
        new Actions(writer).Show(path);
        return writer.ToString();
    }

    public string SaveFile(params string[] parts)
    {
        return Path.Combine(DataPath, "SaveFiles", Path.Combine(parts));
    }

    public void Dispose()
    {
        Debug.Writer = Console.Out;
        Engine.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    static string RepoRoot()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Resources"))) return dir.FullName;
        throw new DirectoryNotFoundException("Assets/Resources");
    }

    static void CopyDirectory(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (var dir in Directory.GetDirectories(from)) CopyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
    }
}
