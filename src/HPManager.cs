using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HP of one game. It starts full, never goes above full, and the game is over once it reaches 0.
/// </summary>
public class HPManager : MonoBehaviour
{
    [Header("最大血量")]
    [SerializeField] float maxHP = 100f;
    [Header("血條")]
    [SerializeField] Slider hpBar;
    [Header("血量變化文字")]
    [SerializeField] GameObject hpText;

    float hp;
    bool isGameOver;

    void Awake()
    {
        hp = maxHP;
    }

    public void InscreaseHP(float value)
    {
        hp = System.Math.Min(hp + value, maxHP);
        HPChanged($"+{value}");
    }

    public void DescraseHP(float value)
    {
        hp = System.Math.Max(hp - value, 0f);
        HPChanged($"-{value}");
    }

    void HPChanged(string text)
    {
        hpBar.value = hp / maxHP;
        Instantiate(hpText, transform).GetComponent<TextMeshProUGUI>().text = text;

        // Misses can go on while the Game Over Timeline plays, so it is started only once.
        if(hp <= 0 && !isGameOver)
        {
            isGameOver = true;
            FindAnyObjectByType<AnimationEventManager>().GameOver();
        }
    }
}
