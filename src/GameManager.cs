/*
 * Sets up a racing level from saved choices and watches each frame for the end of the run, either
 * finishing or failing, then shows the matching dialog and an interstitial ad. Start reads the
 * "CarNum" and "Level" PlayerPrefs keys written by Menu and activates one car and one level
 * object. Update watches RopeBreak and the static FinishLine.Finished flag. The LCAD, GOAD and
 * GameOver flags keep level-complete and game-over handling from both running, or running twice.
 * The Btn methods are UI handlers for pausing, resuming, restarting, going to the next level and
 * returning to the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// Flipped each time an end-of-run ad is shown, whether from level complete or game over, so
    /// successive ads alternate between the two interstitial ids.
    /// </summary>
    public bool AltAd;
    
    public GameObject[] Car;
    public GameObject[] Levels;
    public GameObject PauseDialog;
    public GameObject GamePlay;
    public GameObject ControlDialog;
    public GameObject GODialog;
    public GameObject LCDialog;
    public GameObject MissionDialog;
    public GameObject Neon;

    /// <summary>
    /// Set once the level-complete branch has run. It keeps that branch's sound, ad and unlock to
    /// one time, and GameOverFnc and Wait check it so a finished run never turns into a game over.
    /// </summary>
    public bool LCAD;
    /// <summary>
    /// Keeps the game-over ad in Wait to a single showing.
    /// </summary>
    public bool GOAD;
    public bool GameOver;
    public GameObject[] Fire;
    public GameObject[] Flares;
    public SoundMng SoundManager;
    public AudioClip CarBlast;
    public AudioClip FireWorks;
    public float Distance;

    //BreakRope
    public GameObject[] Chain;
    /// <summary>
    /// Update calls GameOverFnc on every frame while this is 2 or more.
    /// </summary>
    public int RopeBreak;

    void Awake()
    {
        
    }

    void Start()
    {
        SoundManager = FindObjectOfType<SoundMng>();

        // Time.timeScale is global and keeps its value across scene loads, so a reload from the
        // paused state would otherwise stay frozen.
        Time.timeScale = 1;
        // Saved car numbers 1..3 map to Car[0..2]; for example, CarNum 2 activates Car[1] and
        // hides the other two. A value outside 1..3 leaves every car hidden. Car needs at least
        // three entries.
        for(int i = 1; i <= 3; i++)
        {
            if(PlayerPrefs.GetInt("CarNum") == i)
            {
                Car[i - 1].SetActive(true);
                Debug.Log(Car[i - 1].tag);
            }
            else
            {
                Car[i - 1].SetActive(false);
            }
        }
        // Same mapping for levels 1..10 onto Levels[0..9]. If Level has been pushed past 10 by
        // BtnNext, no level object is active.
        for(int i = 1; i <= 10; i++)
        {
            if (PlayerPrefs.GetInt("Level") == i)
            {
                Levels[i - 1].SetActive(true);
            }
            else
            {
                Levels[i - 1].SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (RopeBreak >= 2)
        {
            GameOverFnc();
        }


        // Finished stays true on every later frame, so the dialog and freeze steps repeat each
        // frame, and the one-time work sits behind LCAD.
        if (FinishLine.Finished && !GameOver)
        {
            Debug.Log("Finished");
            GamePlay.SetActive(false);
            LCDialog.SetActive(true);
            for(int i = 0;i< Flares.Length;i++)
            {
                Flares[i].SetActive(true);
            }
            Neon.SetActive(true);
            FindObjectOfType<RCC_Camera>().enabled = false;

            // Freezing the rigidbodies tagged Player and AI stops both vehicles where they
            // crossed.
            GameObject.FindWithTag("Player").GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            GameObject.FindWithTag("AI").GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;


            if (!LCAD)
            {
                SoundManager.GetComponent<AudioSource>().volume = 1f;
                SoundManager.GetComponent<AudioSource>().PlayOneShot(FireWorks);
                SoundManager.GetComponent<AudioSource>().volume = 0.7f;
                LCAD = true;
                if (AltAd)
                {
                    AltAd = false;
                    MoPubAds.showAd(MoPubAds._interstitialOnSelectionId);
                }
                else
                {
                    AltAd = true;
                    MoPubAds.showAd(MoPubAds._interstitialOnGpEndId);
                }
                // Unlocks the next level only when the current one is the highest reached. For
                // example, LevelLock 3 and Level 3 gives LevelLock 4, while replaying level 1
                // leaves it at 3.
                if (PlayerPrefs.GetInt("LevelLock") <= PlayerPrefs.GetInt("Level"))
                {
                    PlayerPrefs.SetInt("LevelLock", PlayerPrefs.GetInt("LevelLock") + 1);
                }
            }
        }
    }

    public void BtnPause()
    {
        MoPubAds.showAd(MoPubAds._interstitialOnSelectionId);
        PauseDialog.SetActive(true);
        GamePlay.SetActive(false);
        // A time scale of 0 also stalls the WaitForSeconds steps in Wait until the game resumes.
        Time.timeScale = 0f;
        FindObjectOfType<AudioListener>().enabled = false;
    }

    public void BtnResume()
    {
        PauseDialog.SetActive(false);
        GamePlay.SetActive(true);
        Time.timeScale = 1f;
        FindObjectOfType<AudioListener>().enabled = true;
    }

    public void BtnMenu()
    {
        SceneManager.LoadScene("Menu");
        // Finished is static and is not cleared by loading a scene, so it is reset here and in
        // BtnRestart and BtnNext.
        FinishLine.Finished = false;
        MoPubAds.showAd(MoPubAds._interstitialOnSelectionId);
    }

    public void BtnRestart()
    {
        Time.timeScale = 1f;
        FinishLine.Finished = false;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    public void BtnNext()
    {
        Time.timeScale = 1f;
        FinishLine.Finished = false;
        // Reloads the same scene, and Start then activates the level object for the increased
        // number.
        PlayerPrefs.SetInt("Level",PlayerPrefs.GetInt("Level")+1);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Ignored once the level is complete. Otherwise it disables car control, switches the camera
    /// to orbit, and lets Wait play out the crash.
    /// </summary>
    public void GameOverFnc()
    {
        if (!LCAD)
        {
            GameOver = true;
            GameObject.FindWithTag("Player").GetComponent<RCC_CarControllerV3>().enabled = false;
            GameObject.FindWithTag("MainCamera").GetComponent<RCC_Camera>().enabled = false;
            GameObject.FindWithTag("MainCamera").GetComponent<RCC_CameraOrbit>().enabled = true;
            StartCoroutine(Wait());
        }
    }

    public void BtnOk()
    {
        MissionDialog.SetActive(false);
        GamePlay.SetActive(true);
    }

    /// <summary>
    /// Waits 0.5 s of scaled time, then lights the fire object for the chosen car (same 1..3
    /// mapping as Car). After 1 s more it checks LCAD again, so a finish reached in the meantime
    /// suppresses the game-over dialog.
    /// </summary>
    IEnumerator Wait()
    {
        yield return new WaitForSeconds(0.5f);

        for (int i = 1; i <= 3; i++)
        {
            if (PlayerPrefs.GetInt("CarNum") == i)
            {
                Fire[i - 1].SetActive(true);
            }
        }
        
        yield return new WaitForSeconds(1f);
        
        if (!LCAD)
        {
            GamePlay.SetActive(false);
            GODialog.SetActive(true);
            if (!GOAD)
            {
                GOAD = true;
                if (AltAd)
                {
                    AltAd = false;
                    MoPubAds.showAd(MoPubAds._interstitialOnSelectionId);
                }
                else
                {
                    AltAd = true;
                    MoPubAds.showAd(MoPubAds._interstitialOnGpEndId);
                }
            }
        }
    }
}
