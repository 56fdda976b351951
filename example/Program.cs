// The engine's part: builds the three scenes as Unity's scene loader would, with the real classes of
// src/ on the stand-in in stubs/, runs frames and feeds the player's typed input, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Start queues scene 0 and runs one frame, so the title scene's objects exist and have had Awake
// and Start called before the first command is read.
Game.Start();
string line;
// Reading stops when input ends, when ReadLine returns null, and each line read advances the game
// by one frame or more.
while((line = Console.ReadLine()) != null)
{
    Game.Run(line);
}

public static class Game
{
    /// <summary>
    /// Seconds per simulated frame. "wait" divides by it, so "wait 1" gives 1 / 0.02 = 50 frames.
    /// </summary>
    public const float FrameTime = 0.02f;
    /// <summary>
    /// The order matters: BuildGame pairs kinds[i] with clickHealth[i], and BuildScoreBoard makes
    /// one pair of count texts per kind.
    /// </summary>
    static readonly string[] kinds = { "Grass", "Fire", "Water", "Dark", "Light", "Baby" };
    /// <summary>
    /// BuildGame overwrites all six keys each time scene 1 is built. After that scene is left, the
    /// stored prefabs are destroyed objects, which Object's == treats as null.
    /// </summary>
    static readonly Dictionary<string, GameObject> slimePrefabs = new Dictionary<string, GameObject>();
    static GameObject canvas, menu, pauseCanvas;
    static Slider bgmSlider, seSlider;

    /// <summary>A fresh start of the game: scene 0 is loaded and its first frame runs.</summary>
    public static void Start()
    {
        // Engine.Reset also clears every sceneLoaded subscriber, so calling Start again never
        // attaches the handler below twice.
        Engine.Reset();
        // The handler runs inside LoadPending, after the old root objects are removed and before
        // that frame's Awake, Start and Update. The built objects therefore take part in the same
        // frame.
        SceneManager.sceneLoaded += scene =>
        {
            if(scene.buildIndex == 0) BuildTitle();
            if(scene.buildIndex == 1) BuildGame();
            if(scene.buildIndex == 2) BuildScoreBoard();
        };
        SceneManager.LoadScene(0);
        // LoadScene only records the pending index; this frame is what loads scene 0 and calls
        // BuildTitle.
        Engine.RunFrame(FrameTime);
    }

    public static void Run(string line)
    {
        // Empty entries are dropped, so repeated spaces are allowed. A blank line has no words and
        // falls through to the unknown-command case.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Every command except wait runs exactly one frame. A click or key press is seen by that
        // frame's Update and then cleared by Input.Reset at the frame's end.
        int frames = 1;
        try
        {
            switch(words.Length > 0 ? words[0] : "")
            {
                // Only the pointer moves here. The camera stub treats screen x and y as world
                // coordinates, so "mouse 300 540" aims at the world point (300, 540).
                case "mouse": Input.mousePosition = new Vector3(Number(words[1]), Number(words[2])); break;
                case "click": Input.Press(KeyCode.Mouse0); break;
                // Enum.Parse throws ArgumentException for a name that KeyCode does not define. The
                // catch below reports that as an unknown command.
                case "key": Input.Press(Enum.Parse<KeyCode>(words[1])); break;
                // The rounded frame count is raised to at least 1. "wait 0.001" rounds to 0 and
                // still runs one frame, and a negative time does the same.
                case "wait": frames = Math.Max(1, (int)Math.Round(Number(words[1]) / FrameTime)); break;
                case "spawn": Spawn(words[1], Number(words[2]), Number(words[3])); break;
                case "start":
                    // The check keeps "start" from reaching StartGame while the menu object or any
                    // parent of it is inactive.
                    if(menu.activeInHierarchy) canvas.GetComponent<AnimationEventManager>().StartGame(menu);
                    else Console.WriteLine("The menu is not shown");
                    break;
                case "achievements":
                    AudioManager.Instance.OpenSound();
                    canvas.GetComponent<AchievementSystem>().AchievementButtonClicked();
                    break;
                case "bgm":
                    // The slider is set before the handler runs because the handler is passed the
                    // slider, not the number. Like "se" below, this goes through the same path as
                    // a dragged UI slider.
                    bgmSlider.value = Number(words[1]);
                    AudioManager.Instance.BGMVolumeChanged(bgmSlider);
                    break;
                case "se":
                    seSlider.value = Number(words[1]);
                    AudioManager.Instance.SEVolumeChanged(seSlider);
                    break;
                case "pause": Pause(true); break;
                case "resume": Pause(false); break;
                // An unknown command returns before the frame loop, so no game time passes.
                default: Console.WriteLine($"Unknown command: {line}"); return;
            }
        }
        catch(Exception e) when(e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Console.WriteLine($"Unknown command: {line}");
            return;
        }
        for(int i = 0; i < frames; i++)
        {
            Engine.RunFrame(FrameTime);
        }
    }

