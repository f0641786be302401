using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules that the jobs rest on: drawing, paths, lines, the score and the high score.
/// </summary>
public class RuleTests
{
    public RuleTests()
    {
        // Each test starts from empty PlayerPrefs, so no saved game leaks in from another test.
        PlayerPrefs.DeleteAll();
    }

    [Fact]
    public void EasyNeverDrawsColoursSixAndSeven()
    {
        Game game = new Game();
        // Draws are random, so twenty games make a stray 6 or 7 unlikely to go unseen.
        for (int round = 0; round < 20; round++)
        {
            game.Click("StartBtn");
            Assert.DoesNotContain(game.Board(), ball => ball == 6 || ball == 7);
            Assert.DoesNotContain(PlayerPrefs.GetString("NextBalls"), ball => ball == '6' || ball == '7');
            game.Click("NewGame");
        }
    }

    [Fact]
    public void APathGoesAroundBallsAndNeverThroughThem()
    {
        // Column 1 walled but for its last row: the way from 0 to 2 goes down, across and up.
        Saved.Board("0:1 1:2 10:3 19:2 28:3 37:2 46:3 55:2 64:3");
        Game game = new Game();
        game.Click("0");
        game.Click("2");
        Assert.Equal(1, game.Board()[2]);

        // Ball 73 closes the last gap, so no path exists and the ball stays at 0.
        Saved.Board("0:1 1:2 10:3 19:2 28:3 37:2 46:3 55:2 64:3 73:2");
        game = new Game();
        game.Click("0");
        game.Click("2");
        Assert.Equal(1, game.Board()[0]);
        Assert.Equal(0, game.Board()[2]);
        Assert.Equal('1', PlayerPrefs.GetString("BallsPos")[0]);
    }

    [Fact]
    public void DoubleClickMovesOnlyToACellWhosePathWasFound()
    {
        // Cell 80 is walled in by 71 and 79; 40 is reachable.
        PlayerPrefs.SetInt("DoubleClickr", 1);
        Saved.Board("0:1 71:2 79:3");
        Game game = new Game();

        // Choose 0 and click 80 twice, which gives no path and no move. Then 40, 80, 40: the 80 in
        // between breaks the pair, so 40 is only marked.
        foreach (string cell in new[] { "0", "80", "80", "40", "80", "40" })
            game.Click(cell);
        Assert.Equal(1, game.Board()[0]);
        Assert.Equal('1', PlayerPrefs.GetString("BallsPos")[0]);
        Assert.Equal("CursorBlue", game.Main.PosTFM.GetChild(40).GetComponent<Image>().sprite.name);

        game.Click("40");
        Assert.Equal(1, game.Board()[40]);
        Assert.Equal('1', PlayerPrefs.GetString("BallsPos")[40]);
    }

    /// <summary>
    /// In each case the mover completes five. Colour 8 counts as any colour, and colour 5 breaks
    /// the line.
    /// </summary>
    [Theory]
    [InlineData("0:2 1:2 2:8 3:2 13:2", 13, 4, "0 1 2 3 4", true)]        // row
    [InlineData("0:2 9:2 18:8 27:2 37:2", 37, 36, "0 9 18 27 36", true)]   // column
    [InlineData("0:2 10:2 20:8 30:2 39:2", 39, 40, "0 10 20 30 40", true)] // diagonal
    [InlineData("8:2 16:2 24:8 32:2 41:2", 41, 40, "8 16 24 32 40", true)] // other diagonal
    [InlineData("0:4 1:4 2:4 3:4 13:8", 13, 4, "0 1 2 3 4", true)]        // the wildcard moved in
    [InlineData("0:2 1:2 2:5 3:2 13:2", 13, 4, "0 1 2 3 4", false)]       // another colour breaks the line
    public void FiveOfAColourInALineVanishWithTheWildcardAsAny(string balls, int from, int to, string line, bool vanish)
    {
        Saved.Board(balls);
        Game game = new Game();

        game.Click($"{from}");
        game.Click($"{to}");

        Assert.Equal(vanish, line.Split(' ').All(cell => game.Board()[int.Parse(cell)] == 0));
        Assert.Equal(vanish ? "5" : "0", game.Main.Score.text);
    }

    [Fact]
    public void ClearingTheWholeBoardBringsTheNextBalls()
    {
        Saved.Board("0:3 1:3 2:3 3:3 13:3", "1200");
        Game game = new Game();

        game.Click("13");
        game.Click("4");

        Assert.Equal(new[] { 1, 2 }, game.Board().Where(ball => ball != 0).OrderBy(ball => ball));
    }

    [Fact]
    public void ScoreDoublesForEachBallPastFive()
    {
        // Row 4 and column 4 meet at 40: nine balls.
        Saved.Board("36:3 37:3 38:3 39:3 4:3 13:3 22:3 31:3 41:3 80:1");
        Game game = new Game();

        game.Click("41");
        game.Click("40");

        // Five balls score 5, and each ball past five doubles it: 5 × 2^4 = 80 for nine.
        Assert.Equal("80", game.Main.Score.text);
    }

    [Fact]
    public void AScoreNotAboveTheHighScoreLeavesIt()
    {
        PlayerPrefs.SetString("HeighScoreName", "Bob");
        // A score equal to the high score does not take it.
        PlayerPrefs.SetInt("HeighScore", 5);
        PlayerPrefs.SetString("ScoreName", "Ann");
        Saved.Board("0:3 1:3 2:3 3:3 13:3 80:5");
        Game game = new Game();

        game.Click("13");
        game.Click("4");

        Assert.Equal("5", game.Main.Score.text);
        Assert.Equal(new[] { "Bob", "5" }, new[] { game.Main.HeighScoreName.text, game.Main.HeighScore.text });
        Assert.Equal("Bob", PlayerPrefs.GetString("HeighScoreName"));
    }

    [Theory]
    [InlineData("5000")]
    [InlineData("5500")] // no cell left for the second
    public void BallsTheGamePlacesInALineVanishWithoutScore(string next)
    {
        // A full board with no two alike side by side, but column 0 holds 5 in rows 0 to 3 and cell 45 is empty:
        // the ball at 36 moves to 45, and the next ball, a 5, can only go to 36.
        char[] board = Enumerable.Range(0, 81).Select(n => (char)('1' + (n % 9 + 2 * (n / 9)) % 7)).ToArray();
        board[0] = board[9] = board[18] = board[27] = '5';
        board[45] = '0';
        PlayerPrefs.SetString("BallsPos", new string(board));
        PlayerPrefs.SetString("NextBalls", next);
        Game game = new Game();

        game.Click("36");
        game.Click("45");

        Assert.All(new[] { 0, 9, 18, 27, 36 }, cell => Assert.Equal(0, game.Board()[cell]));
        // This is 81 cells less the five cleared. With "5500" the second 5 finds no cell and is
        // not placed.
        Assert.Equal(76, game.Board().Count(ball => ball != 0));
        // Lines the game forms itself score nothing.
        Assert.Equal("0", game.Main.Score.text);
    }
}
