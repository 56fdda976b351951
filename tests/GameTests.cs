/*
 * Drives the game through text commands given to Game.Run and checks what it prints to the console
 * (spawns, removals, sounds, timelines, text updates). It also checks the scene objects, the
 * static GlobalVariable counters, PlayerPrefs and the achievement files in the data folder. The
 * constructor gives each test a fresh temporary data folder and a fresh Game.Start. Capture and
 * Play collect the output of a batch of commands, and Find, Text and HPBar read components by
 * object name. The order of commands matters, since later ones act on the state that earlier ones
 * left behind.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh with its own data folder and plays it through example/'s input.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Each test gets its own data folder, so achievement files saved by one test are never read
    /// back by another. God mode is reset before Game.Start because statics outlive a test and
    /// NothingUnlocksInGodMode leaves it on.
    /// </summary>
    public GameTests()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        GlobalVariable.onGodMode = false;
        Game.Start();
    }

    /// <summary>
    /// The finally block puts the real Console.Out back even when the action throws. Without it, a
    /// failing assert would leave every later test writing into an orphaned writer.
    /// </summary>
    static string Capture(Action action)
    {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// Runs all lines in order under one capture, so a test can assert on the combined output of a
    /// whole sequence.
    /// </summary>
    static string Play(params string[] lines) => Capture(() => Array.ForEach(lines, Game.Run));
    /// <summary>
    /// Matches whole lines after trimming the trailing carriage return, so "Removed: X" is counted
    /// exactly and not as a substring of a longer line.
    /// </summary>
    static int Count(string output, string line) => output.Split('\n').Count(l => l.TrimEnd() == line);
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    static string Text(string name) => Find<TextMeshProUGUI>(name).text;
    /// <summary>
    /// The bar is a fraction of full HP: a miss takes 0.1 off it, a normal hit adds 0.05 and
    /// clicking a baby takes 0.2 off.
    /// </summary>
    static float HPBar => Find<Slider>("HP Bar").value;

    [Fact]
    public void StartGameHidesMenuLoadsGameSceneAndResetsCounts()
    {
        // The counts start nonzero so the test proves "start" resets them rather than finding them
        // already zero.
        GlobalVariable.slimeClickedCount = GlobalVariable.slimeNoClickedCount = GlobalVariable.babyPassCount = 3;
        GlobalVariable.slimeClickedCountDictionary["Grass Slime"] = 3;
        GlobalVariable.slimeNoClickedCountDictionary["Baby Slime"] = 3;

        Assert.Contains("Scene 1 loaded", Play("start"));

        Assert.Null(GameObject.Find("Menu"));
        Assert.Equal(0, GlobalVariable.slimeClickedCount + GlobalVariable.slimeNoClickedCount + GlobalVariable.babyPassCount);
        Assert.Empty(GlobalVariable.slimeClickedCountDictionary);
        Assert.Empty(GlobalVariable.slimeNoClickedCountDictionary);
    }

    [Fact]
    public void CursorFollowsMouseAndEachClickInputPlaysEffectUntilItsClipEnds()
    {
        Play("mouse 100 200");
        Assert.False(Cursor.visible);
        // A mouse position of (100, 200) puts the cursor at (108, 192), and the click effect below
        // lands at (108, 196).
        Assert.Equal(new Vector3(108, 192), GameObject.Find("Cursor").transform.position);

        // Each of the three inputs counts as a click and spawns its own effect.
        foreach(string input in new[] { "click", "key Z", "key X" })
        {
            Assert.Contains("Spawned: Click Effect(Clone)", Play(input));
        }
        Assert.Equal(new Vector3(108, 196), GameObject.Find("Click Effect(Clone)").transform.position);

        // A 0.4 second wait outlasts the effect's clip, so all three copies remove themselves,
        // each with its own line.
        Assert.Equal(3, Count(Play("wait 0.4"), "Removed: Click Effect(Clone)"));
        Assert.Null(GameObject.Find("Click Effect(Clone)"));
    }

    [Fact]
    public void ClickingASlimeCountsItAndRaisesHPAndAMissCostsTen()
    {
        // Nothing is at (900, 500) yet, so this click is a miss: the miss sound plays and the bar
        // drops from 1 to 0.9.
        string miss = Play("start", "mouse 900 500", "click");
        Assert.Contains("Sound played: clickedMiss (volume 1)", miss);
        Assert.Equal(0.9f, HPBar, 3);

        // A slime now sits under the cursor, so the click hits it: 0.9 + 0.05 = 0.95.
        string hit = Play("spawn Grass 900 500", "click");

        Assert.Equal(1, GlobalVariable.slimeClickedCountDictionary["Grass Slime"]);
        Assert.Equal(1, GlobalVariable.slimeClickedCount);
        Assert.Equal("1", Text("Slime Count Text"));
        Assert.Contains("Sound played: clicked (volume 1)", hit);
        Assert.Contains("Removed: Grass Slime(Clone)", hit);
        Assert.Equal(0.95f, HPBar, 3);
    }

    [Fact]
    public void ClickIsIgnoredOutsideGameSceneAndWhilePaused()
    {
        // On the title screen a click must neither throw nor be scored as a miss.
        string title = Play("mouse 900 500", "click");
        Assert.DoesNotContain("Exception", title);
        Assert.DoesNotContain("clickedMiss", title);

        // While paused, the click neither removes the slime nor counts as a miss, and after
        // "resume" the same slime is hit.
        string paused = Play("start", "spawn Grass 900 500", "pause", "click");
        Assert.DoesNotContain("Removed: Grass Slime(Clone)", paused);
        Assert.DoesNotContain("clickedMiss", paused);
        Assert.Equal(0, GlobalVariable.slimeClickedCount);

        Assert.Contains("Removed: Grass Slime(Clone)", Play("resume", "click"));
        Assert.Equal(1, GlobalVariable.slimeClickedCount);
    }

    [Fact]
    public void ClickOnBabyCostsItsHealthAndUntaggedObjectIsWarned()
    {
        // A baby slime still counts as clicked but costs 0.2 of the bar: 1.0 to 0.8.
        Play("start", "mouse 900 500", "spawn Baby 900 500", "click");
        Assert.Equal(0.8f, HPBar, 3);
        Assert.Equal(1, GlobalVariable.slimeClickedCountDictionary["Baby Slime"]);
        Assert.Equal(1, GlobalVariable.slimeClickedCount);

        // Here the click lands on an object with no tag, which prints the warning and leaves HP
        // unchanged.
        Assert.Contains("Warning: 點到未設定 Tag 的物件", Play("mouse -60 500", "click"));
        Assert.Equal(0.8f, HPBar, 3);
    }

    [Fact]
    public void HPTextRisesFadesAndRemovesItself()
    {
        Play("start", "mouse 900 500", "click");
        // The transform is kept so it can still be read after more frames, and the later removal
        // is checked only through the output.
        Transform text = GameObject.Find("HP Text(Clone)").transform;
        float y = text.position.y;

        Play("wait 0.1");
        Assert.True(text.position.y > y);
        // At 0.1 seconds the text has risen and is only partly faded.
        Assert.InRange(text.GetComponent<SpriteRenderer>().color.a, 0.01f, 0.9f);

        Assert.Contains("Removed: HP Text(Clone)", Play("wait 1"));
    }

    [Fact]
    public void HPIsCappedAtFullAndGameOverIsRaisedOnce()
    {
        // A hit at full HP leaves the bar capped at 1.
        Play("start", "mouse 900 500", "spawn Light 900 500", "click");
        Assert.Equal(1f, HPBar);

        // Nine misses take the bar from 1.0 to 0.1, which is not yet game over.
        string misses = Play(Enumerable.Repeat("click", 9).ToArray());
        Assert.DoesNotContain("Game Over Timeline", misses);
        // The tenth miss reaches 0 and plays the game-over timeline, the eleventh does not play it
        // again, and the bar stays at 0 rather than going negative.
        Assert.Equal(1, Count(Play("click", "click"), "Timeline played: Game Over Timeline"));
        Assert.Equal(0f, HPBar);
    }

    [Fact]
    public void SlimesThatGetThroughAreCountedAndSavedBabiesUnlockAboveThreshold()
    {
        Play("start");
        // Set after "start", since start resets it: the next saved baby makes 25.
        GlobalVariable.babyPassCount = 24;

        // Slimes spawned at x = 100 get through within half a second, so both play the unclicked
        // sound and are counted. Reaching 25 is not enough, because the threshold is "over 25".
        string first = Play("spawn Grass 100 500", "spawn Baby 100 300", "wait 0.5");
        Assert.Equal(2, Count(first, "Sound played: noClicked (volume 1)"));
        Assert.Contains("Removed: Baby Slime(Clone)", first);
        Assert.Equal(2, GlobalVariable.slimeNoClickedCount);
        Assert.Equal(1, GlobalVariable.slimeNoClickedCountDictionary["Grass Slime"]);
        Assert.Equal(1, GlobalVariable.slimeNoClickedCountDictionary["Baby Slime"]);
        Assert.Equal(25, GlobalVariable.babyPassCount);
        Assert.DoesNotContain("Achievement Pop Out", first);

        // The 26th saved baby unlocks the achievement.
        string second = Play("spawn Baby 100 300", "wait 0.5");
        Assert.Contains("Timeline played: Achievement Pop Out", second);
        Assert.Contains("[Achievement Name Text] Saved Over 25 Baby Slimes", second);
    }

    [Fact]
    public void ClickAchievementUnlocksAboveThresholdOnceIsSavedAndReadBackAtStart()
    {
        Play("start", "mouse 900 500");
        // 49 + 1 = 50 does not unlock, 51 does and 52 does not pop it up again.
        GlobalVariable.slimeClickedCount = 49;
        Assert.DoesNotContain("Achievement Pop Out", Play("spawn Grass 900 500", "click"));

        string unlocked = Play("spawn Grass 900 500", "click", "spawn Grass 900 500", "click");
        Assert.Equal(1, Count(unlocked, "Timeline played: Achievement Pop Out"));
        Assert.Contains("[Achievement Image] image: Clicked Over 50 Slimes", unlocked);
        Assert.Contains("[Achievement Describe Text] 點擊超過 50 隻史萊姆", unlocked);
        Assert.Contains("Sound played: achievementPopOut (volume 1)", unlocked);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Achievement Data - Clicked Over 50 Slimes")));

        // On restart the saved file is read back, so only the still-locked achievement reports its
        // file as missing.
        string restart = Capture(Game.Start);
        Assert.DoesNotContain("沒有找到 Clicked Over 50 Slimes JSON 檔案", restart);
        Assert.Contains("沒有找到 Clicked Over 100 Slimes JSON 檔案", restart);

        // An unlocked slot shows its name on white, and a locked one is blank and black.
        Assert.Contains("[Clicked Over 50 Slimes Slot Name] Clicked Over 50 Slimes", Play("achievements"));
        Assert.Equal(Color.white, Find<Image>("Clicked Over 50 Slimes Slot").color);
        Assert.Equal("", Text("Clicked Over 100 Slimes Slot Name"));
        Assert.Equal(new Color(0, 0, 0, 1), Find<Image>("Clicked Over 100 Slimes Slot").color);

        // Already unlocked, so passing 50 again in a new game shows no pop-up.
        Play("start", "mouse 900 500");
        GlobalVariable.slimeClickedCount = 60;
        Assert.DoesNotContain("Achievement Pop Out", Play("spawn Grass 900 500", "click"));
    }

    [Fact]
    public void NothingUnlocksInGodMode()
    {
        Play("start", "mouse 900 500");
        // God mode is turned on after start, since start does not reset it. 600 clicks would pass
        // every click threshold, yet nothing unlocks and no file is written.
        GlobalVariable.onGodMode = true;
        GlobalVariable.slimeClickedCount = 600;

        Assert.DoesNotContain("Achievement Pop Out", Play("spawn Grass 900 500", "click"));
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "Achievement Data*"));
    }

    [Fact]
    public void GameOverShowsMenuAndScoreBoardWithCountsAndGrade()
    {
        // One hit, then one baby that gets through. The hit leaves the bar capped at 1.
        Play("start", "mouse 900 500", "spawn Grass 900 500", "click", "spawn Baby 100 300", "wait 0.5");
        // Ten misses bring the bar from 1.0 to 0, and the three-second wait lets the game-over
        // sequence show the menu and score board.
        Play(Enumerable.Repeat("click", 10).Append("wait 3").ToArray());

        Assert.NotNull(GameObject.Find("Menu"));
        Assert.Equal("1", Text("Grass Slime Clicked Count"));
        Assert.Equal("0", Text("Fire Slime Clicked Count"));
        Assert.Equal("1", Text("Baby Slime No Clicked Count"));
        Assert.Equal("1 Slime", Text("Slime Clicked Count Text"));
        Assert.Equal("1 Slime", Text("Slime No Click Text"));
        Assert.Equal("1 Slime", Text("Baby Slime Pass Count Text"));
        Assert.Equal("F", Text("Grade Text"));
    }

    [Fact]
    public void GradesAreStrictAndPluralOnlyAboveOne()
    {
        // Calls the end-of-animation handler directly, so the score board is built without playing
        // to game over.
        UnityEngine.Object.FindAnyObjectByType<AnimationEventManager>().GameOverAnimationEnd(GameObject.Find("Menu"));
        Play("wait 1");

        // The bounds are strict: each boundary value gets the lower grade, for example 500 is A
        // and 501 is S.
        var grades = new[] { (501, "S"), (500, "A"), (401, "A"), (400, "B"), (301, "B"), (300, "C"), (201, "C"), (200, "E"), (101, "E"), (100, "F") };
        foreach(var (clicks, grade) in grades)
        {
            GlobalVariable.slimeClickedCount = clicks;
            GlobalVariable.GradeTextSet();
            Assert.Equal(grade, Text("Grade Text"));
        }
        GlobalVariable.slimeClickedCount = 501;
        GlobalVariable.GradeTextSet();
        // Only the colour of the S grade is checked here.
        Assert.Equal(new Color(1.0f, 0.75f, 0.0f, 1.0f), Find<TextMeshProUGUI>("Grade Text").color);

        (GlobalVariable.slimeClickedCount, GlobalVariable.slimeNoClickedCount, GlobalVariable.babyPassCount) = (2, 1, 0);
        // "Slimes" is used only for counts above one, so 0 and 1 both read "Slime".
        GlobalVariable.CountTextSet();
        Assert.Equal("2 Slimes", Text("Slime Clicked Count Text"));
        Assert.Equal("1 Slime", Text("Slime No Click Text"));
        Assert.Equal("0 Slime", Text("Baby Slime Pass Count Text"));
    }

    [Fact]
    public void VolumesAreGuardedAtStartSavedAndReadBackAndMusicStopsAtZero()
    {
        AudioSource bgm = Find<AudioSource>("BGM");
        // The first setting after start is ignored: the volume stays at 1 and nothing is saved.
        Play("bgm 3");
        Assert.Equal(1f, bgm.volume);
        Assert.False(PlayerPrefs.HasKey("BGMVolume"));

        // From here a level n sets volume n / 10, so 3 gives 0.3 (saved) and se 5 gives 0.5. Level
        // 0 stops the music and any later nonzero level starts it again.
        Play("bgm 3");
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("BGMVolume"));
        Assert.Contains("Sound played: clicked (volume 0.5)", Play("se 5"));
        Assert.Contains("Music stopped: BGM", Play("bgm 0"));
        Assert.Contains("Music started: BGM", Play("bgm 2"));

        // A restart reads the saved levels back: 0.2 for BGM and 0.5 for SE.
        Game.Start();
        Assert.Equal(0.2f, Find<AudioSource>("BGM").volume);
        Assert.Equal(0.5f, Find<AudioSource>("SE").volume);
    }

    [Fact]
    public void EachSoundPlaysItsClip()
    {
        AudioManager audio = AudioManager.Instance;
        var sounds = new (Action play, string clip)[]
        {
            (audio.ClickedSound, "clicked"), (audio.NoClickedSound, "noClicked"), (audio.ClickedMiss, "clickedMiss"),
            (audio.OpenSound, "open"), (audio.CancelSound, "cancel"), (audio.BabySlimeRegen, "babySlimeRegen"),
            (audio.AchievementPopOut, "achievementPopOut"), (audio.AchievementTipOver, "achievementTipOver"),
        };
        foreach(var (play, clip) in sounds)
        {
            // Each call prints exactly one line, and Trim drops its trailing newline.
            Assert.Equal($"Sound played: {clip} (volume 1)", Capture(play).Trim());
        }
    }

    [Fact]
    public void OneOfEachSurvivesSceneLoadsAndLaterCopiesDestroyThemselves()
    {
        // Kept to prove that the surviving instance is the first one.
        AudioManager audio = AudioManager.Instance;
        Play("start");
        Assert.NotNull(GameObject.Find("Canvas"));
        Assert.NotNull(GameObject.Find("Cursor Manager"));
        Assert.NotNull(GameObject.Find("Audio Manager"));

        // Building the title again creates duplicates, and the short wait lets each duplicate
        // remove itself while the originals stay.
        string copies = Capture(() => { Game.BuildTitle(); Game.Run("wait 0.02"); });
        Assert.Contains("Removed: Canvas", copies);
        Assert.Contains("Removed: Cursor Manager", copies);
        Assert.Contains("Removed: Audio Manager", copies);
        Assert.Same(audio, AudioManager.Instance);
        Assert.NotNull(GameObject.Find("Canvas"));
    }
}
