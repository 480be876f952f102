using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part (Unity's player): starts a scene, then plays it from commands on standard input,
/// one a line, and after each prints what changed on the screen.
/// </summary>
public static class Program
{
    private static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
    {
        ["space"] = KeyCode.Space,
        ["e"] = KeyCode.E,
        ["a"] = KeyCode.A,
        ["esc"] = KeyCode.Escape,
        ["click"] = KeyCode.Mouse0,
    };

    private static readonly Dictionary<GameObject, string> shown = new Dictionary<GameObject, string>();
    private static string shownScene;

    public static void Main(string[] args)
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        Scenes.Register();
        Player.Load(args.Length > 0 ? args[0] : "Title");
        Player.Frame();
        Print();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Run(line);
            Print();
        }
    }

    /// <summary>
    /// Keys that go down together in one frame, "wait SECONDS", "press NAME" (a button of the
    /// current scene) or "set NAME VALUE" (a slider or a dropdown).
    /// </summary>
    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        if (words[0] == "wait")
        {
            int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Player.FrameTime);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
            return;
        }
        if (words[0] == "press" || words[0] == "set")
        {
            // 表示中のオブジェクトだけが操作できる
            GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
            if (target == null)
            {
                Console.WriteLine($"'{string.Join(" ", words[1..])}' は表示されていません");
                return;
            }
            if (words[0] == "press")
            {
                target.GetComponent<Button>().onClick.Invoke();
            }
            else if (target.GetComponent<Slider>() is Slider slider)
            {
                slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
            }
            else
            {
                target.GetComponent<TMP_Dropdown>().value = int.Parse(words[2]);
            }
        }
        else
        {
            foreach (string word in words)
            {
                if (!keys.TryGetValue(word, out KeyCode key))
                {
                    Console.WriteLine($"'{word}' は使えません: space e a esc click wait press set");
                    return;
                }
                Player.Keys.Add(key);
            }
        }
        Frame();
    }

    /// <summary>
    /// One frame; after a scene change one more, so that the new scene's Start has run before the
    /// screen is shown.
    /// </summary>
    private static void Frame()
    {
        string scene = Player.SceneName;
        Player.Frame();
        if (Player.SceneName != scene)
        {
            Player.Frame();
        }
    }

    /// <summary>
    /// Prints the scene's name when it changes, then each object whose display changed.
    /// </summary>
    private static void Print()
    {
        if (shownScene != Player.SceneName)
        {
            shownScene = Player.SceneName;
            shown.Clear();
            Console.WriteLine($"== {shownScene} ==");
        }
        foreach (GameObject o in Player.Objects)
        {
            string now = Show(o);
            if (now != null && now != (shown.TryGetValue(o, out string before) ? before : "hidden"))
            {
                Console.WriteLine($"  {o.name}: {now}");
            }
            shown[o] = now;
        }
    }

    /// <summary>
    /// What an object shows: its text, slider value, image alpha, mask padding or dropdown value,
    /// and its height when moved; "hidden" when inactive; null when it shows nothing.
    /// </summary>
    private static string Show(GameObject o)
    {
        var parts = new List<string>();
        if (o.GetComponent<Text>() is Text text) parts.Add($"\"{text.text}\"");
        if (o.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI tmp) parts.Add($"\"{tmp.text.Replace("\n", "\\n")}\"");
        if (o.GetComponent<Slider>() is Slider slider) parts.Add($"value {slider.value:0.##}");
        if (o.GetComponent<Image>() is Image image) parts.Add($"alpha {image.color.a:0.##}");
        if (o.GetComponent<RectMask2D>() is RectMask2D mask) parts.Add($"padding {mask.padding.w:0.#}");
        if (o.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown) parts.Add($"value {dropdown.value}");
        if (parts.Count == 0)
        {
            return null;
        }
        if (!o.activeInHierarchy)
        {
            return "hidden";
        }
        if (o.transform.position.y != 0f)
        {
            parts.Add($"y {o.transform.position.y:0.00}");
        }
        return string.Join(", ", parts);
    }
}
