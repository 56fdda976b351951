/*
 * Persistent audio singleton. It restores saved BGM and SE volumes from PlayerPrefs, starts or
 * stops the music to match its volume, and plays each sound effect as a one-shot on the SE source.
 * Slider handlers save new volumes but ignore changes until a brief delay after Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    static AudioManager instance;

    [Header("音樂撥放器")]
    [SerializeField] AudioSource BGM;
    [Header("音效撥放器")]
    [SerializeField] AudioSource SE;
    [Header("音效")]
    [SerializeField] AudioClip clicked;
    [SerializeField] AudioClip noClicked;
    [SerializeField] AudioClip clickedMiss;
    [SerializeField] AudioClip open;
    [SerializeField] AudioClip cancel;
    [SerializeField] AudioClip babySlimeRegen;
    [SerializeField] AudioClip achievementPopOut;
    [SerializeField] AudioClip achievementTipOver;
    bool audioTrunOn;

    public static AudioManager Instance
    {
        get {return instance;}
    }

    /// <summary>
    /// The first instance survives scene loads; any later copy, such as one placed again in a
    /// reloaded scene, destroys itself.
    /// </summary>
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

    void Start()
    {
        if(PlayerPrefs.HasKey("BGMVolume"))
        {
            BGM.volume = PlayerPrefs.GetFloat("BGMVolume");
        }

        if(PlayerPrefs.HasKey("SEVolume"))
        {
            SE.volume = PlayerPrefs.GetFloat("SEVolume");
        }

        // Until AudioDebug runs, slider callbacks change nothing. A slider set during scene start
        // therefore neither overwrites the saved volume nor plays the click sound.
        Invoke("AudioDebug", 0.005f);
    }

    void Update()
    {
        // Volume 0 stops the music and any positive volume restarts it, so the slider also acts as
        // an on/off switch.
        if(BGM.volume == 0 && BGM.isPlaying)
        {
            BGM.Stop();
        }
        else if(BGM.volume > 0 && !BGM.isPlaying)
        {
            BGM.Play();
        }
    }

    void AudioDebug()
    {
        audioTrunOn = true;
    }

    public void BGMVolumeChanged(Slider slider)
    {
        if(audioTrunOn)
        {
            // The slider value is divided by ten, so a slider at 7 gives volume 0.7.
            BGM.volume = slider.value / 10;
            PlayerPrefs.SetFloat("BGMVolume", BGM.volume);
        }
    }

    public void SEVolumeChanged(Slider slider)
    {
        if(audioTrunOn)
        {
            SE.volume = slider.value / 10;
            PlayerPrefs.SetFloat("SEVolume", SE.volume);
            ClickedSound();
        }
    }

    public void ClickedSound()
    {
        SEPlayer(clicked);
    }

    public void NoClickedSound()
    {
        SEPlayer(noClicked);
    }

    public void ClickedMiss()
    {
        SEPlayer(clickedMiss);
    }

    public void OpenSound()
    {
        SEPlayer(open);
    }

    public void CancelSound()
    {
        SEPlayer(cancel);
    }

    public void BabySlimeRegen()
    {
        SEPlayer(babySlimeRegen);
    }

    public void AchievementPopOut()
    {
        SEPlayer(achievementPopOut);
    }

    public void AchievementTipOver()
    {
        SEPlayer(achievementTipOver);
    }

    /// <summary>
    /// PlayOneShot lets overlapping effects play together on one source instead of cutting each
    /// other off.
    /// </summary>
    public void SEPlayer(AudioClip audioClip)
    {
        SE.PlayOneShot(audioClip);
    }
}
