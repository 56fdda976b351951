/*
 * Floating HP number. It drifts along its local up axis at raiseSpeed units per second while a
 * coroutine fades it and destroys it once nearly transparent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HPText : MonoBehaviour
{
    [Header("文字上升速度")]
    [SerializeField] float raiseSpeed = 0.75f;
    [Header("文字消失速度")]
    [SerializeField] float fadeOutSpeed = 6.0f;

    SpriteRenderer textSpr;

    void Start()
    {
        textSpr = GetComponent<SpriteRenderer>();
        StartCoroutine(FadeOut());
    }

    void Update()
    {
        transform.position += transform.up * raiseSpeed * Time.deltaTime;
    }

    IEnumerator FadeOut()
    {
        while(textSpr.color.a > 0.0f)
        {
            // Each frame Lerp moves a fraction of fadeOutSpeed times deltaTime toward clear white,
            // so alpha decays geometrically. At 6 and 60 fps it loses 10 percent a frame and falls
            // below 0.005 after about 50 frames.
            textSpr.color = Color.Lerp(textSpr.color, new Color(1, 1, 1, 0), fadeOutSpeed * Time.deltaTime);
            // The cutoff is needed because geometric decay approaches zero without reliably
            // reaching it.
            if(textSpr.color.a <= 0.005f)
            {
                Destroy(gameObject);
            }
            yield return null;
        }
    }

}
