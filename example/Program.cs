// Starts the game here: plays the engine's part, building in code what the scenes hold.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    static void Main()
    {
        SceneManager.activeSceneChanged += (previous, next) => Console.WriteLine("Scene: " + next.name);
        // This must run before anything else, because Press and Frames find the GameManager
        // through GetInstance.
        GameManager gm = Preloading();
        Player player = Level();
        // No OnCollisionExit2D is sent between these two touches, so the left wall is still in
        // contact when the right one is touched.
        Touch(player, "LeftWall");
        Touch(player, "RightWall");
        // The tests expect ResetGame to reload the active level, which drops the old player, so
        // the level is built again next.
        Press(gm.ResetGame);

        player = Level();
        Frames();
        player.OnTriggerEnter2D(Tagged("RecycleBin").GetComponent<Collider2D>());
        Press(gm.NextLevel);

        Level();
        // The escape key counts only during this frame. The tests expect it to open the quit
        // window and set the time scale to 0.
        Frames("escape");
        Press(gm.CloseQuitWindow);
        Frames();
        Press(gm.QuitGame);
        Console.WriteLine("Application quit: " + Application.quitting);
    }

    // The Preloading scene: the GameManager and the messages, kept across loads.
    public static GameManager Preloading()
    {
        var go = new GameObject("GameManager");
        go.AddComponent<DDOL>();
        GameManager gm = go.AddComponent<GameManager>();
        // Five AudioSources share this object, and GetComponent would return only the first, so
        // each one is assigned by hand.
        gm.music = go.AddComponent<AudioSource>();
        gm.sfxHit = go.AddComponent<AudioSource>();
        gm.sfxClick = go.AddComponent<AudioSource>();
        gm.sfxDead = go.AddComponent<AudioSource>();
        gm.sfxWin = go.AddComponent<AudioSource>();
        gm.hit = new[] { new AudioClip(), new AudioClip() };
        gm.click = new[] { new AudioClip(), new AudioClip() };
        gm.winMessage = new GameObject("WinMessage");
        gm.loseMessage = new GameObject("LoseMessage");
        gm.quitMessage = new GameObject("QuitMessage");
        foreach (GameObject message in new[] { gm.winMessage, gm.loseMessage, gm.quitMessage })
        {
            // Each message is hidden at the start and marked as kept, so a scene load leaves it in
            // the live list.
            message.SetActive(false);
            GameObject.DontDestroyOnLoad(message);
        }
        SceneManager.LoadScene("Preloading");
        return gm;
    }

    // A level scene: the player in its window, the walls, a corrupted folder and the recycle bin.
    public static Player Level()
    {
        var go = new GameObject("Player");
        // These two are added before Player so that both exist when the Player's Awake runs inside
        // AddComponent.
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<SpriteRenderer>();
        Player player = go.AddComponent<Player>();
        player.window = new GameObject("Window").AddComponent<Window>();
        foreach (string wall in new[] { "LeftWall", "RightWall", "TopWall", "BottomWall" })
        {
            // Each wall's name is also its tag, which Touch and Tagged search by.
            new GameObject(wall, wall);
        }
        var folder = new GameObject("CorruptedFolder", "Corrupted");
        folder.transform.position = new Vector3(3, 2);
        folder.AddComponent<SpriteRenderer>();
        CorruptedFolder corrupted = folder.AddComponent<CorruptedFolder>();
        corrupted.red = new Sprite();
        corrupted.blue = new Sprite();
        corrupted.switchTime = 2;
        corrupted.offset = 0.5f;
        new GameObject("RecycleBin", "RecycleBin").AddComponent<Collider2D>();
        // A zero-second frame runs Start on each new component and one Update on every active
        // object, without advancing any timer.
        Engine.Frame(0);
        return player;
    }

    /// <summary>
    /// FindLast returns the newest object with the tag, so after a second Level with no scene load
    /// in between, the newer walls are found. It returns null if nothing matches.
    /// </summary>
    public static GameObject Tagged(string tag) => GameObject.live.FindLast(go => go.tag == tag);

    public static void Touch(Player player, string tag) => player.OnCollisionEnter2D(new Collision2D(Tagged(tag)));

    static void Frames(string key = null)
    {
        Engine.Frame(0.5f, key);
        Console.WriteLine("Time scale: " + Time.timeScale + ", quit window open: " + GameManager.GetInstance().quitMessage.activeSelf);
    }

    static void Press(Action button)
    {
        GameManager.GetInstance().PlayClick();
        button();
    }
}
