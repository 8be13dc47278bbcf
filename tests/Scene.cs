using System;
using System.Diagnostics;
using System.IO;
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
        Program.Start("--data", DataPath);
        Program.Execute("frames 30");
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands) Program.Execute(command);
    }

    public static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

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
