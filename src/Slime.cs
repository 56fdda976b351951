using UnityEngine;

/// <summary>
/// One kind of slime. name is the key that GlobalVariable's dictionaries use, for example
/// "Grass Slime" or "Baby Slime".
/// </summary>
[System.Serializable]
public class SlimeData
{
    public string name;
    public float clickHealth;
}

public class Slime : MonoBehaviour
{
    [Header("史萊姆資料")]
    public SlimeData data;

    /// <summary>
    /// Counts the click for this kind and removes the slime. The totals and HP are handled by
    /// CursorManager.
    /// </summary>
    public void SlimeClicked()
    {
        GlobalVariable.slimeClickedCountDictionary.TryGetValue(data.name, out int count);
        GlobalVariable.slimeClickedCountDictionary[data.name] = count + 1;
        Destroy(gameObject);
    }
}
