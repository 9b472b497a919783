using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary> The start: builds the assets, prefabs and both scenes, then runs frames on the actions read. </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Setup();
        new Actions(Console.Out).Run(Console.In);
        return 0;
    }

    /// <summary> What Unity's player does at launch: assets and prefabs once, then scene 0. </summary>
    public static void Setup()
    {
        Engine.Reset();
        GameAssets.Build();
        Scenes.BuildPrefabs();
        Engine.RegisterScene(0, Scenes.BuildMenu);
        Engine.RegisterScene(1, Scenes.BuildGame);
        Engine.LoadFirstScene(0);
    }
}

/// <summary> Reads one action a line and runs its frames (see the README for the actions). </summary>
public class Actions
{
    readonly TextWriter output;

    public Actions(TextWriter output) { this.output = output; }

    public void Run(TextReader input)
    {
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            Execute(line);
        Engine.Quit();
    }

    public void Frames(int n)
    {
        for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.RunFrame();
    }

    public void Execute(string line)
    {
        line = line.Trim();
        if (line == "" || line.StartsWith("#")) return;
        output.WriteLine("> " + line);
        var words = new List<string>(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        string verb = words[0];
        words.RemoveAt(0);
        switch (verb)
        {
            case "wait": Frames(Count(words, 0, 1)); break;
            case "key": Hold(Array.ConvertAll(words[0].Split('+'), ParseKey), Count(words, 1, 1)); break;
            case "click": Hold(new[] { KeyCode.Mouse0 + int.Parse(words[0]) }, Count(words, 1, 1)); break;
            case "drag": Drag(KeyCode.Mouse0 + int.Parse(words[0]), new Vector3(Number(words[1]), Number(words[2]), 0), Count(words, 3, 1)); break;
            case "mouse": Input.SetMouseWorld(new Vector3(Number(words[0]), Number(words[1]), 0)); break;
            case "scroll": Scroll(Number(words[0]), words.Count > 1 ? ParseKey(words[1]) : KeyCode.None); break;
            case "ui": WithObject(words, 0, (go, rest) => Click(go)); break;
            case "uiright": WithObject(words, 0, (go, rest) => RightClick(go)); break;
            case "hover": WithObject(words, 0, (go, rest) => Pointer(go, EventTriggerType.PointerEnter)); break;
            case "leave": WithObject(words, 0, (go, rest) => Pointer(go, EventTriggerType.PointerExit)); break;
            case "type": WithObject(words, -1, (go, rest) => Type(go, rest)); break;
            case "slide": WithObject(words, 1, (go, rest) => go.GetComponent<Slider>().value = Number(rest)); break;
            case "show": Show(words.Count == 0 ? "Canvas" : string.Join(" ", words)); break;
            case "quit": Engine.Quit(); break;
            default: output.WriteLine("Unknown action: " + verb); break;
        }
    }

    static int Count(List<string> words, int index, int fallback) { return words.Count > index ? int.Parse(words[index]) : fallback; }
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static KeyCode ParseKey(string name)
    {
        if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
        if (name == ".") return KeyCode.Period;
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    /// <summary> Holds keys or a button (`key LeftShift+D`) for n frames, then lets them go for one frame. </summary>
    void Hold(KeyCode[] keys, int n)
    {
        foreach (var key in keys) Input.SetKey(key, true);
        Frames(n);
        foreach (var key in keys) Input.SetKey(key, false);
        Frames(1);
    }

    /// <summary> Turns the wheel for one frame, with a key (if not None) held through it. </summary>
    void Scroll(float delta, KeyCode key)
    {
        if (key != KeyCode.None) Input.SetKey(key, true);
        Input.SetScroll(delta);
        Frames(1);
        Input.SetKey(key, false);
    }

    /// <summary> A path as GameObject.Find takes it, but a name ending in #N is the Nth (from 0) active child of that name. </summary>
    static GameObject FindPath(string path)
    {
        if (!path.Contains("#")) return GameObject.Find(path);
        int slash = path.LastIndexOf('/'), hash = path.LastIndexOf('#'), index;
        if (slash < 0 || hash < slash || !int.TryParse(path.Substring(hash + 1), out index)) return GameObject.Find(path);
        var parent = FindPath(path.Substring(0, slash));
        if (parent == null) return null;
        string name = path.Substring(slash + 1, hash - slash - 1);
        foreach (Transform child in parent.transform)
            if (child.gameObject.activeSelf && child.gameObject.name == name && index-- == 0) return child.gameObject;
        return null;
    }

    /// <summary> Presses a button for a frame, moves the mouse to a world point, holds it there n frames, then lets go. </summary>
    void Drag(KeyCode key, Vector3 to, int n)
    {
        Input.SetKey(key, true);
        Frames(1);
        Input.SetMouseWorld(to);
        Hold(new[] { key }, n);
    }

    /// <summary> UI paths may hold spaces: the longest run of words naming an active object is the path. </summary>
    void WithObject(List<string> words, int trailing, Action<GameObject, string> act)
    {
        int max = trailing < 0 ? words.Count : words.Count - trailing;
        for (int n = max; n > 0; n--)
        {
            var go = FindPath(string.Join(" ", words.GetRange(0, n)));
            if (go == null) continue;
            act(go, string.Join(" ", words.GetRange(n, words.Count - n)));
            Frames(1);
            return;
        }
        output.WriteLine("No active UI object at: " + string.Join(" ", words));
    }

    void Click(GameObject go)
    {
        var button = go.GetComponent<Button>();
        if (button == null || !button.interactable) { output.WriteLine("Not a clickable button: " + go.name); return; }
        button.onClick.Invoke();
    }

    static void RightClick(GameObject go)
    {
        foreach (var handler in go.GetComponents<IPointerClickHandler>())
            handler.OnPointerClick(new PointerEventData { button = PointerEventData.InputButton.Right });
    }

    static void Pointer(GameObject go, EventTriggerType type)
    {
        var trigger = go.GetComponent<EventTrigger>();
        if (trigger != null) trigger.Fire(type);
    }

    static void Type(GameObject go, string text)
    {
        var field = go.GetComponent<InputField>();
        field.text = text;
        field.onEndEdit.Invoke(text);
    }

    /// <summary> The stand-in's screen: each active Text and each active, not fully transparent Image under the path. </summary>
    public void Show(string path)
    {
        var root = FindPath(path);
        if (root == null) { output.WriteLine("No active UI object at: " + path); return; }
        ShowTree(root.transform, path);
    }

    void ShowTree(Transform t, string path)
    {
        foreach (var text in t.gameObject.GetComponents<Text>())
            if (text.enabled && text.text != "") output.WriteLine(path + ": " + text.text.Replace("\n", " | "));
        foreach (var image in t.gameObject.GetComponents<Image>())
            if (image.enabled && image.sprite != null && image.color.a > 0) output.WriteLine(path + " [" + image.sprite.name + "]");
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) ShowTree(child, path + "/" + child.gameObject.name);
    }
}
