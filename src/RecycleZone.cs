using UnityEngine;

/// <summary>
/// The trigger where slimes that were not clicked end up. A baby that gets here counts as saved.
/// </summary>
public class RecycleZone : MonoBehaviour
{
    public event System.Action BabySlimeSavedCountAchievement;

    void OnTriggerEnter2D(Collider2D collision)
    {
        string slimeName = collision.GetComponent<Slime>().data.name;
        GlobalVariable.slimeNoClickedCount += 1;
        GlobalVariable.slimeNoClickedCountDictionary.TryGetValue(slimeName, out int count);
        GlobalVariable.slimeNoClickedCountDictionary[slimeName] = count + 1;
        AudioManager.Instance.NoClickedSound();

        if(collision.CompareTag("Baby"))
        {
            GlobalVariable.babyPassCount += 1;
            // AchievementSystem subscribes once it finds this zone in scene 1.
            BabySlimeSavedCountAchievement?.Invoke();
        }

        Destroy(collision.gameObject);
    }
}
