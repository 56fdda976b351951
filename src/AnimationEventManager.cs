/*
 * Public scene hooks for the start and game-over flow. StartGame enters build index 1 with all
 * counters cleared. The game-over pair plays the timeline, loads build index 2 and fills its score
 * board.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;

public class AnimationEventManager : MonoBehaviour
{
    public void StartGame(GameObject obj)
    {
        obj.SetActive(false);
        SceneManager.LoadScene(1);
        GlobalVariable.DictionaryReset();
        GlobalVariable.CountTextReset();
    }

    public void GameOver()
    {
        GameObject.Find("Game Over Timeline").GetComponent<PlayableDirector>().Play();
    }

    public void GameOverAnimationEnd(GameObject obj)
    {
        obj.SetActive(true);
        SceneManager.LoadScene(2);
        // The short delay gives the loaded scene time to create the text objects that
        // SetScoreBoard finds by name.
        Invoke("SetScoreBoard", 0.05f);
    }

    public void SetScoreBoard()
    {
        GlobalVariable.SlimeClickedCount();
        GlobalVariable.SlimeNoClickedCount();
        GlobalVariable.CountTextSet();
    }
}
