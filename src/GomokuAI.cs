using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The computer player and the board analysis. The board is indexed [x, y].
/// </summary>
public static class GomokuAI
{
    /// <summary>
    /// Counts of the shapes of one colour on the board.
    /// </summary>
    public class CombleInfo
    {
        public int NoteNum;
        public int Comble3;
        public int Comble4;
        public int Live3;
        public int Live4;
        public int Dush3;
        public int Dush4;
        public int LiveJump3;
        public int LiveJump4;
        public int Live3_Live3;
        public int Dush4_Live3;
        public int Dush4_Dush4;
    }

    /// <summary>
    /// Across, down and the two diagonals.
    /// </summary>
    private static readonly int[,] DIRECTIONS = new int[4, 2] { { 1, 0 }, { 0, 1 }, { 1, 1 }, { 1, -1 } };
    private const int SCORE_FIVE = 100000;
    private const int SCORE_LIVE4 = 10000;

    /// <summary>
    /// Cell weights that favour the centre, built by Init.
    /// </summary>
    private static int[,] cellWeights = new int[0, 0];

    public static AIDifficulty Difficulty { get; set; }

    public static void Init(int size)
    {
        cellWeights = new int[size, size];
        int center = size / 2;
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                cellWeights[x, y] = center - Mathf.Max(System.Math.Abs(x - center), System.Math.Abs(y - center));
            }
        }
    }

    /// <summary>
    /// The computer's move for the side isBlack; always an empty cell while one exists.
    /// </summary>
    public static void Play(GomokuNote[,] notes, bool isBlack, out int x, out int y)
    {
        GomokuNote own = isBlack ? GomokuNote.Black : GomokuNote.White;
        GomokuNote other = isBlack ? GomokuNote.White : GomokuNote.Black;
        List<Vector3Int> candidates = new List<Vector3Int>();
        int best5 = -1, block5 = -1, live4 = -1, block3 = -1;

        foreach (Vector2Int cell in GetCandidates(notes))
        {
            int attack = EvaluateCell(notes, cell.x, cell.y, own);
            int defence = EvaluateCell(notes, cell.x, cell.y, other);
            int score = attack + defence * 9 / 10 + Weight(cell.x, cell.y);
            int index = candidates.Count;
            candidates.Add(new Vector3Int(cell.x, cell.y, score));

            if (attack >= SCORE_FIVE && best5 < 0) { best5 = index; }
            if (defence >= SCORE_FIVE && (block5 < 0 || score > candidates[block5].z)) { block5 = index; }
            if (attack % SCORE_FIVE >= SCORE_LIVE4 && (live4 < 0 || score > candidates[live4].z)) { live4 = index; }
            if (defence % SCORE_FIVE >= SCORE_LIVE4 && (block3 < 0 || score > candidates[block3].z)) { block3 = index; }
        }

        // Best score first; the sort is stable, so equal scores keep the scan order.
        List<Vector3Int> ranked = new List<Vector3Int>(candidates);
        ranked.Sort((a, b) => b.z.CompareTo(a.z));
        Vector3Int choice = ranked.Count > 0 ? ranked[0] : new Vector3Int(-1, -1, 0);

        switch (Difficulty)
        {
            case AIDifficulty.Hard:
                int forced = best5 >= 0 ? best5 : (block5 >= 0 ? block5 : (live4 >= 0 ? live4 : block3));
                if (forced >= 0) { choice = candidates[forced]; }
                break;
            case AIDifficulty.Normal:
                if (best5 >= 0 || block5 >= 0)
                {
                    choice = candidates[best5 >= 0 ? best5 : block5];
                }
                else if (ranked.Count > 1 && Random.value < 0.3f)
                {
                    choice = ranked[1];
                }
                break;
            case AIDifficulty.Easy:
                if (ranked.Count > 0)
                {
                    choice = ranked[(int)Random.Range(0, Mathf.Min(3, ranked.Count) - 0.001f)];
                }
                break;
        }

        x = choice.x;
        y = choice.y;
    }

    /// <summary>
    /// True when the stone of that colour at (x, y) lies in five or more in a row.
    /// </summary>
    public static bool CheckWin(GomokuNote[,] notes, bool isBlack, int x, int y)
    {
        return GetMaxCombleNum(notes, isBlack, x, y, out _, out _, out _, out _) >= 5;
    }

    /// <summary>
    /// The longest same-colour run through (x, y); its cells are (headX - deltaX * i, headY - deltaY * i).
    /// </summary>
    public static int GetMaxCombleNum(GomokuNote[,] notes, bool isBlack, int x, int y, out int headX, out int headY, out int deltaX, out int deltaY)
    {
        GomokuNote note = isBlack ? GomokuNote.Black : GomokuNote.White;
        int max = 0;
        headX = x;
        headY = y;
        deltaX = 1;
        deltaY = 0;

        if (notes[x, y] != note)
        {
            return 0;
        }

        for (int d = 0; d < 4; d++)
        {
            int dx = DIRECTIONS[d, 0];
            int dy = DIRECTIONS[d, 1];
            int forward = CountFrom(notes, x, y, dx, dy, note);
            int num = forward + 1 + CountFrom(notes, x, y, -dx, -dy, note);

            if (num > max)
            {
                max = num;
                headX = x + dx * forward;
                headY = y + dy * forward;
                deltaX = dx;
                deltaY = dy;
            }
        }

        return max;
    }

    /// <summary>
    /// Counts the shapes of that colour now on the board; each shape counts once in each line where it stands.
    /// </summary>
    public static CombleInfo AnalyseComble(GomokuNote[,] notes, GomokuNote note)
    {
        CombleInfo info = new CombleInfo();
        int size = notes.GetLength(0);
        bool[,,] inLive3 = new bool[4, size, size];
        bool[,,] inDush4 = new bool[4, size, size];

        for (int d = 0; d < 4; d++)
        {
            int dx = DIRECTIONS[d, 0];
            int dy = DIRECTIONS[d, 1];

            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    // A shape is counted from its first stone only, so each shape is met once.
                    if (IsNote(notes, x - dx, y - dy, note))
                    {
                        continue;
                    }

                    if (notes[x, y] == note)
                    {
                        int num = 1 + CountFrom(notes, x, y, dx, dy, note);

                        bool headOpen = IsNote(notes, x - dx, y - dy, GomokuNote.None);
                        bool tailOpen = IsNote(notes, x + dx * num, y + dy * num, GomokuNote.None);
                        int open = (headOpen ? 1 : 0) + (tailOpen ? 1 : 0);

                        if (num == 3)
                        {
                            info.Comble3++;
                            info.Live3 += open == 2 ? 1 : 0;
                            info.Dush3 += open == 1 ? 1 : 0;
                            if (open == 2) { Mark(inLive3, d, x, y, dx, dy, num); }
                        }
                        else if (num == 4)
                        {
                            info.Comble4++;
                            info.Live4 += open == 2 ? 1 : 0;
                            info.Dush4 += open == 1 ? 1 : 0;
                            if (open == 1) { Mark(inDush4, d, x, y, dx, dy, num); }
                        }
                    }

                    // Jump shapes: three stones over four cells or four over five, one gap inside.
                    for (int length = 4; length <= 5; length++)
                    {
                        if (notes[x, y] != note || !IsJump(notes, x, y, dx, dy, length, note) || IsNote(notes, x + dx * length, y + dy * length, note))
                        {
                            continue;
                        }
                        if (length == 5)
                        {
                            info.LiveJump4++;
                        }
                        else if (IsNote(notes, x - dx, y - dy, GomokuNote.None) && IsNote(notes, x + dx * length, y + dy * length, GomokuNote.None))
                        {
                            info.LiveJump3++;
                        }
                    }
                }
            }
        }

        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                if (notes[x, y] != note)
                {
                    continue;
                }

                info.NoteNum++;
                int live3 = 0;
                int dush4 = 0;
                for (int d = 0; d < 4; d++)
                {
                    live3 += inLive3[d, x, y] ? 1 : 0;
                    dush4 += inDush4[d, x, y] ? 1 : 0;
                }
                info.Live3_Live3 += live3 >= 2 ? 1 : 0;
                info.Dush4_Live3 += dush4 >= 1 && live3 >= 1 ? 1 : 0;
                info.Dush4_Dush4 += dush4 >= 2 ? 1 : 0;
            }
        }

        return info;
    }

    /// <summary>
    /// Empty cells within two of a stone; the best-weighted empty cell when there are none.
    /// </summary>
    private static List<Vector2Int> GetCandidates(GomokuNote[,] notes)
    {
        List<Vector2Int> cells = new List<Vector2Int>();
        int size = notes.GetLength(0);
        Vector2Int fallback = new Vector2Int(-1, -1);

        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                if (notes[x, y] != GomokuNote.None)
                {
                    continue;
                }
                if (fallback.x < 0 || Weight(x, y) > Weight(fallback.x, fallback.y))
                {
                    fallback = new Vector2Int(x, y);
                }

                bool near = false;
                for (int i = -2; i <= 2 && !near; i++)
                {
                    for (int j = -2; j <= 2 && !near; j++)
                    {
                        near = IsNote(notes, x + i, y + j, GomokuNote.Black) || IsNote(notes, x + i, y + j, GomokuNote.White);
                    }
                }
                if (near)
                {
                    cells.Add(new Vector2Int(x, y));
                }
            }
        }

        if (cells.Count == 0 && fallback.x >= 0)
        {
            cells.Add(fallback);
        }
        return cells;
    }

    /// <summary>
    /// The score of the shapes that a stone of that colour at (x, y) would make, summed over the four directions.
    /// </summary>
    private static int EvaluateCell(GomokuNote[,] notes, int x, int y, GomokuNote note)
    {
        int score = 0;
        for (int d = 0; d < 4; d++)
        {
            int dx = DIRECTIONS[d, 0];
            int dy = DIRECTIONS[d, 1];
            int forward = 1 + CountFrom(notes, x, y, dx, dy, note);
            int backward = 1 + CountFrom(notes, x, y, -dx, -dy, note);

            int num = forward + backward - 1;
            int open = (IsNote(notes, x + dx * forward, y + dy * forward, GomokuNote.None) ? 1 : 0) + (IsNote(notes, x - dx * backward, y - dy * backward, GomokuNote.None) ? 1 : 0);

            if (num >= 5)
            {
                score += SCORE_FIVE;
            }
            else if (open > 0)
            {
                int[] scores = open == 2 ? new int[] { 0, 10, 100, 1000, SCORE_LIVE4 } : new int[] { 0, 1, 10, 100, 1100 };
                score += scores[num];
            }
        }
        return score;
    }

    /// <summary>
    /// True when the length cells from (x, y) hold length - 1 stones and one gap that is not at either end.
    /// </summary>
    private static bool IsJump(GomokuNote[,] notes, int x, int y, int dx, int dy, int length, GomokuNote note)
    {
        int gaps = 0;
        for (int i = 0; i < length; i++)
        {
            if (IsNote(notes, x + dx * i, y + dy * i, GomokuNote.None) && i > 0 && i < length - 1)
            {
                gaps++;
            }
            else if (!IsNote(notes, x + dx * i, y + dy * i, note))
            {
                return false;
            }
        }
        return gaps == 1;
    }

    /// <summary>
    /// How many stones of that note follow (x, y) in a row along (dx, dy), (x, y) itself not counted.
    /// </summary>
    private static int CountFrom(GomokuNote[,] notes, int x, int y, int dx, int dy, GomokuNote note)
    {
        int num = 0;
        while (IsNote(notes, x + dx * (num + 1), y + dy * (num + 1), note))
        {
            num++;
        }
        return num;
    }

    private static void Mark(bool[,,] marks, int d, int x, int y, int dx, int dy, int num)
    {
        for (int i = 0; i < num; i++)
        {
            marks[d, x + dx * i, y + dy * i] = true;
        }
    }

    private static int Weight(int x, int y)
    {
        return x < cellWeights.GetLength(0) && y < cellWeights.GetLength(1) ? cellWeights[x, y] : 0;
    }

    /// <summary>
    /// True when (x, y) is on the board and holds that note; off the board is never any note.
    /// </summary>
    private static bool IsNote(GomokuNote[,] notes, int x, int y, GomokuNote note)
    {
        return x >= 0 && y >= 0 && x < notes.GetLength(0) && y < notes.GetLength(1) && notes[x, y] == note;
    }
}
