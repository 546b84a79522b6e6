/// <summary>
/// None, Win, Occupy and OccupyCorner, then the shape names that GomokuAI.CombleInfo counts.
/// </summary>
public enum ChallengeCondition
{
    None,
    Win,
    Occupy,
    OccupyCorner,
    Comble3,
    Comble4,
    Live3,
    Live4,
    Dush3,
    Dush4,
    LiveJump3,
    LiveJump4,
    Live3_Live3,
    Dush4_Live3,
    Dush4_Dush4,
}
