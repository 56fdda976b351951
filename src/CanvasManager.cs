/*
 * Keeps one canvas across scene loads; duplicates created by later scenes destroy themselves in
 * Awake.
 */
using UnityEngine;

public class CanvasManager : MonoBehaviour
{
    static CanvasManager instance;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
