/*
 * Runs the main menu. Start restores the saved sound, control scheme, volume and level-unlock
 * state from PlayerPrefs, writing defaults for missing keys. Button handlers then drive menu
 * navigation, car browsing and settings. BtnStart and BtnLevel write "CarNum" and "Level", which
 * GameManager reads when the gameplay scene starts. Most handlers play BtnSound from a SoundMng
 * component on the same object as SoundManger, setting the volume to 1 for the click and back to
 * 0.7 afterwards.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    /// <summary>
    /// The car index browsed, starting at 1 like the car the scene shows. It stays in 1..3.
    /// </summary>
    public int carNum = 1;
    public GameObject MainButtons;
    public GameObject MenuObj;
    public GameObject StartObj;
    public GameObject EnvObj;
    public GameObject ExitDialog;
    public GameObject PrivacyPolicy;
    public GameObject LockObj;
    public GameObject LevelSelection;
    public GameObject SoundOn;
    public GameObject SoundOff;
    public GameObject Modes;
    public GameObject SettingDialog;
    public GameObject[] Cars;
    public GameObject[] LevelLocks;
    /// <summary>
    /// Filled in Start with the first AudioSource found in the scene. Handlers also expect a
    /// SoundMng component on that same object.
    /// </summary>
    public AudioSource SoundManger;

    public Sprite[] CtrlPressed;
    public Sprite[] CtrlNormal;
    public Image[] Ctrl;
    public Slider Steering;

    void Awake()
    {
        
    }

    void Start()
    {
        Time.timeScale = 1;
        SoundManger = FindObjectOfType<AudioSource>();

        // A missing key defaults sound to on. A stored 0 hides the "on" button and mutes the
        // source, and any other value hides the "off" button.
        if (!PlayerPrefs.HasKey("Sound"))
        {
            PlayerPrefs.SetInt("Sound", 1);
        }
        if (PlayerPrefs.GetInt("Sound") == 0)
        {
            SoundOn.SetActive(false);
            SoundManger.GetComponent<AudioSource>().mute = true;
        }
        else
        {
            SoundOff.SetActive(false);
            SoundManger.GetComponent<AudioSource>().mute = false;
        }



        // Control codes: 1 means buttons (Ctrl[1]), 2 means tilting (Ctrl[0]) and 3 means steering
        // wheel (Ctrl[2]), matching BtnButtons, BtnTilting and BtnSteering. At startup only the
        // highlighted sprite is restored, not the RCC_Settings flags.
        if (!PlayerPrefs.HasKey("Ctrl"))
        {
            PlayerPrefs.SetInt("Ctrl", 1);
        }
        if (PlayerPrefs.GetInt("Ctrl") == 1)
        {
            Ctrl[2].sprite = CtrlNormal[2];
            Ctrl[0].sprite = CtrlNormal[0];
            Ctrl[1].sprite = CtrlPressed[1];
        }
        else if (PlayerPrefs.GetInt("Ctrl") == 2)
        {
            Ctrl[2].sprite = CtrlNormal[2];
            Ctrl[0].sprite = CtrlPressed[0];
            Ctrl[1].sprite = CtrlNormal[1];
        }
        else if (PlayerPrefs.GetInt("Ctrl") == 3)
        {
            Ctrl[2].sprite = CtrlPressed[2];
            Ctrl[0].sprite = CtrlNormal[0];
            Ctrl[1].sprite = CtrlNormal[1];
        }

        if(!PlayerPrefs.HasKey("SoundBar"))
        {
            PlayerPrefs.SetFloat("SoundBar",1f);
        }

        // The volume saved by BtnSoundBar is applied here; a first run uses the full volume of 1.
        SoundManger.volume = PlayerPrefs.GetFloat("SoundBar");




        if(!PlayerPrefs.HasKey("LevelLock"))
        {
            PlayerPrefs.SetInt("LevelLock",1);
        }

        // LevelLock counts unlocked levels from 1, so entry i is unlocked when i is at most
        // LevelLock - 1. With LevelLock 3, entries 0..2 lose their lock and entries 3 and up keep
        // it.
        for(int i = 0;i < LevelLocks.Length; i++)
        {
            if (PlayerPrefs.GetInt("LevelLock")-1 >= i)
            {
                LevelLocks[i].SetActive(false);
            }
            else
            {
                LevelLocks[i].SetActive(true);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void BtnPlay()
    {
        MenuObj.SetActive(false);
        // The click plays after the volume is raised, and the source is left at 0.7.
        SoundManger.volume = 1f;
        SoundManger.PlayOneShot(SoundManger.GetComponent<SoundMng>().BtnSound);
        SoundManger.volume = 0.7f;
    }
    public void BtnLvlBack()
    {
        LevelSelection.SetActive(false);
    }

    public void BtnBack()
    {
        MainButtons.SetActive(true);
        SoundManger.volume = 1f;
        SoundManger.PlayOneShot(SoundManger.GetComponent<SoundMng>().BtnSound);
        SoundManger.volume = 0.7f;
    }
    public void BtnLeft()
    {
        // Wraps from 1 down to 3. The loop then shows Cars[carNum - 1] and hides the rest.
        carNum--;
        if(carNum <= 0)
        {
            carNum = 3;
        }
        for(int i = 0; i < Cars.Length; i++)
        {
            if (carNum-1 == i)
            {
                Cars[i].SetActive(true);
            }
            else
            {
                Cars[i].SetActive(false);
            }
        }
    }
    public void BtnRight()
    {
        // Wraps from 3 up to 1; for example, 3 becomes 4 and then resets to 1.
        carNum++;
        if (carNum >= 4)
        {
            carNum = 1;
        }
        for (int i = 0; i < Cars.Length; i++)
        {
            if (carNum-1 == i)
            {
                Cars[i].SetActive(true);
            }
            else
            {
                Cars[i].SetActive(false);
            }
        }
        SoundManger.volume = 1f;
        SoundManger.PlayOneShot(SoundManger.GetComponent<SoundMng>().BtnSound);
        SoundManger.volume = 0.7f;
    }
    public void BtnStart()
    {
        // Saves the browsed car, which GameManager.Start uses to pick its Car entry.
        PlayerPrefs.SetInt("CarNum", carNum);
        LevelSelection.SetActive(true);
    }
    public void BtnLevel(int LvlNum)
    {
        // LvlNum follows the 1-based numbering that GameManager.Start expects for Level, and the
        // Loading scene follows.
        PlayerPrefs.SetInt("Level", LvlNum);
        SceneManager.LoadScene("Loading");
        SoundManger.volume = 1f;
        SoundManger.PlayOneShot(SoundManger.GetComponent<SoundMng>().BtnSound);
        SoundManger.volume = 0.7f;
        SceneManager.LoadScene("Loading");
    }
    public void BtnExit()
    {
        MoPubAds.showAd(MoPubAds._interstitialOnExit);
        ExitDialog.SetActive(true);
        SoundManger.volume = 1f;
        SoundManger.volume = 0.7f;
    }
    public void BtnYes()
    {
        Application.Quit();
        SoundManger.volume = 1f;
        SoundManger.volume = 0.7f;
    }

    public void BtnMore()
    {
        SoundManger.volume = 1f;
        SoundManger.volume = 0.7f;
    }

    public void BtnNo()
    {
        ExitDialog.SetActive(false);
        SoundManger.volume = 1f;
        SoundManger.volume = 0.7f;
    }

    public void BtnPrivcy()
    {
        PrivacyPolicy.SetActive(true);
        SoundManger.volume = 1f;
        SoundManger.volume = 0.7f;
    }

    public void BtnClose()
    {
        PrivacyPolicy.SetActive(false);
    }

    public void BtnMenuBack()
    {
        MenuObj.SetActive(true);
        SoundManger.volume = 1f;
        SoundManger.volume = 0.7f;
    }

    public void BtnSoundOn()
    {
        // The "on" button mutes, since it is shown while sound is on, and saves 0 so Start
        // restores the muted state.
        SoundManger.GetComponent<AudioSource>().mute = true;
        SoundOn.SetActive(false);
        SoundOff.SetActive(true);
        PlayerPrefs.SetInt("Sound", 0);
    }
    public void BtnSoundOff()
    {
        SoundManger.GetComponent<AudioSource>().mute = false;
        SoundOff.SetActive(false);
        SoundOn.SetActive(true);
        PlayerPrefs.SetInt("Sound", 1);
    }

    public void BtnSettings()
    {
        SettingDialog.SetActive(true);
    }
    public void BtnSoundBar()
    {
        // Saves the source's current volume, not a value read from a slider.
        PlayerPrefs.SetFloat("SoundBar", SoundManger.volume);
    }

    public void BtnSettingBack()
    {
        SettingDialog.SetActive(false);
    }



    /// <summary>
    /// Saves code 3, which Start uses to highlight Ctrl[2] again on the next menu load.
    /// </summary>
    public void BtnSteering()
    {
        RCC_Settings.Instance.useSteeringWheelForSteering = true;
        RCC_Settings.Instance.useAccelerometerForSteering = false;
        Ctrl[2].sprite = CtrlPressed[2];
        Ctrl[0].sprite = CtrlNormal[0];
        Ctrl[1].sprite = CtrlNormal[1];
        PlayerPrefs.SetInt("Ctrl", 3);
        SoundManger.PlayOneShot(SoundManger.GetComponent<SoundMng>().BtnSound);
    }

    public void BtnTilting()
    {
        RCC_Settings.Instance.useSteeringWheelForSteering = false;
        RCC_Settings.Instance.useAccelerometerForSteering = true;
        Ctrl[0].sprite = CtrlPressed[0];
        Ctrl[2].sprite = CtrlNormal[2];
        Ctrl[1].sprite = CtrlNormal[1];
        PlayerPrefs.SetInt("Ctrl", 2);
        SoundManger.PlayOneShot(SoundManger.GetComponent<SoundMng>().BtnSound);
    }

    public void BtnButtons()
    {
        RCC_Settings.Instance.useSteeringWheelForSteering = false;
        RCC_Settings.Instance.useAccelerometerForSteering = false;
        Ctrl[1].sprite = CtrlPressed[1];
        Ctrl[0].sprite = CtrlNormal[0];
        Ctrl[2].sprite = CtrlNormal[2];
        PlayerPrefs.SetInt("Ctrl", 1);
        SoundManger.PlayOneShot(SoundManger.GetComponent<SoundMng>().BtnSound);
    }
}
