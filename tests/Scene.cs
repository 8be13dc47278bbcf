using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The engine and the app's singletons live for the whole process: the scene is loaded once, from the host
// start, in a fresh data folder, and each test drives it as a user would through the host's commands.
public sealed class SceneFixture
{
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "coloring-tests-" + Guid.NewGuid().ToString("N"));

    public SceneFixture()
    {
        Directory.CreateDirectory(DataPath);
        AppDomain.CurrentDomain.ProcessExit += (sender, args) => Directory.Delete(DataPath, true);
        Program.Start("--data", DataPath);
        Program.Execute("frames 30");
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands) Program.Execute(command);
    }

    public static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    // Back on the index with no popup open, the way a user gets there: the back key.
    public static void Home()
    {
        for (int i = 0; i < 5 && (WindowManager.instance.ActivePage != "index" || PopupScreen.CurrentlyOpenPopup != PopupType.none); i++)
            Run(PopupScreen.CurrentlyOpenPopup == PopupType.SaveMandalaGoingHome ? "click SaveMandalaNo" : "key escape", "frames 10");
        Assert.Equal("index", WindowManager.instance.ActivePage);
    }

    // The first delivered page of the index; designs made in the creator come before it.
    public static void OpenFirstPage()
    {
        Home();
        Run("click NewColoringButton");
        ColoringPageThumbnail page = GameObject.Find("ClearColoringpageLayoutGroup").GetComponentsInChildren<ColoringPageThumbnail>().First(t => !t.IsCreatedMandala);
        page.GetComponent<UnityEngine.UI.Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        Run("frames 30");
    }

    public static void Tap(float x, float y) => Run($"down {x} {y}", $"up {x} {y}");

    public static void Drag(params float[] xy)
    {
        Run($"down {xy[0]} {xy[1]}");
        for (int i = 2; i < xy.Length; i += 2) Run($"move {xy[i]} {xy[i + 1]}");
        Run($"up {xy[xy.Length - 2]} {xy[xy.Length - 1]}");
    }

    // What the app logs while the action runs.
    public static string ConsoleOf(Action action)
    {
        TextWriter before = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(before); }
        return output.ToString();
    }

    // A private field, read as the inspector would show it.
    public static T Field<T>(object target, string name)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            System.Reflection.FieldInfo f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new MissingFieldException(name);
    }

    // Runs the host as a child process on a command script and returns what it printed.
    public static string RunHost(string dataPath, params string[] commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", $"\"{typeof(Program).Assembly.Location}\" --data \"{dataPath}\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        using Process host = Process.Start(start);
        host.StandardInput.WriteLine(string.Join("\n", commands));
        host.StandardInput.Close();
        string output = host.StandardOutput.ReadToEnd();
        host.WaitForExit();
        return output;
    }
}

[CollectionDefinition("Scene")]
public class SceneCollection : ICollectionFixture<SceneFixture> { }