    /// <summary>
    /// InvariantCulture makes "0.5" parse the same way whatever the machine's locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static void Spawn(string kind, float x, float y)
    {
        // An unknown kind, or scene 0 before scene 1 was ever built, gives null here. A prefab
        // left over from a scene that has been unloaded is destroyed, and the Object == below also
        // counts it as null.
        GameObject prefab = slimePrefabs.GetValueOrDefault(kind);
        if(prefab == null)
        {
            Console.WriteLine($"No {kind} slime in this scene");
            return;
        }
        // The template's parent "Prefabs" is inactive, which keeps it out of the frame loop. The
        // clone gets a null parent, so it is live from the next frame and moves left at 200 units
        // a second.
        UnityEngine.Object.Instantiate(prefab, null).transform.position = new Vector3(x, y);
    }

    static void Pause(bool open)
    {
        if(pauseCanvas == null)
        {
            Console.WriteLine("Nothing to pause in this scene");
            return;
        }
        pauseCanvas.SetActive(open);
        if(open) AudioManager.Instance.OpenSound();
        else AudioManager.Instance.CancelSound();
    }

    /// <summary>
    /// The GameObject constructor registers the object with the engine, so it is live at once. A
    /// null parent makes it a root, and roots are removed by the next scene load.
    /// </summary>
    static GameObject Child(string name, GameObject parent = null)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent?.transform;
        return gameObject;
    }

    static T Add<T>(string name, GameObject parent = null) where T : Component => Child(name, parent).AddComponent<T>();

    // Fields marked [SerializeField] are private: the scene loader sets them by reflection.
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Objects under an inactive parent are skipped by the frame loop and by physics. Templates
    /// kept here get no Awake, Update or collisions, but their clones do.
    /// </summary>
    static GameObject Inactive(string name, GameObject parent = null)
    {
        GameObject gameObject = Child(name, parent);
        gameObject.SetActive(false);
        return gameObject;
    }

    /// <summary>
    /// Runs on every load of scene 0 and replaces the static canvas, menu and slider references.
    /// </summary>
    public static void BuildTitle()
    {
        canvas = new GameObject("Canvas");
        canvas.AddComponent<CanvasManager>();
        AnimationEventManager events = canvas.AddComponent<AnimationEventManager>();
        AchievementSystem achievements = canvas.AddComponent<AchievementSystem>();
        menu = Child("Menu", canvas);
        bgmSlider = Add<Slider>("BGM Slider", canvas);
        seSlider = Add<Slider>("SE Slider", canvas);
        Set(achievements, "achievementImage", Add<Image>("Achievement Image", canvas));
        Set(achievements, "achievementNameText", Add<TextMeshProUGUI>("Achievement Name Text", canvas));
        Set(achievements, "achievementDescribeText", Add<TextMeshProUGUI>("Achievement Describe Text", canvas));
        PlayableDirector popOut = Add<PlayableDirector>("Achievement Pop Out", canvas);
        // At 0.02f a frame the stub timeline's double clock, just under 0.02 per step, passes 2
        // only on the 101st Update. Its stopped event then calls AchievementTipOver.
        popOut.duration = 2;
        popOut.played += _ => AudioManager.Instance.AchievementPopOut();
        popOut.stopped += _ => AudioManager.Instance.AchievementTipOver();
        Set(achievements, "popOutAnimation", popOut);
        foreach(int count in new[] { 50, 100, 200, 300, 400, 500 })
        {
            string name = $"Clicked Over {count} Slimes";
            // For example, count 50 gives "Clicked Over 50 Slimes", which needs 50 clicks. Its
            // sprite carries the same name, so the Image log shows which achievement was set.
            Set(achievements, $"clickedOver{count}Slimes", new Achievement { achievementName = name, achievementDescribe = $"點擊超過 {count} 隻史萊姆", requiredClickCount = count, achievementImage = new Sprite { name = name } });
            Set(achievements, $"clickedOver{count}SlimesBorder", Slot(name));
        }
        foreach(int count in new[] { 25, 50, 75, 110, 150 })
        {
            string name = $"Saved Over {count} Baby Slimes";
            Set(achievements, $"savedOver{count}BabySlimes", new BabySavedAchievement { achievementName = name, achievementDescribe = $"拯救超過 {count} 隻寶寶史萊姆", requiredSavedCount = count, achievementImage = new Sprite { name = name } });
            // The border field for 25 follows a different name pattern from those for 50 to 150,
            // so the name is picked per count. For 50 this gives "savedOve50BabySlimesBorder".
            Set(achievements, count == 25 ? "savedOver25BabySlimesBorder" : $"savedOve{count}BabySlimesBorder", Slot(name));
        }

        CursorManager cursorManager = Add<CursorManager>("Cursor Manager");
        // The cursor field takes the Image's GameObject, not the Image component itself.
        Set(cursorManager, "cursor", Add<Image>("Cursor", cursorManager.gameObject).gameObject);
        Set(cursorManager, "cursorOffset", new Vector2(8, -8));
        Set(cursorManager, "effectOffset", new Vector2(0, 4));
        // The click-effect template sits under an inactive child, so only its clones run.
        // PlayClickedEffect is given the template's GameObject.
        AniamtionEvent effect = Add<AniamtionEvent>("Click Effect", Inactive("Prefabs", cursorManager.gameObject));
        Animator clip = effect.gameObject.AddComponent<Animator>();
        // Every 0.3 s, 15 frames at FrameTime, the Animator stub sends "CursorEffectDelete" to
        // every component on a clone.
        clip.clipLength = 0.3f;
        clip.clipEndEvent = "CursorEffectDelete";
        // UnityEvent calls listeners in the order they were added, so OnClickSlime runs before the
        // click effect is placed.
        cursorManager.OnClick = new UnityEvent();
        cursorManager.OnClick.AddListener(cursorManager.OnClickSlime);
        cursorManager.OnClick.AddListener(() => cursorManager.PlayClickedEffect(effect.gameObject));

        AudioManager audioManager = Add<AudioManager>("Audio Manager");
        AudioSource bgm = Add<AudioSource>("BGM", audioManager.gameObject);
        bgm.clip = new AudioClip { name = "BGM" };
        Set(audioManager, "BGM", bgm);
        Set(audioManager, "SE", Add<AudioSource>("SE", audioManager.gameObject));
        // Each name is both the AudioManager field that is set and the clip's name, so every
        // logged sound shows the field it came from.
        foreach(string sound in new[] { "clicked", "noClicked", "clickedMiss", "open", "cancel", "babySlimeRegen", "achievementPopOut", "achievementTipOver" })
        {
            Set(audioManager, sound, new AudioClip { name = sound });
        }

        AchievementBoard Slot(string name)
        {
            var board = new AchievementBoard { achievementLockImage = Add<Image>(name + " Slot", canvas), achievementLockName = Add<TextMeshProUGUI>(name + " Slot Name", canvas) };
            // Each locked slot starts with an opaque black image.
            board.achievementLockImage.color = new Color(0, 0, 0, 1);
            return board;
        }
    }

    static void BuildGame()
    {
        // Camera.main finds only a live camera with this tag.
        GameObject camera = Add<Camera>("Main Camera").gameObject;
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);

        // The trigger covers x from -110 to -10 and y from 0 to 1080. An 80 by 80 slime spawned at
        // (500, 540) overlaps it once x is below 30, which takes 118 frames of 4 units each.
        Collider2D zone = Add<Collider2D>("Recycle Zone");
        zone.gameObject.AddComponent<RecycleZone>();
        zone.isTrigger = true;
        zone.size = new Vector2(100, 1080);
        zone.transform.position = new Vector3(-60, 540);

        // HPManager instantiates each HP text clone under this object.
        HPManager hpManager = Add<HPManager>("HP Manager");
        hpManager.transform.position = new Vector3(200, 1000);
        Slider hpBar = Add<Slider>("HP Bar");
        // 1 matches the full HP that HPManager starts with, since the bar shows hp / maxHP.
        hpBar.value = 1;
        Set(hpManager, "hpBar", hpBar);
        GameObject prefabs = Inactive("Prefabs");
        HPText hpText = Add<HPText>("HP Text", prefabs);
        hpText.gameObject.AddComponent<SpriteRenderer>();
        // HPManager writes the text on the clone's TextMeshProUGUI, so the template must carry
        // one.
        hpText.gameObject.AddComponent<TextMeshProUGUI>();
        Set(hpManager, "hpText", hpText.gameObject);

        Set(Add<UIManager>("UI Manager"), "slimeClickedCountText", Add<TextMeshProUGUI>("Slime Count Text"));
        PlayableDirector gameOver = Add<PlayableDirector>("Game Over Timeline");
        gameOver.duration = 2;
        // This uses the canvas and menu kept from BuildTitle, so those objects must still be alive
        // when this timeline stops.
        gameOver.stopped += _ => canvas.GetComponent<AnimationEventManager>().GameOverAnimationEnd(menu);
        pauseCanvas = Inactive("Pause Canvas");

        // Indexed like kinds: Grass 5, Fire 6, Water 7, Dark 8, Light 10, Baby 20.
        float[] clickHealth = { 5, 6, 7, 8, 10, 20 };
        for(int i = 0; i < kinds.Length; i++)
        {
            Slime slime = Add<Slime>($"{kinds[i]} Slime", prefabs);
            // RecycleZone counts a saved baby only when the slime has the "Baby" tag.
            slime.gameObject.tag = kinds[i] == "Baby" ? "Baby" : "Slime";
            // Names such as "Grass Slime" are the keys that Slime and RecycleZone use for the
            // per-kind counts.
            slime.data = new SlimeData { name = $"{kinds[i]} Slime", clickHealth = clickHealth[i] };
            // The Raycast stub hits this box only when the pointer is less than 40 units from the
            // slime's centre on both axes.
            slime.gameObject.AddComponent<Collider2D>().size = new Vector2(80, 80);
            slime.gameObject.AddComponent<Rigidbody2D>().velocity = new Vector2(-200, 0);
            slimePrefabs[kinds[i]] = slime.gameObject;
        }
    }

    static void BuildScoreBoard()
    {
        foreach(string kind in kinds)
        {
            // Each kind gets a clicked text and a not-clicked text, both starting at "0".
            Add<TextMeshProUGUI>($"{kind} Slime Clicked Count").text = "0";
            Add<TextMeshProUGUI>($"{kind} Slime No Clicked Count").text = "0";
        }
        foreach(string name in new[] { "Slime Clicked Count Text", "Slime No Click Text", "Baby Slime Pass Count Text", "Grade Text" })
        {
            Add<TextMeshProUGUI>(name);
        }
        GradeTextShow grade = Add<GradeTextShow>("Grade Text Show");
        PlayableDirector timeline = Add<PlayableDirector>("Grade Timeline");
        timeline.duration = 0.5;
        timeline.stopped += _ => grade.GradeTextSet();
        // The director is played during the load frame, and its Update runs in that same frame.
        // The clock uses steps just under 0.02, so it reaches 0.5 on the 26th Update, and
        // GradeTextSet is called then.
        timeline.Play();
    }
}
