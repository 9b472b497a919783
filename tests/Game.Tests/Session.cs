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
