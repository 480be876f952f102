/*
 * Builds each of the game's scenes as plain objects, as the Unity editor's scene files and
 * Inspector would. Register hands every builder to Player under a scene name. Player.Load clears
 * the current scene and runs the builder, and because each new GameObject joins Player.Objects,
 * everything a builder makes becomes that scene. Add and Make create objects, Set fills serialized
 * fields by reflection, and Conversation and Story add the parts that the story scenes and the
 * mini game have in common. Objects are created in the order written, which is also the order in
 * which Player.Frame calls their Start and Update.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scenes as the host builds them (in Unity, the scene files and the Inspector): each
/// script placed as its comments say, its serialized fields set, art and sound as blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Only these names can load. SceneChange targets, nextSceneName values and the host's start
    /// argument must each match one of them. An unknown name throws in Player.Load's dictionary
    /// lookup, while SceneManager.LoadScene only logs an error.
    /// </summary>
    public static void Register()
    {
        Player.AddScene("Title", TitleScene);
        Player.AddScene("Story", StoryScene);
        Player.AddScene("MiniGame", MiniGameScene);
        Player.AddScene("Story2", Story2Scene);
        Player.AddScene("GameOver", GameOverScene);
        Player.AddScene("DropdownSample", DropdownScene);
    }

    private static void TitleScene()
    {
        // Created first, so its Start and Update run before those of every other object in this
        // scene.
        Add<GameSpeed>("GameSpeed");
        var bgm = Add<BGM>("BGM");
        Set(bgm, "bgmSource", bgm.gameObject.AddComponent<AudioSource>());
        // The stub slider starts at 0 with maxValue 1, and a host command such as "set Volume 0.5"
        // changes it and fires onValueChanged.
        Set(bgm, "volumeSlider", Add<Slider>("Volume"));
        var viewer = Add<PlayerPrefsViewer>("Progress");
        viewer.progressText = viewer.gameObject.AddComponent<Text>();
        SceneButton("Start", "Story");
        // 進行度より下のステージボタンだけが表示される
        Add<StageSelect>("StageSelect").stageSelect = new[] { SceneButton("Stage1", "MiniGame"), SceneButton("Stage2", "Story2") };
        // Reset and Quit each get a Button and a Text label named after their object, so the host
        // presses them as "press Reset" and "press Quit".
        var reset = Add<ResetButtonHandler>("Reset");
        Button(reset.gameObject, reset.OnResetButtonClicked);
        var quit = Add<Close>("Quit");
        Button(quit.gameObject, quit.OnCloseButtonClick);
    }

    private static void StoryScene()
    {
        // The story script's icon field is NextIconObject, while the mini game's is nextIcon. Set
        // needs the exact field name or it throws.
        var story = Conversation(Add<StoryManager>("StoryManager"), "NextIconObject", "MiniGame");
        Set(story, "storyData", new StoryData
        {
            pages = new[]
            {
                new StoryData.Page { nameText = "勇者", mainText = "ここが始まりの村か。", characterObjectName = "Hero" },
                new StoryData.Page { nameText = "村娘", mainText = "ようこそ、旅の方！", characterObjectName = "Heroine", se = new AudioClip { name = "door" } },
                new StoryData.Page { nameText = "勇者", mainText = "力試しをしよう。", characterObjectName = "Hero" },
            }
        });
        Story(story);
    }

    private static void Story2Scene()
    {
        var story = Conversation(Add<StoryManager2>("StoryManager2"), "NextIconObject", "Title");
        Set(story, "storyData", new StoryData2
        {
            pages = new[]
            {
                new StoryData2.Page { nameText = "村娘", mainText = "お見事でした！", characterObjectName = "Heroine", se = new AudioClip { name = "fanfare" } },
                new StoryData2.Page { nameText = "勇者", mainText = "まだまだこれから。", characterObjectName = "Hero" },
                new StoryData2.Page { nameText = "村娘", mainText = "また来てくださいね。", characterObjectName = "Heroine", se = new AudioClip { name = "bell" } },
            }
        });
        Story(story);
        Add<Counting>("Counting").currentStage = 1; // クリアしたステージ
    }

    private static void MiniGameScene()
    {
        var game = Conversation(Add<MiniGame>("MiniGame"), "nextIcon", "Story2");
        // The parent is active while its children are made inactive, so each child starts out
        // hidden.
        var objects = Make("ParentObjectName").transform;
        game.miniGameData = new MiniGameData
        {
            elements = new[]
            {
                Element("Stone", "石を持ち上げよう！", "次は箱です。"),
                Element("Box", "箱を持ち上げよう！"),
                Element("Jar", "壺を持ち上げよう！"),
                Element("Chest", "宝箱を持ち上げよう！"),
                Element("Barrel", "樽を持ち上げよう！"),
            }
        };
        // 最初の要素は relatedObject、ほかは説明文の名前で親オブジェクトから探す
        game.miniGameData.elements[0].relatedObject = Add<Image>("Stone", null, false).gameObject;
        // Only the first element gets a sound effect and a voice clip; the other elements leave
        // those fields unset.
        game.miniGameData.elements[0].soundEffect = new AudioClip { name = "start" };
        game.miniGameData.elements[0].voiceClip = new AudioClip { name = "voice" };
        // The range [1..] skips Stone, which is already attached as relatedObject. Each child is
        // named after its element's description, for example "Box".
        foreach (var element in game.miniGameData.elements[1..])
        {
            Add<Image>(element.description, objects, false); // 空の画像 (プレースホルダー)
        }
        game.gaugeSlider = Add<Slider>("Gauge");
        var timerText = Add<TextMeshProUGUI>("Timer");
        Set(game, "timerText", timerText);
        game.uiElements = new[] { game.gaugeSlider.gameObject, timerText.gameObject };

        // One FailureTracker is shared: the mini game gets it through the private failureTracker
        // field and HPUI through its public field, so both read the same instance.
        var tracker = Add<FailureTracker>("FailureTracker");
        Set(tracker, "audioSource", tracker.gameObject.AddComponent<AudioSource>());
        Set(tracker, "damageSound", new AudioClip { name = "damage" });
        Set(tracker, "gameOverSound", new AudioClip { name = "gameover" });
        // Damage and Fade start inactive, so with an Image each they show as "hidden". The host
        // prints nothing for them at first, because "hidden" is also what it assumes for an object
        // it has not yet seen.
        Set(tracker, "damageEffectImage", Add<Image>("Damage", null, false));
        Set(tracker, "fadeOutImage", Add<Image>("Fade", null, false));
        Set(game, "failureTracker", tracker);
        var hp = Add<HPUI>("HP");
        hp.rectMask = hp.gameObject.AddComponent<RectMask2D>();
        hp.failureTracker = tracker;
    }

    private static void GameOverScene()
    {
        Add<Text>("GameOverText").text = "GAME OVER";
        SceneButton("Title", "Title");
    }

    private static void DropdownScene()
    {
        var sample = Add<DropdownSample>("DropdownSample");
        Set(sample, "text", Add<TextMeshProUGUI>("Text"));
        Set(sample, "dropdownWithoutPlaceholder", Add<TMP_Dropdown>("Dropdown"));
        var withPlaceholder = Add<TMP_Dropdown>("PlaceholderDropdown");
        withPlaceholder.value = -1; // プレースホルダー表示中は未選択
        Set(sample, "dropdownWithPlaceholder", withPlaceholder);
        // The plain object gets the label "Button" and a Button wired to OnButtonClick.
        Button(Make("Button"), sample.OnButtonClick);
    }

    /// <summary>
    /// What the story scenes and the mini game share: GameSpeed, the pause menu, the conversation
    /// window, the texts and the next icon (under the given field name).
    /// </summary>
    private static T Conversation<T>(T script, string iconField, string nextSceneName) where T : MonoBehaviour
    {
        Add<GameSpeed>("GameSpeed");
        var menuPanel = Add<Text>("MenuPanel");
        menuPanel.text = "MENU";
        Set(Add<Menu>("Menu"), "menuPanel", menuPanel.gameObject);
        // Window is the only conversation UI element, passed as a one-element array.
        Set(script, "conversationUIElements", new[] { Add<Image>("Window").gameObject });
        Set(script, "mainText", Add<TextMeshProUGUI>("MainText"));
        Set(script, "nameText", Add<TextMeshProUGUI>("NameText"));
        var icon = Add<NextIcon>("NextIcon");
        icon.gameObject.AddComponent<Image>();
        // Any nonzero height makes the host add the height to the icon's line, here "y -3.00", so
        // movement of the icon shows in the output.
        icon.transform.position = new Vector3(0f, -3f, 0f);
        Set(script, iconField, icon.gameObject);
        // Must be a name given to Player.AddScene in Register.
        Set(script, "nextSceneName", nextSceneName);
        return script;
    }

    /// <summary>
    /// The characters under "ParentObjectName", the page SE source and the auto-mode UI.
    /// </summary>
    private static void Story(MonoBehaviour story)
    {
        var characters = Make("ParentObjectName").transform;
        // Hero and Heroine are inactive children, so GameObject.Find cannot return them while they
        // are hidden.
        Add<Image>("Hero", characters, false);
        Add<Image>("Heroine", characters, false);
        Set(story, "seSource", Add<AudioSource>("SE"));
        var auto = Add<Text>("AutoMode");
        auto.text = "AUTO";
        Set(story, "AutoModeUI", auto.gameObject);
    }

    private static MiniGameData.MiniGameElement Element(string description, params string[] lines)
    {
        var dialogues = new List<MiniGameData.MiniGameElement.Dialogue>();
        foreach (string line in lines)
        {
            // Every line gets the same speaker. Calling with no lines gives an empty list, not
            // null.
            dialogues.Add(new MiniGameData.MiniGameElement.Dialogue { speaker = "村娘", dialogue = line });
        }
        return new MiniGameData.MiniGameElement { description = description, dialogues = dialogues };
    }

    private static GameObject SceneButton(string name, string sceneName)
    {
        var change = Add<SceneChange>(name);
        Set(change, "sceneName", sceneName);
        Button(change.gameObject, change.LoadScene);
        // The returned object is what StageSelect receives in its array.
        return change.gameObject;
    }

    /// <summary>
    /// A button labelled with its object's name that calls onClick when pressed.
    /// </summary>
    private static void Button(GameObject o, Action onClick)
    {
        // The label is the object's name, which is also the name that "press NAME" looks up with
        // GameObject.Find.
        o.AddComponent<Text>().text = o.name;
        o.AddComponent<Button>().onClick.AddListener(onClick);
    }

    private static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        // The GameObject constructor adds the object to Player.Objects, so this must run inside a
        // builder called by Player.Load; otherwise the object lands in whichever scene is current.
        var o = new GameObject(name);
        // A null parent makes the object a root. An inactive parent hides it through
        // activeInHierarchy even when active is true.
        o.transform.SetParent(parent);
        o.SetActive(active);
        return o;
    }

    private static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component, new()
    {
        // Each call makes a new object, so two calls with the same name give two objects, and
        // GameObject.Find returns the first active one.
        return Make(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// Sets a serialized field as the Inspector does, private ones too.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        // GetField returns null for a name the runtime type does not declare, and SetValue then
        // throws a NullReferenceException. Private fields declared on a base class are not found
        // this way. SetValue also throws when the value's type does not fit the field.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
