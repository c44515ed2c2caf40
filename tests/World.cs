// Test helper: a fresh world of the example's scenes for each test, with its own PlayerPrefs file,
// server-reply folder and Resources folder when a test changes them, and the log captured.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Core;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public sealed class World : IDisposable
{
    static bool registered;
    static readonly string defaultServer = GS.ServerFolder;
    static readonly string defaultResources = Host.ResourcesFolder;

    // An error reply other than a timeout, as from a failing server script.
    public const string Error = "{\"error\":{\"DETAILS\":\"UNRECOGNISED\"}}";

    public readonly List<string> Log = new List<string>();
    readonly string folder = Path.Combine(Path.GetTempPath(), "rhythm-test-" + Guid.NewGuid().ToString("N"));

    public World(bool start = true)
    {
        Directory.CreateDirectory(folder);
        Host.LogWriter = TextWriter.Null;
        Host.PlayerPrefsFile = Path.Combine(folder, "playerprefs.json");
        Host.Reset();
        Host.Logged += Log.Add;
        if (!registered)
        {
            Scenes.Register();
            registered = true;
        }
        if (start)
        {
            Launch();
        }
    }

    // A launch of the program: the Launcher scene loaded and run for a frame, as Program.Main does.
    public void Launch()
    {
        Host.LoadScene(0);
        Host.Frame();
    }

    // A restart: a fresh world keeping the PlayerPrefs file, then a launch.
    public void Restart()
    {
        Host.Reset();
        Launch();
    }

    public string Do(params string[] commands)
    {
        StringWriter output = new StringWriter();
        foreach (string command in commands)
        {
            Commands.Execute(command, output);
        }
        return output.ToString();
    }

    public string Show()
    {
        return Do("show");
    }

    // Guest sign-in from the Launcher, waiting until the Menu is shown with the player's data.
    public void SignIn()
    {
        Do("wait 9", "click Guest", "wait 4");
    }

    // Copies the server replies into this test's folder (once) and writes one reply; null removes it.
    public void Reply(string name, string json)
    {
        string server = Path.Combine(folder, "server");
        if (!Directory.Exists(server))
        {
            Directory.CreateDirectory(server);
            foreach (string file in Directory.GetFiles(defaultServer))
            {
                File.Copy(file, Path.Combine(server, Path.GetFileName(file)));
            }
            GS.ServerFolder = server;
        }
        string path = Path.Combine(server, name + ".json");
        if (json == null)
        {
            File.Delete(path);
        }
        else
        {
            File.WriteAllText(path, json);
        }
    }

    // This test's own Resources folder, holding the given files (path relative to it, content).
    public void Resources(params (string path, string content)[] files)
    {
        string resources = Path.Combine(folder, "Resources");
        foreach (var file in files)
        {
            string path = Path.Combine(resources, file.path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, file.content);
        }
        Host.ResourcesFolder = resources;
    }

    // The shown lines under a path, each cut to its last object's name: "Title: Welcome|...".
    public string Seen(string under)
    {
        return string.Join("|", Show().Split('\n').Where(l => l.Contains(under)).Select(l =>
        {
            int end = new[] { l.IndexOf(": "), l.IndexOf(" ["), l.Length }.Where(i => i >= 0).Min();
            return l.Substring(l.LastIndexOf('/', end - 1) + 1);
        }));
    }

    public T Find<T>() where T : Component
    {
        return All<T>().LastOrDefault();
    }

    public List<T> All<T>() where T : Component
    {
        return Host.Objects().Where(o => o != null).Select(o => o.GetComponent<T>()).Where(c => c != null).ToList();
    }

    // The newest active object of that name.
    public GameObject Named(string name)
    {
        return Host.Objects().LastOrDefault(o => o != null && o.name == name && o.activeInHierarchy);
    }

    public bool Logged(string fragment)
    {
        return Log.Any(line => line.Contains(fragment));
    }

    public int Count(string fragment)
    {
        return Log.Count(line => line.Contains(fragment));
    }

    public void Dispose()
    {
        Host.Logged -= Log.Add;
        Host.Reset();
        Host.LogWriter = Console.Error;
        GS.ServerFolder = defaultServer;
        Host.ResourcesFolder = defaultResources;
        try
        {
            Directory.Delete(folder, true);
        }
        catch (IOException)
        {
        }
    }
}
