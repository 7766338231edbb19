/*
 * Runs the game end to end as xUnit facts. Each test starts it through the Scene helpers (launch,
 * relaunch, play), drives it with taps, key presses and Engine.Run for a span of engine seconds,
 * then checks Game.state, the board rows, PlayerPrefs and named scene objects. PlayerPrefs set
 * before relaunch carry into the next launch, which is how the saved best score, theme and sound
 * are checked. toEndMenu chains play, the continue offer and its refusal, so every end-menu test
 * reaches Game.States.end the same way.
 */
using System.IO;
using System.Linq;
using admob;
using UnityEngine;
using Xunit;
using static Scene;

/// <summary>
/// One test a job of the game, driven through the scene as the start runs it.
/// </summary>
public class JobTests
{
    [Fact]
    public void LaunchRunsTheHowToFirstThenTheMainMenuWithWhatWasSaved()
    {
        Game game = launch(firstLaunch: true);
        Assert.Equal(Game.States.help, Game.state);
        // Sixteen tiles match the how-to board's four rows of four, as seen in the board strings
        // below.
        Assert.Equal(16, tiles().Length);
        // Five fixed scores fill the ranking before any game has been saved.
        Assert.Equal(new[] { 5000, 3000, 2000, 1000, 500 }, ranking());

        PlayerPrefs.SetInt("best", 1234);
        PlayerPrefs.SetInt("theme", 1);
        PlayerPrefs.SetInt("sound", 0);
        game = relaunch();
        Assert.Equal(Game.States.mainMenu, Game.state);
        Assert.Equal("1234", Gui.instance.mainMenu.transform.Find("bestScore").GetComponent<TextMesh>().text);
        // Theme 1's background colour is pixel (0, 0) of the themeCol_1 texture.
        Assert.Equal((Resources.Load("themeCol_1") as Texture2D).GetPixel(0, 0), Camera.main.backgroundColor);
        Assert.False(Sound.isSounded);
    }

    [Fact]
    public void HowToClearsTheCircledTilesRunThenShowsTheMainMenu()
    {
        launch(firstLaunch: true);
        Engine.Run(3f);
        // Each string is one board row; a '.' marks a place without a tile, as in the fresh-board
        // check below.
        Assert.Equal(new[] { "-|-|", "|-|-", "||-|", "-|-|" }, board());
        tap("helpCir");
        Engine.Run(1f);
        Assert.Equal(new[] { "-.-|", "|||-", "|--|", "-|-|" }, board());
        Engine.Run(2f);
        Assert.Equal(Game.States.mainMenu, Game.state);
        Assert.True(Gui.instance.mainMenu.activeSelf);
        Assert.Empty(tiles());
    }

    [Fact]
    public void PlayLaysFourRowsInColumnsOneToFourWithScoreZero()
    {
        Game game = play();
        Assert.Equal(Game.States.playing, Game.state);
        Assert.False(Gui.instance.mainMenu.activeSelf);
        Assert.Equal(0, game.passNo);
        string[] rows = board();
        Assert.Equal(4, rows.Length);
        Assert.All(rows, row => Assert.DoesNotContain('.', row));
    }

    [Fact]
    public void TapClearsTheRunCascadesAddsARowAndRecentres()
    {
        Game game = play();
        lay("|||-", "---|", "-|-|");
        tap(4, 0);
        Engine.Run(1f);
        Assert.Equal(3, game.passNo);
        // The tapped tile stays and its partner goes; the tile above falls into the gap and lines
        // up four horizontals in row 1, which clear by themselves for 1 + 2 + 3 + 4.
        Engine.Run(3.5f);
        // 3 from the tapped run plus 10 from the cascade gives 13.
        Assert.Equal(13, game.passNo);
        string[] rows = board();
        Assert.Equal(new[] { "|||.", "-|-|" }, rows.Take(2));
        Assert.Equal(3, rows.Length);
        Assert.DoesNotContain('.', rows[2]);
        // Half of localScale/100 added to the position gives the board's centre; within 0.05 of
        // the origin on both axes means it was recentred once the row count changed.
        Vector3 centre = game.tilesBc.position + game.tilesBc.localScale / 200f;
        Assert.InRange(centre.x, -0.05f, 0.05f);
        Assert.InRange(centre.y, -0.05f, 0.05f);
    }

