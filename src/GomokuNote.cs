/// <summary>
/// What a board cell holds in GomokuAI: None when empty, otherwise a stone's colour.
/// </summary>
public enum GomokuNote
{
    None,
    Black,
    White,
}
