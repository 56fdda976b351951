/*
 * Destroys its own GameObject when CursorEffectDelete is called.
 */
using UnityEngine;

public class AniamtionEvent : MonoBehaviour
{
    public void CursorEffectDelete()
    {
        Destroy(gameObject);
    }
}
