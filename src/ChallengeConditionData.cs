/*
 * Serializable pair of a challenge condition and its count, one by default.
 */
using UnityEngine;

[System.Serializable]
public class ChallengeConditionData
{
    public ChallengeCondition Condition;
    public int Num = 1;
}
