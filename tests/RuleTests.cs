/*
 * Checks the game's rules through its own calls. Each test starts a new scene through Scene with
 * fresh PlayerPrefs and Random seeded with 7. It sets a board with lay, then taps or calls Game
 * methods and lets time pass with Engine.Run. It then checks board(), passNo, rankNo or the saved
 * scores.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Scene;

/// <summary>
/// The rules the jobs rest on, reached through the game's own calls.
/// </summary>
public class RuleTests
{
    [Fact]
    public void NewRowsAvoidAFourthVerticalAndFourHorizontalsAndHoldAVertical()
    {
        play();
        // Columns 2 to 4 hold three verticals in rows 0 to 2, so they must take horizontals; four
        // horizontals are not allowed, so column 1 turns vertical whatever Random gives it.
        for (int i = 0; i < 4; i++)
        {
            lay("||||", "||||", "||||");
            tap(1, 0);
            Engine.Run(3f);
            // board() lists the top row first, so Last() is row 0.
            Assert.Equal("|---", board().Last());
        }

        // Every column is forced horizontal: one tile still turns vertical.
        lay("----", "||||", "||||", "||||");
        tap(1, 3);
        Engine.Run(3f);
        Assert.Equal(1, board().Last().Count(ch => ch == '|'));
    }

    [Fact]
    public void ConnectedTilesAreTheStraightRunOfTheTilesType()
    {
        Game game = play();
        lay("-|..", "--|-");
        // Row 0 reads "--|-". Tile (1,0) joins its horizontal neighbour at column 2 for a run of
        // two. Tile (2,1) is vertical and has a horizontal below it, so it stands alone.
        Assert.Equal(2, game.getConnectTiles(tile(1, 0).gameObject).Count);
        Assert.Single(game.getConnectTiles(tile(2, 1).gameObject));
    }

    [Fact]
    public void RunsOfFourOrMoreClearIncludingOneReachingTheRowsEnd()
    {
        Game game = play();
        lay("----", "|-|-", "|---", "|-|-", "|-|-");
        // The top row holds four horizontals and column 1 holds four verticals in rows 0 to 3.
        // Both clear, while the run of three horizontals in row 2 stays.
        game.nextPopTile(0, false);
        Engine.Run(3f);
        Assert.Equal(new[] { ".-|-", ".---", ".-|-", ".-|-" }, board());
        // Eight tiles cleared in one pass score 1+2+...+8 = 36.
        Assert.Equal(36, game.passNo);
    }

    [Fact]
    public void BonusWhenEveryPropIsReady()
    {
        Game game = play();
        for (int i = 0; i < 3; i++)
        {
            prop(i).okAn();
        }
        Engine.Run(0.5f);
        lay("|||-", "---|", "-|-|");
        // Column 4 is vertical in rows 0 and 1, so the tap clears those two tiles.
        tap(4, 0);
        Engine.Run(4.5f);
        // 1 + 2 for the tap, 1 + 2 + 3 + 4 for the run of four and 20 for the bonus.
        Assert.Equal(33, game.passNo);
    }

    [Fact]
    public void TilesFallAsManyRowsAsWereClearedBelowThemUpToAGap()
    {
        Game game = play();
        lay(".-..", "....", "|--|", "-||-", "||-|", "-||-");
        // Column 2 is vertical in rows 0 to 2, so three tiles clear and score 1+2+3 = 6. The tile
        // above the empty row keeps its place.
        tap(2, 0);
        Engine.Run(3f);
        Assert.Equal(6, game.passNo);
        Assert.Equal(new[] { ".-..", "....", "|.-|", "-.|-", "|--|", "-||-" }, board().Take(6));
    }

    [Fact]
    public void RankingNeedsAStrictlyHigherScoreAndRatesAreStrict()
    {
        Game game = launch();
        game.setPassNo(3000);
        game.saveBest();
        // An equal score goes below the stored 3000, so it ranks third.
        Assert.Equal(3, game.rankNo);
        Assert.Equal(new[] { 5000, 3000, 3000, 2000, 1000 }, ranking());
        Assert.Equal(3000, PlayerPrefs.GetInt("best"));
        // 900 is below the fifth score of 1000, so it gets no rank and best stays at 3000.
        game.setPassNo(900);
        game.saveBest();
        Assert.Equal(-1, game.rankNo);
        Assert.Equal(3000, PlayerPrefs.GetInt("best"));

        game.setPassNo(5000);
        Assert.Equal("genius", game.getRate());
        // The rate only rises once the score passes 5000.
        game.setPassNo(5001);
        Assert.Equal("Martian", game.getRate());
        game.setPassNo(500);
        Assert.Equal("play up", game.getRate());
    }

    [Fact]
    public void SayingsComeInTurnAndStartOverAfterTheLastPair()
    {
        Game game = launch();
        string[] lines = (Resources.Load("emoji_e") as TextAsset).text.Split('\n');
        UnityEngine.UI.Text say = game.cav.Find("pauseMask/Text").GetComponent<UnityEngine.UI.Text>();
        UnityEngine.UI.Text source = game.cav.Find("pauseMask/Text1").GetComponent<UnityEngine.UI.Text>();
        // There are lines.Length/2 + 1 calls, so the last one wraps back to the first pair.
        for (int i = 0; i <= lines.Length / 2; i++)
        {
            game.showEmoji();
            int pair = i % (lines.Length / 2);
            Assert.Equal(lines[pair * 2], say.text);
            Assert.Equal("--" + lines[pair * 2 + 1] + "--", source.text);
        }
    }
}
