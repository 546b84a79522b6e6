/*
 * Drives the whole game the way a player would: each test builds a Host, taps screen cells by
 * column and row, and checks the printed screen text or the colors of cell images. Helpers turn
 * board coordinates into tap positions and cut rows or the 19-row board out of the rendered text.
 * Each test instance points the persistent data path at its own temporary folder and deletes it
 * afterwards. Coins, options and unlocks saved by one test therefore never reach another, yet a
 * second Host inside the same test reads them back.
 */
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game as a player plays it: through the host's scene, taps on cells and the printed screen.
/// Menu cells: 1 Player (14, 17), Black (14, 17) then, 2 Players (14, 19), Challenge (14, 21),
/// Option (12, 23), Skin (21, 23), ad (2, 29); Back (3, 29) on the other screens.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// A new GUID per instance keeps the folder unique, and xUnit builds a new instance for every
    /// test, so no two tests share saved data.
    /// </summary>
    private readonly string prefsFolder = Path.Combine(Path.GetTempPath(), "gomoku-tests-" + Guid.NewGuid());

    public GameTests()
    {
        // Set before any Host is created, so everything the game saves during this test lands in
        // the temporary folder.
        Application.persistentDataPath = prefsFolder;
    }

    public void Dispose()
    {
        // The folder may never have been created if the test saved nothing, so existence is
        // checked before the recursive delete.
        if (Directory.Exists(prefsFolder))
        {
            Directory.Delete(prefsFolder, true);
        }
    }

    private static string Row(Host host, int row)
    {
        // Rows are counted from 0 at the top of the rendered screen, split on newline only.
        return host.Render().Split('\n')[row];
    }

    /// <summary>
    /// Board rows 3 to 21, without the bar at the top.
    /// </summary>
    private static string Board(Host host)
    {
        // Skipping 3 rows and taking 19 gives exactly one line per board row, so board y equals
        // line index here and screen row minus 3.
        return string.Join("\n", host.Render().Split('\n').Skip(3).Take(19));
    }

    // The first tap moves the cursor there, the second places the stone.
    private static void Place(Host host, int x, int y)
    {
        // Board x maps to screen column 1 + 2x because each board cell takes two columns, and y
        // maps to row 3 + y; for example (9, 9) becomes column 19, row 12.
        host.Tap(1 + x * 2, 3 + y);
        host.Tap(1 + x * 2, 3 + y);
    }

    private static void StartOnePlayerAsBlack(Host host)
    {
        host.Tap(14, 17);
        host.Tap(14, 17);
    }

    private static Image Cell(Host host, string layer, int x, int row)
    {
        // Cell arrays are indexed from the bottom, so a screen row counted from the top is
        // flipped: row 0 becomes index Height - 1.
        return host.Cells(layer)[x, host.Level.Height - row - 1];
    }

    [Fact]
    public void StartShowsTitleAndMenuWithCoinsAndAd()
    {
        Host host = new Host();
        string screen = host.Render();

        Assert.Contains("CMD Gomoku v1.0", screen);
        Assert.Contains("1 Player", Row(host, 17));
        Assert.Contains("2 Players", Row(host, 19));
        Assert.Contains("Challenge", Row(host, 21));
        Assert.Contains("Option    Skin", Row(host, 23));
        // A fresh save starts with 50 coins, and the ad offer sits on the same bottom row.
        Assert.Contains("Coin +20", Row(host, 29));
        Assert.Contains("Coin 50", Row(host, 29));
    }

    [Fact]
    public void TwoPlayersGameWonByFiveInARow()
    {
        Host host = new Host();
        host.Tap(14, 19);
        for (int x = 0; x < 4; x++)
        {
            Place(host, x, 0);
            Place(host, x, 1);
        }
        Place(host, 4, 0);

        // Black's five stones at x 0 to 4 on the top board row show as stars.
        Assert.StartsWith(" ★ ★ ★ ★ ★ ┬", Row(host, 3));
        host.Tap(20, 20);
        Assert.Contains("Black is winner!!", host.Render());
    }

    [Fact]
    public void OnePlayerTakesTheStakeAndTheComputerAnswers()
    {
        Host host = new Host();
        host.Tap(12, 23);
        host.Tap(26, 18);
        host.Tap(26, 18);
        host.Tap(3, 29);
        StartOnePlayerAsBlack(host);

        // The stake of 10 comes out of the starting 50 as soon as the game begins, leaving 40.
        Assert.Contains("Coin 40", Row(host, 0));
        Assert.Contains("Gamble 10", Row(host, 1));
        Assert.Contains("Win 30", Row(host, 2));
        Assert.Contains("●  ○", Row(host, 1));

        Place(host, 9, 9);
        // After black's stone the computer has answered with exactly one white stone.
        Assert.Single(Board(host), c => c == '○');
        Assert.Single(Board(host), c => c == '●');
    }

    [Fact]
    public void UndoAgainstTheComputerTakesBothMovesAndCostsMoreEachTime()
    {
        // Written before the Host is built because the game reads the coin count when it starts.
        ObscuredPrefs.SetInt("Level.coin", 5);
        Host host = new Host();
        StartOnePlayerAsBlack(host);
        Place(host, 9, 9);

        host.Tap(12, 1);
        Assert.Contains("Undo really?", host.Render());
        // The first undo shows no coin charge.
        Assert.DoesNotContain("Coin -", host.Render());
        // Confirming removes both black's stone and the computer's reply.
        host.Tap(31, 18);
        Assert.DoesNotContain("●", Board(host));
        Assert.DoesNotContain("○", Board(host));

        Place(host, 8, 9);
        host.Tap(12, 1);
        // With only 5 coins the second undo is refused, and dismissing the message leaves the
        // stones and the coin count unchanged.
        Assert.Contains("Not enough coin.", host.Render());
        host.Tap(31, 18);
        Assert.Contains("●", Board(host));
        Assert.Contains("Coin 05", Row(host, 0));
    }

    [Fact]
    public void EscapeInAGameAsksThenGoesBackToTheMenu()
    {
        Host host = new Host();
        host.Tap(14, 19);
        Place(host, 9, 9);

        host.Esc();
        Assert.Contains("Back to menu?", host.Render());
        // Confirming returns to the main menu, shown by its 2 Players entry.
        host.Tap(32, 18);
        Assert.Contains("2 Players", Row(host, 19));
    }

    [Fact]
    public void ChallengeLockedNeedsCoinsAndAGoalStarIsKept()
    {
        Host host = new Host();
        host.Tap(14, 21);
        Assert.Contains("01 First Steps  Goals   Start", Row(host, 14));

        // Row 18 now shows challenge 06, which the next tap cannot start without enough coins.
        host.Tap(38, 20);
        Assert.Contains("06 Double Trap", Row(host, 18));
        host.Tap(30, 18);
        Assert.Contains("Not enough coin!", host.Render());
        host.Tap(31, 21);

        // The assertions show that these taps bring back and start challenge 01, whose reward is
        // 10.
        host.Tap(1, 20);
        host.Tap(30, 14);
        Assert.Contains("Win 10", Row(host, 2));
        Place(host, 0, 0);
        host.Esc();
        host.Tap(32, 18);
        host.Tap(14, 21);
        // The goal star earned in challenge 01 is still shown after leaving it through the
        // back-to-menu dialog.
        Assert.Contains("☆ ★ ☆", Row(host, 15));
    }

    [Fact]
    public void OptionVolumeAndStakeAreSavedOnLeaving()
    {
        Host host = new Host();
        host.Tap(12, 23);
        // The assertions show one tap on the volume row and two on the gamble row; the reward
        // shown follows the stake.
        host.Tap(26, 16);
        host.Tap(26, 18);
        host.Tap(26, 18);
        Assert.Contains("Reward:     30", Row(host, 20));
        host.Tap(3, 29);

        // A new Host reads the settings saved when the option screen was left.
        host = new Host();
        host.Tap(12, 23);
        Assert.Contains("Volume:  -  08  +", Row(host, 16));
        Assert.Contains("Gamble:  -  10  +", Row(host, 18));
    }

    [Fact]
    public void SkinShopBuysTheCheapSkinAndAppliesIt()
    {
        Host host = new Host();
        host.Tap(21, 23);
        Assert.Contains("Night   coin 30", Row(host, 18));

        host.Tap(10, 18);
        // Tapping a locked skin asks for confirmation before spending.
        Assert.Contains("Use 30 coins unlock Night?", host.Render());
        host.Tap(28, 21);
        // 50 coins minus the 30 for Night leaves 20.
        Assert.Contains("Coin 20", Row(host, 29));
        Assert.Contains("Night    Apply", Row(host, 18));

        host.Tap(10, 18);
        // Tapping an unlocked skin applies it, and the camera background changes with it.
        Assert.Contains("Night    Using", Row(host, 18));
        Assert.Equal(0.08f, Camera.main.backgroundColor.r);
    }

    [Fact]
    public void MenuAdGivesTwentyCoins()
    {
        Host host = new Host();
        host.Tap(2, 29);
        Assert.Contains("AD done. Got 20 coins.", host.Render());
        host.Tap(31, 21);
        // The ad offer is gone from the menu after it has been used.
        Assert.Contains("Coin 70", Row(host, 29));
        Assert.DoesNotContain("Coin +20", Row(host, 29));

        // Closing the result window with the back key still keeps the coins.
        host = new Host();
        // This Host starts from the saved 70, so a second ad brings it to 90.
        host.Tap(2, 29);
        host.Esc();
        Assert.Contains("Coin 90", Row(host, 29));
    }

    [Fact]
    public void CoinsAndUnlocksSurviveARestart()
    {
        Host host = new Host();
        host.Tap(14, 21);
        host.Tap(30, 18);
        host.Tap(28, 21);
        // Unlocking cost 20 of the 50 coins.
        Assert.Contains("Coin 30", Row(host, 29));

        host = new Host();
        // A new Host reads the same saved coins and unlock from the test's folder.
        Assert.Contains("Coin 30", Row(host, 29));
        host.Tap(14, 21);
        Assert.Contains("02 Land Grab    Goals   Start", Row(host, 18));
    }

    [Fact]
    public void ChineseSystemLanguageGivesTheChineseMenu()
    {
        string lang = Environment.GetEnvironmentVariable("LANG");
        // The game picks its language from this variable when the Host starts, so it is set first.
        Environment.SetEnvironmentVariable("LANG", "zh_CN.UTF-8");
        try
        {
            Host host = new Host();
            Assert.Contains("单 人 游 戏", Row(host, 17));
            Assert.Contains("币 50", Row(host, 29));
        }
        finally
        {
            // Environment variables are shared by the whole process, so the old value is restored
            // even if an assertion fails.
            Environment.SetEnvironmentVariable("LANG", lang);
        }
    }

    [Fact]
    public void FrameworkLogCodesBackgroundsAndTouchToCell()
    {
        Host host = new Host();
        Level level = host.Level;
        // Stopping the menu's coroutines and clearing the screen keeps the game from drawing over
        // the text written below.
        level.StopAllCoroutines();
        level.Clear();

        // The strings mix plain text with control codes; the assertions that follow pin where each
        // character lands and which layer and color each cell gets.
        level.Log(0, 0, "#RA(5,0)B@dCD(2.-1)E");
        level.Log(0, 3, "@r#9#(x#@[(2)B]");
        Assert.Equal("A    BC", Row(host, 0).TrimEnd());
        Assert.Equal("      D E", Row(host, 1).TrimEnd());
        Assert.StartsWith("(x@ ", Row(host, 3));
        Assert.Equal(new Color(1f, 0f, 0f, 1f), Cell(host, "Foreground", 6, 1).color);
        Assert.Equal(new Color(0f, 0f, 1f, 1f), Cell(host, "Background", 3, 3).color);
        Assert.Equal(Color.clear, Cell(host, "Background", 5, 3).color);

        level.LogBG(0, 5, "(3)R-G");
        Assert.Equal(new Color(1f, 0f, 0f, 1f), Cell(host, "Background", 2, 5).color);
        Assert.Equal(Color.clear, Cell(host, "Background", 3, 5).color);
        Assert.Equal(new Color(0f, 1f, 0f, 1f), Cell(host, "Background", 4, 5).color);

        // A tap sets the pointer to that cell, which CheckTouch then tests against two ranges.
        host.Tap(7, 4);
        Assert.Equal((7, 4), (level.PointerX, level.PointerY));
        Assert.True(level.CheckTouch(6, 7, 5, 4));
        Assert.False(level.CheckTouch(8, 9, 4, 4));

        int held = 0;
        // A held touch, with no tap, still reaches OnTouch once in a single frame.
        level.OnTouch = touch => held++;
        Engine.Touches.Add(new Touch { phase = TouchPhase.Stationary });
        Engine.Frame();
        Assert.Equal(1, held);
    }
}
