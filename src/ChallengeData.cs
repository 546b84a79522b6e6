/*
 * Serializable, inspector-edited description of one challenge: its names, unlock price, reward,
 * which side the player takes, AI difficulty and condition list. Numbers and flags are stored as
 * ObscuredInt and ObscuredBool, read-only properties expose them, and Difficulty casts the stored
 * int to AIDifficulty.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[System.Serializable]
public class ChallengeData
{
    [SerializeField]
    private ChallengeConditionData[] m_ChallengeConditionDatas;
    [SerializeField]
    private string m_Name = string.Empty;
    [SerializeField]
    private string m_NameChinese = string.Empty;
    [SerializeField]
    private ObscuredInt m_UnlockPrice = 0;
    [SerializeField]
    private ObscuredInt m_Reward = 0;
    [SerializeField]
    private ObscuredBool m_PlayerIsBlack = true;
    [SerializeField]
    private ObscuredInt m_Difficulty = 1;



    public string Name => m_Name;
    public string NameChinese => m_NameChinese;
    public AIDifficulty Difficulty => (AIDifficulty)(int)m_Difficulty;
    public ObscuredInt UnlockPrice => m_UnlockPrice;
    public ObscuredInt Reward => m_Reward;
    public ObscuredBool PlayerIsBlack => m_PlayerIsBlack;
    public ChallengeConditionData[] ChallengeConditionDatas => m_ChallengeConditionDatas;

}