    [Fact]
    public void WarningsShowWhenTheStackReachesTheRowBelowTheEndLine()
    {
        Game game = play();
        lay(stack(10));
        tap(1, 0);
        Engine.Run(3f);
        Assert.Equal(Game.States.playing, Game.state);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("warn"));
        Assert.Null(GameObject.Find("noContinus"));
    }

    [Fact]
    public void PropsFillAreBoughtAndUsed()
    {
        Game game = play();
        lay("|-|-", "-|-|");
        tap(1, 0);
        Engine.Run(2f);
        // One clear fills prop 0's bar to 0.2, compared to three decimal places.
        Assert.Equal(0.2f, prop(0).getBc_h(), 3);

        game.setPassNo(350);
        tap("score");
        Engine.Run(1.5f);
        Assert.True(prop(0).isok);
        // 350 falls to 50, so prop 0 cost 300; the second tap cannot buy prop 1 with the 50 left,
        // so the score stays.
        Assert.Equal(50, game.passNo);
        tap("score");
        Engine.Run(1.5f);
        Assert.False(prop(1).isok);
        Assert.Equal(50, game.passNo);

        // Prop 0 turns the next tapped tile and adds no row.
        lay("|-|-", "-|-|");
        tap(game.props.GetChild(0));
        tap(2, 0);
        Engine.Run(3f);
        Assert.Equal(new[] { "|-|-", "---|" }, board());
        Assert.False(prop(0).isok);

        // Prop 1 removes four random tiles.
        prop(1).okAn();
        tap(game.props.GetChild(1));
        Engine.Run(3f);
        // The two rows left above held 8 tiles, and 8 minus 4 leaves 4.
        Assert.Equal(4, tiles().Length);

        // Prop 2 clears the tapped row and the rows beside it.
        lay("|-|-", "-|-|", "|-|-", "-|-|", "|-|-");
        prop(2).okAn();
        Engine.Run(0.5f);
        tap(game.props.GetChild(2));
        tap(2, 2);
        Engine.Run(3f);
        // Tapping row 2 of five clears rows 1 to 3, so two rows remain.
        Assert.Equal(new[] { "|-|-", "|-|-" }, board());
    }

    [Fact]
    public void GameOverOffersAContinueThenEndsAndSavesTheScore()
    {
        Game game = play();
        game.setPassNo(2500);
        toContinueOffer();
        Assert.NotNull(GameObject.Find("noContinus"));
        // Nobody answers: the count runs out and the game ends.
        Engine.Run(5.5f);
        Assert.Equal(Game.States.playing, Game.state);
        Engine.Run(1f);
        Assert.Equal(Game.States.end, Game.state);
        Assert.NotNull(GameObject.Find("newScore"));
        Engine.Run(2.5f);
        // The path through toContinueOffer scores one point, so 2500 ends as 2501, just as 600
        // becomes 601 in the redo test.
        Assert.Equal("2501", text("score"));
        Assert.Equal("2501", text("best"));
        Assert.Equal("great", text("rate"));
        Assert.Equal(2501, PlayerPrefs.GetInt("best"));
        // 2501 goes in between 3000 and 2000 and pushes 500 off the end.
        Assert.Equal(new[] { 5000, 3000, 2501, 2000, 1000 }, ranking());
    }

    [Fact]
    public void WatchingTheVideoShowsAQuoteAndPlayGoesOn()
    {
        Game game = play();
        toContinueOffer();
        tap("rec");
        Engine.Run(2.5f);
        Assert.Equal("Every line you clear makes room for the next one.", game.cav.Find("pauseMask/Text").GetComponent<UnityEngine.UI.Text>().text);
        Engine.Run(4f);
        Assert.Equal(Game.States.playing, Game.state);
        // Input is back on the playing layer, so the tile tap below is taken.
        Assert.Equal(LayerMask.GetMask("playing"), InputManager.layerMask);
        tap(2, 0);
        Engine.Run(0.5f);
        Assert.Equal(2, game.passNo);
    }

    static Game toEndMenu(Game game = null)
    {
        game = game ?? play();
        toContinueOffer();
        tap("noContinus");
        Engine.Run(3f);
        Assert.Equal(Game.States.end, Game.state);
        return game;
    }

    [Fact]
    public void EndMenuRedoStartsANewGameEachTime()
    {
        Game game = play();
        game.setPassNo(600);
        toEndMenu(game);
        Vector3 redo = GameObject.Find("redo").transform.position;
        // Kept to compare with the second end menu, which must place redo in the same spot.
        Assert.Equal(-4f, redo.y, 3);
        tap("redo");
        Engine.Run(4f);
        Assert.Equal(Game.States.playing, Game.state);
        Assert.Equal(0, game.passNo);
        Assert.Equal("0", game.passNo_label.text);
        Assert.False(game.endBc.activeSelf);

        toContinueOffer();
        tap("noContinus");
        Engine.Run(3f);
        Assert.Equal(redo, GameObject.Find("redo").transform.position);
        // The new game started from 0, so one point shows as 1, while best keeps 601 from the
        // first game.
        Assert.Equal("1", text("score"));
        Assert.Equal(601, PlayerPrefs.GetInt("best"));
        tap("redo");
        Engine.Run(4f);
        Assert.Equal(Game.States.playing, Game.state);
    }

    [Fact]
    public void EndMenuBuyIsRefusedByTheStoreAndAPaidAnswerContinues()
    {
        Game game = toEndMenu();
        tap("buy");
        Engine.Run(1f);
        // Store.Buy answers "0" through PlayerPrefs "buy", so input unlocks and the end menu
        // stays.
        Assert.False(InputManager.isLocked());
        Assert.Equal(Game.States.end, Game.state);

        game.isBuy = true;
        // Stands in for a paid answer from the store; the game picks it up within the 5 seconds
        // run next.
        PlayerPrefs.SetString("buy", "1");
        Engine.Run(5f);
        Assert.Equal(Game.States.playing, Game.state);
        Assert.False(game.endBc.activeSelf);
        tap(2, 0);
        Engine.Run(0.5f);
        Assert.Equal(2, game.passNo);
    }

    [Fact]
    public void EndMenuShareTakesTheScreenshotAndPlayGoesOn()
    {
        Game game = toEndMenu();
        tap("share");
        Engine.Run(5f);
        // Share.ShareImage marks "shared" only when the screenshot file exists, so play going on
        // also needs the file written first.
        Assert.True(File.Exists(game.shot_path));
        Assert.Equal(Game.States.playing, Game.state);
    }

    [Fact]
    public void ScreenshotsSaveTheCentreHalfAndKeyTTheScreen()
    {
        Game game = toEndMenu();
        game.ScreenShot();
        Engine.Run(0.5f);
        byte[] png = File.ReadAllBytes(game.shot_path);
        // A PNG's width and height are big-endian at bytes 16-19 and 20-23; the low two bytes give
        // 540 and 960, half of the 1080 by 1920 screen.
        Assert.Equal(540, png[18] * 256 + png[19]);
        Assert.Equal(960, png[22] * 256 + png[23]);
        // The T key saves shot.png into persistentDataPath.
        Engine.Press(KeyCode.T);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "shot.png")));
    }

    [Fact]
    public void SoundButtonTurnsSoundOffAndALaterLaunchRemembers()
    {
        launch();
        tap("sound");
        Assert.False(Sound.isSounded);
        // The default of 1 tells a saved 0 apart from a missing key.
        Assert.Equal(0, PlayerPrefs.GetInt("music", 1));
        relaunch();
        Assert.False(Sound.isSounded);
        tap("sound");
        Assert.True(Sound.isSounded);
    }

    [Fact]
    public void WatchedVideoAppliesAndSavesTheColourItemsTheme()
    {
        Game game = launch();
        // The Advertisement stub finishes at once, so the theme and video_1 are saved before the
        // next line.
        game.showVideoAd(0);
        Assert.Equal(1, PlayerPrefs.GetInt("theme"));
        Assert.Equal(1, PlayerPrefs.GetInt("video_1"));
        // The colour item of theme 1 is pixel (3, 0) of themeCol_1.
        Assert.Equal((Resources.Load("themeCol_1") as Texture2D).GetPixel(3, 0), Game.recCol[1]);
    }

    [Fact]
    public void InterstitialsShowOnEveryThirdLevel()
    {
        Game game = launch();
        Assert.True(Admob.Instance().isInterstitialReady());
        Game.setLevelNo(4);
        // 4 is not a multiple of 3, so no interstitial is shown and it stays ready.
        game.showAd();
        Assert.True(Admob.Instance().isInterstitialReady());
        Game.setLevelNo(3);
        // Level 3 shows the interstitial, which clears ready until the 5.5 seconds below have
        // passed.
        game.showAd();
        Assert.False(Admob.Instance().isInterstitialReady());
        Engine.Run(5.5f);
        Assert.True(Admob.Instance().isInterstitialReady());
    }

    [Fact]
    public void LevelsOpenOneAtATimeThenModeOneAndResetKeepsTheHowToAway()
    {
        Game game = launch();
        Game.setLevelNo(5);
        Game.addLevelNo();
        Assert.Equal(6, Game.getLevelNo());
        Game.setOpenNo(6);
        game.setNext();
        // With levelNo 6 and openNo 6, setNext opens 7; a second call leaves it at 7.
        Assert.Equal(7, Game.getOpenNo());
        game.setNext();
        Assert.Equal(7, Game.getOpenNo());
        Game.setLevelNo(44);
        Game.setOpenNo(44);
        Assert.False(Game.isOpenMode());
        game.setNext();
        // At 44, setNext leaves openNo at 44 and turns on open mode 1 instead.
        Assert.True(Game.isOpenMode(1));
        Assert.Equal(44, Game.getOpenNo());

        game.reset();
        Assert.Equal(1, Game.getLevelNo());
        relaunch();
        // reset puts the level back to 1, yet the next launch skips the how-to and opens the main
        // menu.
        Assert.Equal(Game.States.mainMenu, Game.state);
    }

    [Fact]
    public void TimeCountEndsTheGameAtZero()
    {
        Game game = play();
        game.time_a = 1;
        // With time_a at 1, the first count leaves play running and the second reaches zero, ends
        // the game and empties the time bar.
        game.timeCount();
        Assert.Equal(Game.States.playing, Game.state);
        game.timeCount();
        Assert.Equal(Game.States.end, Game.state);
        Assert.Equal(0f, game.time_bar.transform.localScale.x);
    }
}
