/*
 * Tests the Gomoku AI directly on boards drawn as text: win detection, finding a run of stones,
 * the move chosen at Hard and Normal difficulty, and the counting of line shapes. A helper fills a
 * 19 by 19 board from strings, and another resets the AI and asks it for one move. The AI keeps
 * static state, so each move request initializes it again and tests do not run in parallel.
 */
using Xunit;

// The engine stand-in keeps static state, as the engine does, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GomokuAITests
{
    /// <summary>
    /// Matches the board size passed to GomokuAI.Init, so every test board is 19 by 19.
    /// </summary>
    private const int SIZE = 19;

    /// <summary>
    /// Builds a board from rows of text: X black, O white, anything else empty; row i is y = i.
    /// </summary>
    private static GomokuNote[,] Board(params string[] rows)
    {
        // Cells not covered by a row string keep the default value.
        GomokuNote[,] notes = new GomokuNote[SIZE, SIZE];
        for (int y = 0; y < rows.Length; y++)
        {
            for (int x = 0; x < rows[y].Length; x++)
            {
                notes[x, y] = rows[y][x] == 'X' ? GomokuNote.Black : (rows[y][x] == 'O' ? GomokuNote.White : GomokuNote.None);
            }
        }
        return notes;
    }

    private static (int x, int y) Play(GomokuNote[,] notes, bool isBlack, AIDifficulty difficulty = AIDifficulty.Hard)
    {
        // Init and Difficulty are static, so both are set again for every move request to shed
        // state left by earlier calls.
        GomokuAI.Init(SIZE);
        GomokuAI.Difficulty = difficulty;
        GomokuAI.Play(notes, isBlack, out int x, out int y);
        return (x, y);
    }

    [Fact]
    public void CheckWinNeedsFiveUnbrokenInAnyDirection()
    {
        // The empty first string leaves row 0 empty; the five black stones lie on y = 1 at x 1 to
        // 5.
        GomokuNote[,] across = Board("", ".XXXXX");
        Assert.True(GomokuAI.CheckWin(across, true, 3, 1));
        Assert.False(GomokuAI.CheckWin(across, false, 3, 1));

        GomokuNote[,] diagonal = Board("....X", "...X", "..X", ".X", "X");
        Assert.True(GomokuAI.CheckWin(diagonal, true, 2, 2));

        // Four in a row, or a row split by a white stone, is not a win.
        Assert.False(GomokuAI.CheckWin(Board("XXXX"), true, 0, 0));
        Assert.False(GomokuAI.CheckWin(Board("XXOXXX"), true, 1, 0));
    }

    [Fact]
    public void GetMaxCombleNumWalksExactlyTheFive()
    {
        // Five black stones run down x = 2 from y 2 to 6; the two at y = 8 are cut off by the
        // empty row at y = 7.
        GomokuNote[,] notes = Board("", "", "..X", "..X", "..X", "..X", "..X", "", "..XX");
        int num = GomokuAI.GetMaxCombleNum(notes, true, 2, 4, out int headX, out int headY, out int deltaX, out int deltaY);

        Assert.Equal(5, num);
        for (int i = 0; i < num; i++)
        {
            // The run is walked back from the head by the returned step, num cells long.
            Assert.Equal(GomokuNote.Black, notes[headX - deltaX * i, headY - deltaY * i]);
        }
        // The cells just past both ends are empty, so the count covers the run exactly.
        Assert.Equal(GomokuNote.None, notes[headX + deltaX, headY + deltaY]);
        Assert.Equal(GomokuNote.None, notes[headX - deltaX * num, headY - deltaY * num]);
    }

    [Fact]
    public void HardPlayMakesFiveBeforeBlockingFour()
    {
        GomokuNote[,] notes = Board("", "..XXXX", "", "", "..OOOO");
        // Each side completes its own four at either open end rather than blocking the other's.
        Assert.Contains(Play(notes, true), new[] { (1, 1), (6, 1) });
        Assert.Contains(Play(notes, false), new[] { (1, 4), (6, 4) });
    }

    [Fact]
    public void HardPlayBlocksFourAndOpenThree()
    {
        // Black's four at x 3 to 6 is closed by white at x = 2, so x = 7 is the only block.
        Assert.Equal((7, 5), Play(Board("", "", "", "", "", "..OXXXX", "", "", "...O"), false));
        Assert.Equal((7, 5), Play(Board("", "", "", "", "", "..OXXXX", "", "", "...O"), false, AIDifficulty.Normal));
        Assert.Contains(Play(Board("", "", "", "", "", "....XXX", "", "", "...O...O"), false), new[] { (3, 5), (7, 5) });
        // Black's stones at x 4, 6 and 7 are blocked in the gap at x = 5.
        Assert.Equal((5, 5), Play(Board("", "", "", "", "", "....X.XX", "", "", "...O...O"), false));

        // Its own open four wins first, so it comes before blocking a double open three.
        GomokuNote[,] notes = Board("", "", "..........XXX", ".............X", ".............X", ".............X", "", "", "", "", "....OOO");
        Assert.Contains(Play(notes, false), new[] { (3, 10), (7, 10) });
    }

    [Fact]
    public void PlayFindsTheLastEmptyCell()
    {
        // Columns in pairs alternate with rows, which fills the board with one hole at (17, 0),
        // the only move left.
        GomokuNote[,] notes = new GomokuNote[SIZE, SIZE];
        for (int x = 0; x < SIZE; x++)
        {
            for (int y = 0; y < SIZE; y++)
            {
                notes[x, y] = (x / 2 + y) % 2 == 0 ? GomokuNote.Black : GomokuNote.White;
            }
        }
        notes[17, 0] = GomokuNote.None;
        Assert.Equal((17, 0), Play(notes, true));
    }

    [Fact]
    public void AnalyseCombleCountsTheShapes()
    {
        GomokuAI.CombleInfo live = GomokuAI.AnalyseComble(Board("", ".XXX.", "", ".XXX.O.", "", "OXXX."), GomokuNote.Black);
        // Two threes have both ends empty and one is closed by white, making three threes over
        // nine stones.
        Assert.Equal((3, 2, 1, 3, 9), (live.Comble3, live.Live3, live.Dush3, live.Comble3, live.NoteNum));

        GomokuAI.CombleInfo jumps = GomokuAI.AnalyseComble(Board("", ".X.XX.", "", ".XX.XX.", "", ".XXXX."), GomokuNote.Black);
        Assert.Equal((1, 1, 1, 0), (jumps.LiveJump3, jumps.LiveJump4, jumps.Live4, jumps.Dush4));

        // Two live threes crossing at (3, 3): one double three, counted once.
        GomokuAI.CombleInfo cross = GomokuAI.AnalyseComble(Board("", "", "...X", ".XXX", "...X"), GomokuNote.Black);
        Assert.Equal((2, 1, 0), (cross.Live3, cross.Live3_Live3, cross.Dush4_Live3));

        // The row four is closed by white and the column four by the board's top edge, so neither
        // is live and together they make one double.
        GomokuAI.CombleInfo dush = GomokuAI.AnalyseComble(Board("OXXXX.", ".X", ".X", ".X"), GomokuNote.Black);
        Assert.Equal((2, 1, 0), (dush.Dush4, dush.Dush4_Dush4, dush.Live4));
    }
}
