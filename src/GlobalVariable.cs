/*
 * Static game state shared across scenes: the god-mode flag, total click, miss and baby-save
 * counters, and per-type click tallies keyed by slime names. Its methods write these values into
 * score-scene text found by GameObject name, and the reset methods clear them for a new run. Every
 * lookup expects the named object in the active scene. GameObject.Find returns null otherwise, and
 * the following GetComponent call then throws.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class GlobalVariable
{
    /// <summary>
    /// When true, AchievementSystem skips all unlock checks.
    /// </summary>
    public static bool onGodMode = false;
    public static int slimeClickedCount = 0;
    public static int slimeNoClickedCount = 0;
    public static int babyPassCount = 0;
    /// <summary>
    /// Keys are display names such as Grass Slime; SlimeClickedCount reads six of them.
    /// </summary>
    public static Dictionary<string, int> slimeClickedCountDictionary = new Dictionary<string, int>();
    public static Dictionary<string, int> slimeNoClickedCountDictionary = new Dictionary<string, int>();

    /// <summary>
    /// Each text is updated only when its key is present, so a type with no entry keeps the text
    /// the scene gave it rather than showing 0.
    /// </summary>
    public static void SlimeClickedCount()
    {
        TextMeshProUGUI grassSlimeClickedCountText = GameObject.Find("Grass Slime Clicked Count").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI babySlimeClickedCountText = GameObject.Find("Baby Slime Clicked Count").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI fireSlimeClickedCountText = GameObject.Find("Fire Slime Clicked Count").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI waterSlimeClickedCountText = GameObject.Find("Water Slime Clicked Count").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI darkSlimeClickedCountText = GameObject.Find("Dark Slime Clicked Count").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI lightSlimeClickedCountText = GameObject.Find("Light Slime Clicked Count").GetComponent<TextMeshProUGUI>();

        if (slimeClickedCountDictionary.TryGetValue("Grass Slime", out int grassSlimeClickedCount))
        {
            grassSlimeClickedCountText.text = $"{grassSlimeClickedCount}";
        }

        if (slimeClickedCountDictionary.TryGetValue("Baby Slime", out int babySlimeClickedCount))
        {
            babySlimeClickedCountText.text = $"{babySlimeClickedCount}";
        }

        if (slimeClickedCountDictionary.TryGetValue("Fire Slime", out int fireSlimeClickedCount))
        {
            fireSlimeClickedCountText.text = $"{fireSlimeClickedCount}";
        }

        if (slimeClickedCountDictionary.TryGetValue("Water Slime", out int waterSlimeClickedCount))
        {
            waterSlimeClickedCountText.text = $"{waterSlimeClickedCount}";
        }

        if (slimeClickedCountDictionary.TryGetValue("Dark Slime", out int darkSlimeClickedCount))
        {
            darkSlimeClickedCountText.text = $"{darkSlimeClickedCount}";
        }

        if (slimeClickedCountDictionary.TryGetValue("Light Slime", out int lightSlimeClickedCount))
        {
            lightSlimeClickedCountText.text = $"{lightSlimeClickedCount}";
        }
    }

    /// <summary>
    /// Same pattern for the miss tallies, reading slimeNoClickedCountDictionary into the No Clicked
    /// Count objects.
    /// </summary>
    public static void SlimeNoClickedCount()
    {
        TextMeshProUGUI grassSlimeNoClickedCountText = GameObject.Find("Grass Slime No Clicked Count").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI babySlimeNoClickedCountText = GameObject.Find("Baby Slime No Clicked Count").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI fireSlimeNoClickedCountText = GameObject.Find("Fire Slime No Clicked Count").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI waterSlimeNoClickedCountText= GameObject.Find("Water Slime No Clicked Count").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI darkSlimeNoClickedCountText = GameObject.Find("Dark Slime No Clicked Count").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI lightSlimeNoClickedCountText = GameObject.Find("Light Slime No Clicked Count").GetComponent<TextMeshProUGUI>();

        if (slimeNoClickedCountDictionary.TryGetValue("Grass Slime", out int grassSlimeNoClickedCount))
        {
            grassSlimeNoClickedCountText.text = $"{grassSlimeNoClickedCount}";
        }

        if (slimeNoClickedCountDictionary.TryGetValue("Baby Slime", out int babySlimeNoClickedCount))
        {
            babySlimeNoClickedCountText.text = $"{babySlimeNoClickedCount}";
        }

        if (slimeNoClickedCountDictionary.TryGetValue("Fire Slime", out int fireSlimeNoClickedCount))
        {
            fireSlimeNoClickedCountText.text = $"{fireSlimeNoClickedCount}";
        }

        if (slimeNoClickedCountDictionary.TryGetValue("Water Slime", out int waterSlimeNoClickedCount))
        {
            waterSlimeNoClickedCountText.text = $"{waterSlimeNoClickedCount}";
        }

        if (slimeNoClickedCountDictionary.TryGetValue("Dark Slime", out int darkSlimeNoClickedCount))
        {
            darkSlimeNoClickedCountText.text = $"{darkSlimeNoClickedCount}";
        }

        if (slimeNoClickedCountDictionary.TryGetValue("Light Slime", out int lightSlimeNoClickedCount))
        {
            lightSlimeNoClickedCountText.text = $"{lightSlimeNoClickedCount}";
        }
    }

    /// <summary>
    /// Clears the per-type tallies but not the totals. CountTextReset clears those, and StartGame
    /// calls both.
    /// </summary>
    public static void DictionaryReset()
    {
        slimeClickedCountDictionary.Clear();
        slimeNoClickedCountDictionary.Clear();
    }

    public static void CountTextSet()
    {
        TextMeshProUGUI slimeClickedCountText = GameObject.Find("Slime Clicked Count Text").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI slimeNoClickedCountText = GameObject.Find("Slime No Click Text").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI babyPassCountText = GameObject.Find("Baby Slime Pass Count Text").GetComponent<TextMeshProUGUI>();

        // Only counts above 1 take the plural, so the text reads 0 Slime, 1 Slime, 2 Slimes.
        slimeClickedCountText.text = (slimeClickedCount > 1) ? $"{slimeClickedCount} Slimes" : $"{slimeClickedCount} Slime";
        slimeNoClickedCountText.text = (slimeNoClickedCount > 1)? $"{slimeNoClickedCount} Slimes" : $"{slimeNoClickedCount} Slime";
        babyPassCountText.text = (babyPassCount > 1)? $"{babyPassCount} Slimes" : $"{babyPassCount} Slime";
    }

    public static void CountTextReset()
    {
        slimeClickedCount = 0;
        slimeNoClickedCount = 0;
        babyPassCount = 0;
    }

    /// <summary>
    /// The grade depends only on slimeClickedCount, using the same strict thresholds as the click
    /// achievements. For example, 450 clicks gives A, exactly 500 is still A, and 501 gives S. Each
    /// grade sets its own text colour, and anything up to 100 is a white F.
    /// </summary>
    public static void GradeTextSet()
    {
        TextMeshProUGUI gradeText = GameObject.Find("Grade Text").GetComponent<TextMeshProUGUI>();

        if(slimeClickedCount > 500)
        {
            gradeText.text = "S";
            gradeText.color = new Color(1.0f, 0.75f, 0.0f, 1.0f);
        }
        else if(slimeClickedCount > 400)
        {
            gradeText.text = "A";
            gradeText.color = new Color(1.0f, 0.14f, 0.0f, 1.0f);
        }
        else if(slimeClickedCount > 300)
        {
            gradeText.text = "B";
            gradeText.color = new Color(0.43f, 1.0f, 0.0f, 1.0f);
        }
        else if(slimeClickedCount > 200)
        {
            gradeText.text = "C";
            gradeText.color = new Color(0.99f, 1.0f, 0.0f, 1.0f);
        }
        else if(slimeClickedCount > 100)
        {
            gradeText.text = "E";
            gradeText.color = new Color(0.58f, 0.35f, 0.34f, 1.0f);
        }
        else
        {
            gradeText.text = "F";
            gradeText.color = Color.white;
        }

    }
}
