using TMPro;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    [Header("點擊數量文字")]
    [SerializeField] TextMeshProUGUI slimeClickedCountText;

    /// <summary>
    /// CursorManager calls this before it raises GlobalVariable.slimeClickedCount, so this click is
    /// added here.
    /// </summary>
    public void SlimeClickedCount()
    {
        slimeClickedCountText.text = $"{GlobalVariable.slimeClickedCount + 1}";
    }
}
