/*
 * Unlocks, shows and saves the slime-click and baby-save achievements. Start loads each
 * achievement's saved unlock flag from its own JSON file and subscribes to the CursorManager click
 * event. Update later subscribes to the RecycleZone save event once build index 1 is active.
 * Either event runs AchievementProcess, which tests every achievement against the shared counters
 * in GlobalVariable; for each new unlock it plays the pop-out, fills the pop-up panel and writes
 * the file. AchievementButtonClicked copies unlocked entries onto their board slots.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Click achievement. requiredClickCount is compared with a strict greater-than, and isUnlock is
/// the only field read back from its saved JSON.
/// </summary>
[System.Serializable]
public class Achievement
{
    public Sprite achievementImage;
    public string achievementName;
    public string achievementDescribe;
    public bool isUnlock;
    public int requiredClickCount;
}

/// <summary>
/// Same shape as Achievement, but tested against GlobalVariable.babyPassCount through
/// requiredSavedCount.
/// </summary>
[System.Serializable]
public class BabySavedAchievement
{
    public Sprite achievementImage;
    public string achievementName;
    public string achievementDescribe;
    public bool isUnlock;
    public int requiredSavedCount;
}

/// <summary>
/// One slot on the achievement list. An unlocked achievement replaces the slot's sprite, sets its
/// colour to white and shows its name; locked slots keep whatever the scene gave them.
/// </summary>
[System.Serializable]
public class AchievementBoard
{
    public Image achievementLockImage;
    public TextMeshProUGUI achievementLockName;
}

public class AchievementSystem : MonoBehaviour
{
    [Header("成就 - 點擊超過 50 隻史萊姆")]
    [SerializeField] Achievement clickedOver50Slimes;
    [Space(10)]
    [SerializeField] AchievementBoard clickedOver50SlimesBorder;
    [Header("成就 - 點擊超過 100 隻史萊姆")]
    [SerializeField] Achievement clickedOver100Slimes;
    [Space(10)]
    [SerializeField] AchievementBoard clickedOver100SlimesBorder;
    [Header("成就 - 點擊超過 200 隻史萊姆")]
    [SerializeField] Achievement clickedOver200Slimes;
    [Space(10)]
    [SerializeField] AchievementBoard clickedOver200SlimesBorder;
    [Header("成就 - 點擊超過 300 隻史萊姆")]
    [SerializeField] Achievement clickedOver300Slimes;
    [Space(10)]
    [SerializeField] AchievementBoard clickedOver300SlimesBorder;
    [Header("成就 - 點擊超過 400 隻史萊姆")]
    [SerializeField] Achievement clickedOver400Slimes;
    [Space(10)]
    [SerializeField] AchievementBoard clickedOver400SlimesBorder;
    [Header("成就 - 點擊超過 500 隻史萊姆")]
    [SerializeField] Achievement clickedOver500Slimes;
    [Space(10)]
    [SerializeField] AchievementBoard clickedOver500SlimesBorder;
    [Header("成就 - 拯救超過 25 隻寶寶史萊姆")]
    [SerializeField] BabySavedAchievement savedOver25BabySlimes;
    [Space(10)]
    [SerializeField] AchievementBoard savedOver25BabySlimesBorder;
    [Header("成就 - 拯救超過 50 隻寶寶史萊姆")]
    [SerializeField] BabySavedAchievement savedOver50BabySlimes;
    [Space(10)]
    [SerializeField] AchievementBoard savedOve50BabySlimesBorder;
    [Header("成就 - 拯救超過 75 隻寶寶史萊姆")]
    [SerializeField] BabySavedAchievement savedOver75BabySlimes;
    [Space(10)]
    [SerializeField] AchievementBoard savedOve75BabySlimesBorder;
    [Header("成就 - 拯救超過 110 隻寶寶史萊姆")]
    [SerializeField] BabySavedAchievement savedOver110BabySlimes;
    [Space(10)]
    [SerializeField] AchievementBoard savedOve110BabySlimesBorder;
    [Header("成就 - 拯救超過 150 隻寶寶史萊姆")]
    [SerializeField] BabySavedAchievement savedOver150BabySlimes;
    [Space(10)]
    [SerializeField] AchievementBoard savedOve150BabySlimesBorder;
    [Header("成就列表視窗")]
    [SerializeField] Image achievementImage;
    [SerializeField] TextMeshProUGUI achievementNameText;
    [SerializeField] TextMeshProUGUI achievementDescribeText;

    [Header("成就彈出動畫")]
    [SerializeField] PlayableDirector popOutAnimation;

    /// <summary>
    /// Prefix of every save file, with the achievement name appended. A name of Clicker gives
    /// persistentDataPath/Achievement Data - Clicker, so two achievements with the same name would
    /// share one file.
    /// </summary>
    string filePath;

    /// <summary>
    /// Set once the Recycle Zone is found. While it reads null Update keeps looking, and a
    /// destroyed object from a left scene also compares as null.
    /// </summary>
    GameObject recycleZone;

    /// <summary>
    /// Set in Awake so the path exists before Start loads any file.
    /// </summary>
    void Awake()
    {
        filePath = Path.Combine(Application.persistentDataPath, "Achievement Data - ");
    }

    /// <summary>
    /// Loads run before any unlock check. An achievement whose file says unlocked is then skipped
    /// by the isUnlock guard and never pops out again.
    /// </summary>
    void Start()
    {
        FindAnyObjectByType<CursorManager>().SlimeClickedCountAchievement += AchievementProcess;
        LoadClickedSlimesAchievementFromJSON(clickedOver50Slimes);
        LoadClickedSlimesAchievementFromJSON(clickedOver100Slimes);
        LoadClickedSlimesAchievementFromJSON(clickedOver200Slimes);
        LoadClickedSlimesAchievementFromJSON(clickedOver300Slimes);
        LoadClickedSlimesAchievementFromJSON(clickedOver400Slimes);
        LoadClickedSlimesAchievementFromJSON(clickedOver500Slimes);
        LoadSavedBabySlimesAchievementFromJSON(savedOver25BabySlimes);
        LoadSavedBabySlimesAchievementFromJSON(savedOver50BabySlimes);
        LoadSavedBabySlimesAchievementFromJSON(savedOver75BabySlimes);
        LoadSavedBabySlimesAchievementFromJSON(savedOver110BabySlimes);
        LoadSavedBabySlimesAchievementFromJSON(savedOver150BabySlimes);
    }

    void Update()
    {
        // The RecycleZone subscription waits for Update because that object only exists in build
        // index 1. Once recycleZone is found the check stops; returning to that scene makes it
        // null again, so the new RecycleZone gets subscribed.
        if(recycleZone == null)
        {
            if(SceneManager.GetActiveScene().buildIndex == 1)
            {
                recycleZone = GameObject.Find("Recycle Zone");

                FindAnyObjectByType<RecycleZone>().BabySlimeSavedCountAchievement += AchievementProcess;
            }
        }
    }

    /// <summary>
    /// Both the click and the baby-save events land here, so every achievement of both kinds is
    /// retested on each event. In god mode nothing unlocks, and this method changes no counters, so
    /// a later event with god mode off can still unlock them.
    /// </summary>
    void AchievementProcess()
    {
        if(!GlobalVariable.onGodMode)
        {
            CheckClickedSlimesAchievement(clickedOver50Slimes);
            CheckClickedSlimesAchievement(clickedOver100Slimes);
            CheckClickedSlimesAchievement(clickedOver200Slimes);
            CheckClickedSlimesAchievement(clickedOver300Slimes);
            CheckClickedSlimesAchievement(clickedOver400Slimes);
            CheckClickedSlimesAchievement(clickedOver500Slimes);
            CheckSavedBabySlimesAchievement(savedOver25BabySlimes);
            CheckSavedBabySlimesAchievement(savedOver50BabySlimes);
            CheckSavedBabySlimesAchievement(savedOver75BabySlimes);
            CheckSavedBabySlimesAchievement(savedOver110BabySlimes);
            CheckSavedBabySlimesAchievement(savedOver150BabySlimes);
        }
    }

    void CheckClickedSlimesAchievement(Achievement achievement)
    {
        // Strict comparison: with requiredClickCount 50 the unlock happens when the count reaches
        // 51. The isUnlock test stops the pop-out from repeating on later clicks.
        if(GlobalVariable.slimeClickedCount > achievement.requiredClickCount && !achievement.isUnlock)
        {
            // If several achievements unlock in one AchievementProcess call, each one overwrites
            // the panel, so the pop-up shows the last one checked.
            popOutAnimation.Play();
            achievementImage.sprite = achievement.achievementImage;
            achievementNameText.text = achievement.achievementName;
            achievementDescribeText.text = achievement.achievementDescribe;
            achievement.isUnlock = true;

            // Saved at once so the unlock survives a restart. The JSON holds every field, but
            // loading reads back only isUnlock.
            File.WriteAllText(filePath + achievement.achievementName, JsonUtility.ToJson(achievement));
        }
    }

    void CheckSavedBabySlimesAchievement(BabySavedAchievement babySavedAchievement)
    {
        if(GlobalVariable.babyPassCount > babySavedAchievement.requiredSavedCount && !babySavedAchievement.isUnlock)
        {
            // A pop-out that is already running is rewound to its start, so the new baby
            // achievement is shown from the beginning.
            if(popOutAnimation.state == PlayState.Playing)
            {
                popOutAnimation.time = 0;
                popOutAnimation.Resume();
            }
            
            popOutAnimation.Play();
            achievementImage.sprite = babySavedAchievement.achievementImage;
            achievementNameText.text = babySavedAchievement.achievementName;
            achievementDescribeText.text = babySavedAchievement.achievementDescribe;
            babySavedAchievement.isUnlock = true;

            File.WriteAllText(filePath + babySavedAchievement.achievementName, JsonUtility.ToJson(babySavedAchievement));
        }
    }

    /// <summary>
    /// Refreshes the list board. Only unlocked entries are written, and repeated calls set the same
    /// values.
    /// </summary>
    public void AchievementButtonClicked()
    {
        CheckClickedSlimesAchievementBoard(clickedOver50Slimes, clickedOver50SlimesBorder);
        CheckClickedSlimesAchievementBoard(clickedOver100Slimes, clickedOver100SlimesBorder);
        CheckClickedSlimesAchievementBoard(clickedOver200Slimes, clickedOver200SlimesBorder);
        CheckClickedSlimesAchievementBoard(clickedOver300Slimes, clickedOver300SlimesBorder);
        CheckClickedSlimesAchievementBoard(clickedOver400Slimes, clickedOver400SlimesBorder);
        CheckClickedSlimesAchievementBoard(clickedOver500Slimes, clickedOver500SlimesBorder);
        CheckSavedBabySlimesAchievementBoard(savedOver25BabySlimes, savedOver25BabySlimesBorder);
        CheckSavedBabySlimesAchievementBoard(savedOver50BabySlimes, savedOve50BabySlimesBorder);
        CheckSavedBabySlimesAchievementBoard(savedOver75BabySlimes, savedOve75BabySlimesBorder);
        CheckSavedBabySlimesAchievementBoard(savedOver110BabySlimes, savedOve110BabySlimesBorder);
        CheckSavedBabySlimesAchievementBoard(savedOver150BabySlimes, savedOve150BabySlimesBorder);

    }

    void CheckClickedSlimesAchievementBoard(Achievement achievement, AchievementBoard achievementBoard)
    {
        if(achievement.isUnlock)
        {
            achievementBoard.achievementLockImage.sprite = achievement.achievementImage;
            achievementBoard.achievementLockImage.color = Color.white;
            achievementBoard.achievementLockName.text = achievement.achievementName;
        }
    }

    void CheckSavedBabySlimesAchievementBoard(BabySavedAchievement babySavedAchievement, AchievementBoard achievementBoard)
    {
        if(babySavedAchievement.isUnlock)
        {
            achievementBoard.achievementLockImage.sprite = babySavedAchievement.achievementImage;
            achievementBoard.achievementLockImage.color = Color.white;
            achievementBoard.achievementLockName.text = babySavedAchievement.achievementName;
        }
    }

    /// <summary>
    /// Copies only isUnlock from the file, so names, sprites and thresholds always come from the
    /// inspector. Any exception, such as a missing file on first run, is caught and logged, and
    /// isUnlock keeps its serialized value.
    /// </summary>
    void LoadClickedSlimesAchievementFromJSON(Achievement achievement)
    {
        try
        {
            Achievement unlockData = JsonUtility.FromJson<Achievement>(File.ReadAllText(filePath + achievement.achievementName));
            achievement.isUnlock = unlockData.isUnlock;
        }
        catch
        {
            Debug.Log("沒有找到 " + achievement.achievementName + " JSON 檔案");
        }
    }

    /// <summary>
    /// Same load as above for baby-save achievements, using the same file prefix plus name.
    /// </summary>
    void LoadSavedBabySlimesAchievementFromJSON(BabySavedAchievement babySavedAchievement)
    {
        try
        {
            BabySavedAchievement unlockData = JsonUtility.FromJson<BabySavedAchievement>(File.ReadAllText(filePath + babySavedAchievement.achievementName));
            babySavedAchievement.isUnlock = unlockData.isUnlock;
        }
        catch
        {
            Debug.Log("沒有找到 " + babySavedAchievement.achievementName + " JSON 檔案");
        }
    }
}
