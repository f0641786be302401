/*
 * Plays the game through Game, the way the terminal host does, and checks both what the scene
 * shows and what stays in PlayerPrefs. Each test writes a saved game with Saved.Board or plain
 * PlayerPrefs keys, builds a Game that resumes it, then clicks buttons by name or cells by index 0
 * to 80 and asserts on the board, texts, toggles and audio sources. PlayerPrefs outlives a Game,
 * so a second Game in one test reads what the first saved.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each job of shared/jobs.md, through the scene as the example builds it.
/// </summary>
public class JobTests
{
    public JobTests()
    {
        // xUnit builds a new instance for each test, so every test starts with no saved keys;
        // Saved turns off parallel runs because PlayerPrefs is shared.
        PlayerPrefs.DeleteAll();
    }

    [Fact]
    public void StartResumesTheSavedGameAndSettings()
    {
        PlayerPrefs.SetString("HeighScoreName", "Bob");
        PlayerPrefs.SetInt("HeighScore", 40);
        PlayerPrefs.SetString("ScoreName", "Ann");
        PlayerPrefs.SetInt("Score", 15);
        PlayerPrefs.SetInt("DoubleClickr", 1);
        PlayerPrefs.SetInt("Level", 1);
        PlayerPrefs.SetInt("MoveSpeed", 2);
        // Colour 2 at cell 3 and 8 at cell 40; next balls 5, 7, 1 and a 0, which means none, so
        // the fourth next-ball slot is expected hidden.
        Saved.Board("3:2 40:8", "5710");

        Game game = new Game();

        MainControllor main = game.Main;
        Assert.Equal(new[] { "Bob", "40", "Ann", "15" }, new[] { main.HeighScoreName.text, main.HeighScore.text, main.ScoreName.text, main.Score.text });
        Assert.True(main.DoubleClick.isOn && !main.SignleClick.isOn && main.NomalLevel.isOn && main.FastSpeed.isOn);
        Assert.Equal(new[] { 3, 40 }, Enumerable.Range(0, 81).Where(n => game.Board()[n] != 0));
        Assert.Equal(new[] { 2, 8 }, new[] { game.Board()[3], game.Board()[40] });
        Assert.Equal(new[] { "5", "7", "1" }, main.NextBall.Take(3).Select(ball => ball.GetComponent<Image>().sprite.name));
        Assert.False(main.NextBall[3].gameObject.activeSelf);
        Assert.False(main.Mask.activeSelf);
    }

    [Fact]
    public void NewGameStartsAFreshBoardAndCancelChangesNothing()
    {
        Game game = new Game();
        // With nothing saved, the game opens behind the mask with the new-game panel up.
        Assert.True(game.Main.Mask.activeSelf && game.Main.NewGameObj.activeSelf);

        // Cancelled with no saved board: a click on a cell does nothing.
        game.Click("CancelBtn");
        game.Main.PosTFM.GetChild(40).GetComponent<Button>().OnPointerClick();
        Assert.Equal(0, game.Board().Count(ball => ball != 0));
        game.Click("NewGame");

        // An empty name is expected to come out as "Player", and the hard level to put four balls
        // on a fresh board.
        game.Type("");
        game.Click("HardLevel");
        game.Click("StartBtn");

        Assert.Equal("Player", game.Main.ScoreName.text);
        Assert.Equal("0", game.Main.Score.text);
        Assert.Equal(4, game.Board().Count(ball => ball != 0));
        Assert.All(game.Main.NextBall, ball => Assert.True(ball.gameObject.activeSelf));
        Assert.False(game.Main.Mask.activeSelf);

        // FindIndex gives the first occupied cell, so this click chooses a ball before the
        // cancelled new game.
        game.Click($"{System.Array.FindIndex(game.Board(), ball => ball != 0)}");
        int[] board = game.Board();
        game.Click("NewGame");
        game.Type("Zed");
        game.Click("CancelBtn");
        Assert.Equal(board, game.Board());
        Assert.Equal("Player", game.Main.ScoreName.text);
        Assert.False(game.Main.Mask.activeSelf);

        // The chosen ball is gone with the old board.
        game.Click("NewGame");
        game.Click("StartBtn");
        // After a real start, no cell may keep a cursor sprite from the ball chosen on the old
        // board.
        Assert.All(Enumerable.Range(0, 81), n => Assert.Equal("Hyline", game.Main.PosTFM.GetChild(n).GetComponent<Image>().sprite.name));
    }

    [Fact]
    public void AClickedBallTravelsToTheClickedCellThenNextBallsCome()
    {
        // One ball at 0 and next balls 2 and 3: after the move the board should hold three balls.
        Saved.Board("0:1", "2300");
        Game game = new Game();

        game.Click("0");
        Assert.Equal("CursorRed", game.Main.PosTFM.GetChild(0).GetComponent<Image>().sprite.name);
        game.Click("80");

        Assert.Equal(1, game.Board()[80]);
        Assert.Equal('1', PlayerPrefs.GetString("BallsPos")[80]);
        Assert.Equal(3, game.Board().Count(ball => ball != 0));
        Assert.Equal("Hyline", game.Main.PosTFM.GetChild(0).GetComponent<Image>().sprite.name);
        Assert.NotEqual("0000", PlayerPrefs.GetString("NextBalls"));

        // A click while the ball glides is not taken.
        Saved.Board("0:1 8:2");
        game = new Game();
        game.Click("0");
        game.Main.PosTFM.GetChild(80).GetComponent<Button>().OnPointerClick();
        // Five frames of 0.02 s each, so the click on 8 lands before the move can end; the ball
        // must still be saved at 80.
        Scene.Run(0.1f);
        game.Click("8");
        Assert.Equal('1', PlayerPrefs.GetString("BallsPos")[80]);
    }

    [Fact]
    public void FiveInARowVanishAndScoreANewHighScoreWithSound()
    {
        PlayerPrefs.SetString("ScoreName", "Ann");
        // Row 0 holds colour 3 in cells 0 to 3 and cell 13 lies just below cell 4; moving 13 to 4
        // makes five in a row, worth 5. The ball at 80 keeps the board from emptying, and the test
        // expects the next balls 1 and 2 not to be placed after a clearing move.
        Saved.Board("0:3 1:3 2:3 3:3 13:3 80:5", "1200");
        Game game = new Game();

        game.Click("13");
        game.Click("4");

        Assert.Equal(new[] { 80 }, Enumerable.Range(0, 81).Where(n => game.Board()[n] != 0));
        Assert.Equal("5", game.Main.Score.text);
        Assert.Equal(new[] { "Ann", "5" }, new[] { game.Main.HeighScoreName.text, game.Main.HeighScore.text });
        Assert.Equal("Ann", PlayerPrefs.GetString("HeighScoreName"));
        Assert.Equal("Eliminate", Assert.Single(game.Sound.EFS.Played).name);
    }

    [Fact]
    public void SettingsAreKeptAndEffectsOffSilenceTheClearing()
    {
        Saved.Board("0:3 1:3 2:3 3:3 13:3 80:5");
        Game game = new Game();

        game.Click("SetGame");
        Assert.True(game.Main.SetGameObj.activeSelf);
        game.Click("BGS");
        game.Click("FastSpeed");
        game.Click("CloseBtn");
        Assert.False(game.Main.Mask.activeSelf);
        // Double click is on from here, so the second click on 4 is what makes the move.
        game.Click("DoubleClick");
        game.Click("NewGame");
        game.Click("NomalLevel");
        // The level chosen before this cancel must still be kept, as the restarted game checks.
        game.Click("CancelBtn");
        game.Click("13");
        game.Click("4");
        game.Click("4");
        Assert.Equal("5", game.Main.Score.text);
        // The effects toggle was switched, so the clearing must play no clip.
        Assert.Empty(game.Sound.EFS.Played);

        Game restarted = new Game();
        Assert.True(restarted.Main.FastSpeed.isOn && restarted.Main.DoubleClick.isOn && restarted.Main.NomalLevel.isOn);
    }

    [Fact]
    public void MusicIsHeardOnlyWhileMusicIsOn()
    {
        Saved.Board("0:1");
        Game game = new Game();
        AudioSource music = game.Sound.BGMusic;
        Assert.True(music.isPlaying && !music.mute);

        game.Click("SetGame");
        // The music toggle only mutes and unmutes; the source itself keeps playing.
        game.Click("BGM");
        Assert.True(music.mute);
        game.Click("BGM");
        Assert.False(music.mute);
    }

    [Fact]
    public void QuitEndsTheRunAndTheNextStartResumes()
    {
        Saved.Board("0:1");
        Game game = new Game();
        game.Click("0");
        // The move is saved before quitting, so a fresh Game finds the ball at 80.
        game.Click("80");

        game.Click("QuitGame");

        Assert.True(game.Quitted);
        Assert.Equal(1, new Game().Board()[80]);
    }
}
