// The start: does Unity's part and no more. It sets the screen, the data folder, the language and the
// reachability, loads the scene, then runs frames and reads one input command a line from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    static int Main(string[] args)
    {
        Start(args);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null) Execute(line);
        PlayerPrefs.Save();
        return 0;
    }

    public static void Start(params string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i++)
            switch (args[i])
            {
                case "--width": Screen.width = int.Parse(args[++i]); break;
                case "--height": Screen.height = int.Parse(args[++i]); break;
                case "--data": Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.GetFullPath(args[++i])); break;
                case "--language": Application.systemLanguage = Enum.Parse<SystemLanguage>(args[++i], true); break;
            }
        if (args.Contains("--offline")) Application.internetReachability = NetworkReachability.NotReachable;
        MainScene.Load();
        Engine.Step();
    }

    // One input command, then at least one frame.
    public static void Execute(string line)
    {
        string[] p = line.Trim().Split(' ', 2);
        string rest = p.Length > 1 ? p[1] : "";
        float[] n = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f).ToArray();
        try
        {
            switch (p[0])
            {
                case "frames": for (int f = 1; f < (int)n[0]; f++) Engine.Step(); break;
                case "down":
                case "move": Leave(); Input.SetPointer(new Vector2(n[0], n[1]), true); break;
                case "up": Input.SetPointer(new Vector2(n[0], n[1]), false); Release(); break;
                case "pinch": Leave(); Input.SetTouches(new Vector2(n[0], n[1]), new Vector2(n[2], n[3])); break;
                case "release": Input.SetTouches(); Release(); break;
                case "press": Press(rest, false); break;
                case "click": Press(rest, true); break;
                case "set": Set(rest.Substring(0, rest.LastIndexOf(' ')), rest.Substring(rest.LastIndexOf(' ') + 1)); break;
                case "key": if (rest == "escape") Input.PressKey(KeyCode.Escape); break;
                case "type":
                    if (TouchScreenKeyboard.current != null)
                    {
                        TouchScreenKeyboard.current.text = rest;
                        Engine.Step();
                        TouchScreenKeyboard.current.done = true;
                    }
                    break;
                // As on an Android phone: the pause, then the focus.
                case "pause":
                case "resume":
                    Engine.Broadcast("OnApplicationPause", p[0] == "pause");
                    if (p[0] == "pause") PlayerPrefs.Save();
                    Engine.Broadcast("OnApplicationFocus", p[0] == "resume");
                    break;
                case "quit": Application.Quit(); break;
                case "": return;
                default: Console.WriteLine("Unknown command: " + line); return;
            }
        }
        catch (Exception e) { Debug.LogException(e); }
        Engine.Step();
        if (releasing) Leave();
    }

    // The object the pointer went down on: it is under the pointer until the pointer moves, and it hears the
    // pointer go up wherever that happens, as Unity's event system does.
    static PointerEventData pressed;
    static bool releasing;

    // The pointer goes down on the named object, as a finger on it would, or moves onto it while down; a click
    // also lifts it there.
    static void Press(string name, bool release)
    {
        GameObject target = Find(name);
        if (target == null) return;
        Vector2 position = target.transform.position;
        // With the pointer already down, the finger moves onto the object: nothing is pressed anew.
        bool moving = pressed != null && Input.GetMouseButton(0);
        EventSystem.PointerOver.Clear();
        EventSystem.PointerOver.Add(target);
        Input.SetPointer(position, true);
        if (moving) return;
        pressed = new PointerEventData(EventSystem.current) { position = position, pointerPress = target };
        foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(pressed);
        if (!release) return;
        Engine.Step();
        Input.SetPointer(position, false);
        PointerEventData data = pressed;
        Release();
        foreach (IPointerClickHandler h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
    }

    // The named object; NAME[N] is the Nth active match, from 1, in the order GameObject.Find searches.
    static GameObject Find(string name)
    {
        int open = name.EndsWith("]") ? name.LastIndexOf('[') : -1;
        GameObject found = open < 0 ? GameObject.Find(name) : UnityEngine.Object.FindObjectsOfType<GameObject>()
            .Where(g => g.transform.parent == null).SelectMany(g => Subtree(g.transform)).Select(t => t.gameObject)
            .Where(g => g.activeInHierarchy && Matches(g.transform, name.Substring(0, open).Split('/')))
            .ElementAtOrDefault(int.Parse(name.Substring(open + 1, name.Length - open - 2)) - 1);
        if (found == null) Console.WriteLine("No active object named " + name);
        return found;
    }

    static IEnumerable<Transform> Subtree(Transform t) =>
        new[] { t }.Concat(Enumerable.Range(0, t.childCount).SelectMany(i => Subtree(t.GetChild(i))));

    static bool Matches(Transform t, string[] path) =>
        t != null && t.name == path[path.Length - 1] && (path.Length == 1 || Matches(t.parent, path[..^1]));

    // A slider's value as a user's drag leaves it, or a colour (#RRGGBB) picked in a colour picker.
    static void Set(string name, string value)
    {
        GameObject target = Find(name);
        if (target == null) return;
        if (value.StartsWith("#"))
        {
            int rgb = Convert.ToInt32(value.Substring(1), 16);
            target.GetComponent<uCP.ColorPicker>().color = new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
        }
        else target.GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture);
    }

    static void Leave()
    {
        releasing = false;
        EventSystem.PointerOver.Clear();
    }

    // The pressed object hears the pointer go up; what is under the pointer stays so for the frame.
    static void Release()
    {
        releasing = true;
        PointerEventData data = pressed;
        pressed = null;
        if (data == null || data.pointerPress == null) return;
        foreach (IPointerUpHandler h in data.pointerPress.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
    }
}
