using System;
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scenes through the stand-in. The engine's state is static, so the tests run
/// one at a time, each with PlayerPrefs in a temporary file and the console captured.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly StringWriter Log = new StringWriter();
    private readonly TextWriter console = Console.Out;

    protected SceneTest()
    {
        Console.SetOut(Log);
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        Scenes.Register();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(PlayerPrefs.FilePath);
    }

    /// <summary>
    /// Builds the scene and runs its first frame (Start).
    /// </summary>
    protected static void Start(string scene)
    {
        Player.Load(scene);
        Player.Frame();
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    protected static GameObject Find(string name) => Player.Objects.Find(o => o.name == name);

    protected static T Get<T>(string name) where T : Component => Find(name).GetComponent<T>();

    protected static bool Shown(string name) => Find(name).activeInHierarchy;

    protected static string Text(string name) => Get<TextMeshProUGUI>(name).text;
}
