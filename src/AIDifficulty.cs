/// <summary>
/// Selects how GomokuAI.Play picks among its ranked candidate moves.
/// </summary>
public enum AIDifficulty
{
    Easy = 0,
    Normal = 1,
    Hard = 2,
}
