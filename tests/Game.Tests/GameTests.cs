/*
 * The game is driven through the stub engine the way the example program does it:
 * Program.Preloading and Program.Level build scenes, Engine.Frame steps time, and collision and
 * trigger handlers are called directly. The static field builds the one GameManager before the
 * first test. The constructor then resets the game, closes the quit window and builds a fresh
 * level, in that order, because a reset is expected to reload the scene and would drop a level
 * built before it. Time.timeScale, the active scene and the live objects are static, so a change
 * to them carries over into later tests.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// One class, so the tests run one at a time and share one GameManager, as the game does.
public class GameTests
{
    static readonly GameManager gm = Program.Preloading();
    readonly Player player;

    public GameTests()
    {
        gm.ResetGame();
        gm.CloseQuitWindow();
        player = Program.Level();
    }

    static string Active() => SceneManager.GetActiveScene().name;
    static bool Lost() => gm.loseMessage.activeSelf;
    static bool Alive(Component c) => GameObject.live.Contains(c.gameObject);

    [Fact]
    public void FolderSwitchesOnTimerAndHoldsWhilePaused()
    {
        // Level already ran one zero-second frame. After one second the folder is deadly. The
        // second second reaches switchTime 2 and turns it harmless and blue. At time scale 0 the
        // five-second frame has a deltaTime of 0, so nothing changes. Another 2.5 seconds bring
        // the total to 4.5, and the folder is deadly and red again.
        CorruptedFolder f = Program.Tagged("Corrupted").GetComponent<CorruptedFolder>();
        SpriteRenderer sr = f.GetComponent<SpriteRenderer>();
        Engine.Frame(1);
        Assert.True(f.isDeadly());
        Engine.Frame(1);
        Assert.False(f.isDeadly());
        Assert.Same(f.blue, sr.sprite);
        Time.timeScale = 0;
        Engine.Frame(5);
        Assert.False(f.isDeadly());
        Time.timeScale = 1;
        Engine.Frame(2.5f);
        Assert.True(f.isDeadly());
        Assert.Same(f.red, sr.sprite);
    }

    [Fact]
    public void DdolObjectOutlivesSceneLoad()
    {
        var kept = new GameObject("Kept");
        kept.AddComponent<DDOL>();
        // The object with DDOL must survive the load, while the player, which has no DDOL, is
        // removed.
        SceneManager.LoadScene("Level1");
        Assert.Contains(kept, GameObject.live);
        Assert.False(Alive(player));
    }

    [Fact]
    public void SecondGameManagerIsDestroyed()
    {
        var go = new GameObject("GameManager");
        // Awake runs inside AddComponent, so the duplicate must already be gone when AddComponent
        // returns.
        go.AddComponent<GameManager>();
        Assert.Null(go.GetComponent<GameManager>());
        Assert.Same(gm, GameManager.GetInstance());
    }

    [Fact]
    public void PreloadingLoadsCurrentLevel()
    {
        string level = Active();
        // A load of Preloading is expected to end back on the current level, while any other name
        // loads as given.
        SceneManager.LoadScene("Preloading");
        Assert.Equal(level, Active());
        SceneManager.LoadScene("Menu");
        Assert.Equal("Menu", Active());
    }

    [Fact]
    public void EscapePausesAndCloseResumesUnlessLost()
    {
        Engine.Frame(0.1f, "escape");
        Assert.True(gm.quitMessage.activeSelf);
        Assert.Equal(0, Time.timeScale);
        gm.CloseQuitWindow();
        Assert.False(gm.quitMessage.activeSelf);
        Assert.Equal(1, Time.timeScale);
        gm.Lose();
        Engine.Frame(0.1f, "escape");
        gm.CloseQuitWindow();
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void QuitGameQuits()
    {
        gm.QuitGame();
        Assert.True(Application.quitting);
    }

    [Fact]
    public void WinThenNextLevelResumesAndWraps()
    {
        // This is cleared first because the stub's Play only ever sets isPlaying, and the shared
        // GameManager may have played this sound in an earlier test.
        gm.sfxWin.isPlaying = false;
        gm.Win();
        Assert.True(gm.sfxWin.isPlaying);
        Assert.True(gm.winMessage.activeSelf);
        // While the win message is shown, closing the quit window keeps the game paused until
        // NextLevel is called.
        Engine.Frame(0.1f, "escape");
        gm.CloseQuitWindow();
        Assert.Equal(0, Time.timeScale);
        gm.NextLevel();
        Assert.False(gm.winMessage.activeSelf);
        Assert.Equal(1, Time.timeScale);
        // The starting level depends on earlier tests, so up to four steps walk forward to Level4.
        // The step after that must wrap around to Level1.
        for (int i = 0; i < 4 && Active() != "Level4"; i++)
        {
            gm.NextLevel();
        }
        Assert.Equal("Level4", Active());
        gm.NextLevel();
        Assert.Equal("Level1", Active());
    }

    [Fact]
    public void LoseThenResetReloadsLevel()
    {
        gm.sfxDead.isPlaying = false;
        gm.Win();
        gm.Lose();
        Assert.True(gm.sfxDead.isPlaying);
        Assert.True(Lost());
        Engine.Frame(0.1f, "escape");
        string level = Active();
        gm.ResetGame();
        Assert.False(Lost() || gm.winMessage.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(level, Active());
        Assert.False(Alive(player));
    }

    [Fact]
    public void HitAndClickPlayOneOfTheirClips()
    {
        gm.PlayHit();
        Assert.Contains(gm.sfxHit.clip, gm.hit);
        Assert.True(gm.sfxHit.isPlaying);
        gm.PlayClick();
        Assert.Contains(gm.sfxClick.clip, gm.click);
        Assert.True(gm.sfxClick.isPlaying);
    }

    [Fact]
    public void WallsPushBackAndOppositeWallsCrush()
    {
        Rigidbody2D rb = player.GetComponent<Rigidbody2D>();
        // With mass 1, each impulse adds one unit. The left wall gives an x velocity of 1, and
        // after the exit the right wall brings it back to 0.
        Program.Touch(player, "LeftWall");
        Assert.Equal(1, rb.velocity.x);
        player.OnCollisionExit2D(new Collision2D(Program.Tagged("LeftWall")));
        Program.Touch(player, "RightWall");
        Assert.Equal(0, rb.velocity.x);
        // In a window that isn't bouncy, the bottom and top walls together leave no net vertical
        // velocity and cause no loss. The left wall, touched while the right wall is still in
        // contact, crushes the player.
        Program.Touch(player, "BottomWall");
        Program.Touch(player, "TopWall");
        Assert.Equal(0, rb.velocity.y);
        Assert.False(Lost());
        Program.Touch(player, "LeftWall");
        Assert.True(Lost());
        Assert.False(Alive(player));

        Player bouncing = Program.Level();
        // A bouncy bottom pushes the player up by 1, and touching the top wall then removes the
        // player.
        bouncing.window.bouncy = true;
        Program.Touch(bouncing, "BottomWall");
        Assert.Equal(1, bouncing.GetComponent<Rigidbody2D>().velocity.y);
        Program.Touch(bouncing, "TopWall");
        Assert.False(Alive(bouncing));
    }

    [Fact]
    public void DeadlyFolderKillsOnceHarmlessOneMarksItsSide()
    {
        Program.Touch(player, "Corrupted");
        Assert.True(Lost());
        Assert.False(Alive(player));

        gm.ResetGame();
        Player p = Program.Level();
        Program.Touch(p, "LeftWall");
        var log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        Program.Touch(p, "Corrupted");
        Console.SetOut(stdout);
        // Console output is captured only around the touch. Exactly one line may read You died!,
        // so the death is reported once.
        Assert.Single(log.ToString().Split('\n'), line => line.Trim() == "You died!");

        gm.ResetGame();
        p = Program.Level();
        // Two seconds make the folder harmless. It sits at x 3, to the right of the player at 0,
        // and counts as a right-side contact, so touching the left wall then crushes the player.
        Engine.Frame(2);
        Program.Touch(p, "Corrupted");
        Assert.False(Lost());
        Program.Touch(p, "LeftWall");
        Assert.True(Lost());
    }

    [Fact]
    public void ObjectsMarkTheirSideAndCrush()
    {
        player.transform.position = new Vector3(5, 5);
        new GameObject("Object", "Object").transform.position = new Vector3(5.5f, 3);
        // Relative to the player, the object lies 0.5 to the right and 2 below, so it counts as
        // below. After the exit, the top wall alone is safe, but touching the object again while
        // the top wall is in contact crushes the player.
        Program.Touch(player, "Object");
        player.OnCollisionExit2D(new Collision2D(Program.Tagged("Object")));
        Program.Touch(player, "TopWall");
        Assert.False(Lost());
        Program.Touch(player, "Object");
        Assert.True(Lost());
        Assert.False(Alive(player));

        Player p = Program.Level();
        Program.Touch(p, "RightWall");
        new GameObject("Object", "Object").transform.position = new Vector3(-2, 1);
        // Tagged returns this newer object. At (-2, 1) it lies to the left of the player while the
        // right wall is touched.
        Program.Touch(p, "Object");
        Assert.False(Alive(p));
    }

    [Fact]
    public void FallingBelowScreenLoses()
    {
        // A single Update that sees the player at y -11 is enough to lose.
        player.transform.position = new Vector3(0, -11);
        Engine.Frame(0.1f);
        Assert.True(Lost());
        Assert.False(Alive(player));
    }

    [Fact]
    public void RecycleBinWins()
    {
        player.OnTriggerEnter2D(Program.Tagged("RecycleBin").GetComponent<Collider2D>());
        Assert.True(gm.winMessage.activeSelf);
        Assert.False(Alive(player));
    }
}
