/*
 * Drives a software cursor and click handling. Update moves the cursor image to the mouse and
 * fires OnClick for the left button, Z or X. OnClickSlime raycasts under the mouse in build index
 * 1 while no Pause Canvas is active. On a hit it adjusts HP, bumps the shared click count and
 * raises SlimeClickedCountAchievement.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class CursorManager : MonoBehaviour
{
    static CursorManager instance;
    [Header("滑鼠的UI")]
    [SerializeField] GameObject cursor;
    [Header("滑鼠圖片偏移量")]
    [SerializeField] Vector2 cursorOffset;
    [Header("點擊特效偏移量")]
    [SerializeField] Vector2 effectOffset;
    [Header("當按下滑鼠左鍵時發生的事件")]
    [Space(5)]
    public UnityEvent OnClick;

    public event System.Action SlimeClickedCountAchievement;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
            // DontDestroyOnLoad on the component keeps its whole GameObject alive.
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // The system cursor is hidden and kept inside the window, because the cursor object moved
        // in Update is drawn in its place.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Confined;
    }

    void Update()
    {
        cursor.transform.position = (Vector2)Input.mousePosition + cursorOffset;
        if(Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Z) || Input.GetKeyDown(KeyCode.X))
        {
            OnClick?.Invoke();
        }
    }

    public void OnClickSlime()
    {
        // GameObject.Find only finds active objects, so clicks are ignored while the pause canvas
        // is shown.
        if(SceneManager.GetActiveScene().buildIndex == 1 && GameObject.Find("Pause Canvas") == null)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            //射線向量Raycast
            RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);

            if(hit.collider != null)
            {
                if(hit.collider.CompareTag("Slime") || hit.collider.CompareTag("Baby"))
                {
                    hit.collider.GetComponent<Slime>().SlimeClicked();
                    FindAnyObjectByType<UIManager>().SlimeClickedCount();
                    AudioManager.Instance.ClickedSound();

                    HPManager hPManager = FindAnyObjectByType<HPManager>();

                    // Both tags use the slime's clickHealth: a Slime adds it to HP, a Baby
                    // subtracts it.
                    if(hit.collider.CompareTag("Slime"))
                    {
                        hPManager.InscreaseHP(hit.collider.gameObject.GetComponent<Slime>().data.clickHealth);
                    }
                    if(hit.collider.CompareTag("Baby"))
                    {
                        hPManager.DescraseHP(hit.collider.gameObject.GetComponent<Slime>().data.clickHealth);
                    }

                    // Incremented before the event so the achievement check sees the new total;
                    // the 51st click is the one that passes a threshold of 50.
                    GlobalVariable.slimeClickedCount += 1;

                    SlimeClickedCountAchievement();
                }
                else
                {
                    Debug.LogWarning("點到未設定 Tag 的物件");
                }
            }
            else
            {
                // Clicking empty space costs a fixed 10 HP.
                FindAnyObjectByType<HPManager>().DescraseHP(10f);
                AudioManager.Instance.ClickedMiss();
            }

            

        }
        
    }

    public void PlayClickedEffect(GameObject obj)
    {
        // The effect is parented to this persistent object and placed at the cursor position plus
        // effectOffset.
        GameObject instantiatePrefab = Instantiate(obj, this.transform);
        instantiatePrefab.transform.position = (Vector2)cursor.transform.position + effectOffset;
    }

    
}
