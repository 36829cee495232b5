/*
 * Runs level flow, the quit window and sound effects through one shared instance that other
 * scripts reach with GetInstance. The kept instance listens for active-scene changes, and when the
 * Preloading scene becomes active it loads the level for currLevel. Win and Lose play a sound and
 * show a message. NextLevel and ResetGame hide those messages, restore time and load a scene named
 * Level plus a number.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public AudioClip[] songs;
    public AudioClip[] click;
    public AudioClip[] hit;
    private int currentSong;

    /// <summary>
    /// NextLevel wraps past this back to 1, so with 4 the order runs 1, 2, 3, 4, 1.
    /// </summary>
    private int maxLevels = 4;

    public AudioSource music;
    public AudioSource sfxHit;
    public AudioSource sfxClick;
    public AudioSource sfxDead;
    public AudioSource sfxWin;

    public GameObject winMessage;
    public GameObject loseMessage;
    public GameObject quitMessage;

    /// <summary>
    /// Set by the first Awake and returned by GetInstance; it stays null until some GameManager has
    /// woken.
    /// </summary>
    private static GameManager self;
    private int currLevel;

    /// <summary>
    /// Only the first instance handles scene changes; a duplicate is destroyed.
    /// </summary>
    private void Awake()
    {
        if (self == null)
        {
            self = this;
            // Only the kept instance subscribes, so each scene change runs ChangedActiveScene
            // once.
            SceneManager.activeSceneChanged += ChangedActiveScene;
        }
        else
        {
            Destroy(this);
        }
    }
    private void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
        // The activeSelf check stops Escape from reopening an open window; timeScale 0 freezes
        // time-scaled updates until CloseQuitWindow, ResetGame or NextLevel restores it.
        if (Input.GetKeyDown("escape") && !quitMessage.activeSelf)
        {
            Time.timeScale = 0;
            OpenQuitWindow();
        }
    }

    public void QuitGame()
    {
        Debug.Log("Quitting Game!");
        Application.Quit();
    }

    public void OpenQuitWindow()
    {
        quitMessage.SetActive(true);
    }

    public void CloseQuitWindow()
    {
        quitMessage.SetActive(false);
        // Time stays frozen while a win or lose message still shows, so closing the quit window
        // does not resume a finished round.
        if (!loseMessage.activeSelf && !winMessage.activeSelf)
        {
            Time.timeScale = 1;
        }
    }

    public void ResetGame() //reloads the current level
    {
        winMessage.SetActive(false);
        loseMessage.SetActive(false);
        Time.timeScale = 1;
        // Scene names are built from the number, so currLevel 2 loads Level2.
        SceneManager.LoadScene("Level" + currLevel);
    }

    public void NextLevel()
    {
        winMessage.SetActive(false);
        Time.timeScale = 1;
        // With maxLevels 4, currLevel 4 becomes 5, passes the bound and wraps to 1, loading
        // Level1.
        currLevel++;
        if (currLevel > maxLevels)
        {
            currLevel = 1;
        }
        SceneManager.LoadScene("Level" + currLevel);
    }

    public void Win()
    {
        Debug.Log("You win!");
        PlayWin();
        winMessage.SetActive(true);
    }

    public void Lose()
    {
        Debug.Log("You died!");
        PlayDead();
        loseMessage.SetActive(true);
    }

    public void PlayWin()
    {
        sfxWin.Play();
    }

    public void PlayHit()
    {
        // Integer Random.Range excludes its upper bound, so the index runs from 0 to hit.Length -
        // 1; the clip is swapped before Play so hits can vary.
        int rand = Random.Range(0, hit.Length);
        sfxHit.clip = hit[rand];
        sfxHit.Play();
    }

    public void PlayClick()
    {
        int rand = Random.Range(0, click.Length);
        sfxClick.clip = click[rand];
        sfxClick.Play();
    }

    public void PlayDead()
    {
        sfxDead.Play();
    }

    void ChangedActiveScene(Scene current, Scene next)
    {
        if (SceneManager.GetActiveScene().name == "Preloading")
        {
            // currLevel stays 0 until NextLevel runs, so a first pass through Preloading loads
            // Level0.
            SceneManager.LoadScene("Level" + currLevel);
        }
    }

    public static GameManager GetInstance()
    {
        return self;
    }

}
