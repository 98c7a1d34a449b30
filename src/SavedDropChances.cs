/*
 * Keeps accumulated chance weights so that repeated draws lean toward outcomes that have not come
 * up lately: summon results, rune quality and grade, and rune upgrade success, next to running
 * monster, rune, awakened and per-resource drop chances. Each draw adds the configured chances
 * into a saved table, picks from it, then takes 100 off the result that was picked. The saved
 * values are Json.NET fields, but m_PlayerInfo is not, so SetPlayerInfo must run before any setter
 * or draw, as each one reports its change to the player's event manager.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class SavedDropChances
{
	[JsonProperty("awakenedChance")]
	private float m_AwakenedChance;

    PlayerInfo m_PlayerInfo;

    [JsonProperty("MonsterChance")]
    private float m_MonsterChance;

    const float ChancePrecisionResources = 1000f;
    const float ChancePrecisionStones = 100f;
    const float PrecisionStonesDrop = 10f;

    [JsonProperty("RuneChance")]
    private float m_RuneChance;

    [JsonProperty("summonChances")]
    private float[] m_SummonChances1 = new float[6];

    [JsonProperty("summonChances2")]
    private float[] m_SummonChances2 = new float[6];

    [JsonProperty("summonChances3")]
    private float[] m_SummonChances3 = new float[6];

    /// <summary>
    /// Resource chances are stored as ints scaled by 1000; AddResourcesChance(0.25) adds 250, and
    /// GetDropChance turns it back into 0.25.
    /// </summary>
    [JsonProperty("ResourcesChances")]
    private int[] m_ResourcesChances = new int[25];

    [JsonProperty("RunesQChances")]
    private float[] m_RuneQualityChances = new float[5];

    [JsonProperty("RunesGChances")]
    private float[] m_RuneGradeChances = new float[6];

    [JsonProperty("RunesUChances")]
    private float[] m_RuneUpgradeChances = new float[6];


    public float GetAwakenedChance()
    {
        return m_AwakenedChance;
    }

    public void SetAwakenedChance( float val )
    {
        m_AwakenedChance = val;
        m_PlayerInfo.GetEventManager().AwakenedChanceChanged(m_AwakenedChance);
    }

    public void SetPlayerInfo(PlayerInfo info)
    {
        m_PlayerInfo = info;
    }

    public void AddMonsterChance(float count)
    {
        m_MonsterChance += count;
        m_PlayerInfo.GetEventManager().MonsterChanceChanged(m_MonsterChance);
    }

    public float GetMonsterChance()
    {
        return m_MonsterChance;
    }

    public void AddResourcesChance(PlayerInfo.ResourceType type, float count)
    {
        int dropType = (int)type;
        m_ResourcesChances[dropType] += HelpMethods.Round(count * ChancePrecisionResources);
        m_PlayerInfo.GetEventManager().ResourcesChancesChanged(m_ResourcesChances);
    }

    public float GetDropChance(PlayerInfo.ResourceType type)
    {
        return m_ResourcesChances[ (int)type ] / ChancePrecisionResources;
    }

    public void AddRuneChance(float count)
    {
        m_RuneChance += count;
        m_PlayerInfo.GetEventManager().RuneChanceChanged(m_RuneChance);
    }

    public float GetRuneChance()
    {
        return m_RuneChance;
    }

    /// <summary>
    /// Entries whose original chance is 0.01 or less never win and add nothing to the sum. For
    /// example, originals [50, 50] with saved [0, 0] become [50, 50]; a roll of 70 skips entry 0
    /// (70 - 50 = 20) and picks entry 1, which drops to -50, so the next call sees [100, 0] and
    /// picks entry 0.
    /// </summary>
    int GetRandomValue(float[] originalChances, float[] savedChances)
    {
        float sum = 0;
        for (int i = 0; i < originalChances.Length; i++)
        {
            savedChances[i] += originalChances[i];
            if (originalChances[i] > 0.01f)
                sum += savedChances[i];
        }

        float finalChance = UnityEngine.Random.Range(0f, sum);
        int val = 0;
        for (int i = 0; i < originalChances.Length; i++)
        {
            if (originalChances[i] > 0.01f)
            {
                val = i;
                if (finalChance < savedChances[i])
                    break;
                finalChance -= savedChances[i];
            }
        }

        // If no entry qualifies, val stays 0 and entry 0 is charged.
        savedChances[val] -= ChancePrecisionStones;
        return val;
    }

    public bool IsRuneUpgradeSucceeded( float originalChance, int grade )
    {
        if ( originalChance < 0.01f )
            return false;
        if ( originalChance >= 99f )
            return true;

        // Grade is 1-based, so grade 1 uses index 0 of the six entries; failures keep what was
        // added, raising the value the next attempt is compared against.
        m_RuneUpgradeChances[ grade - 1 ] += originalChance;
        float chance = m_RuneUpgradeChances[ grade - 1 ];
        float rand = HelpMethods.GetRandom();
        bool res = false;
        if ( rand < chance ) {
            m_RuneUpgradeChances[ grade - 1 ] -= ChancePrecisionStones;
            res = true;
        }
        m_PlayerInfo.GetEventManager().RuneUpgradeChancesChanged(m_RuneUpgradeChances);
        return res;
    }

    public int GetRandomSummon(float[] originalChances)
    {

        int result = 0;
        // Picks the saved table by which original entries are set: index 0 above 0.01 uses the
        // first table, otherwise index 2 above 0.01 uses the second, and anything else uses the
        // third.
        if (originalChances[0] > 0.01f)
        {
            result = GetRandomValue(originalChances, m_SummonChances1);
            m_PlayerInfo.GetEventManager().SummonChances1Changed(m_SummonChances1);
        }
        else if (originalChances[2] > 0.01f)
        {
            result = GetRandomValue(originalChances, m_SummonChances2);
            m_PlayerInfo.GetEventManager().SummonChances2Changed(m_SummonChances2);
        }
        else
        {
            result = GetRandomValue(originalChances, m_SummonChances3);
            m_PlayerInfo.GetEventManager().SummonChances3Changed(m_SummonChances3);
        }

        return result;
    }

    public int GetRandomRuneQuality(float[] originalChances)
    {
        int result = GetRandomValue(originalChances, m_RuneQualityChances);
        m_PlayerInfo.GetEventManager().RuneQualityChancesChanged(m_RuneQualityChances);
        return result;
    }

    public int GetRandomRuneGrade(float[] originalChances)
    {
        // The +1 makes the grade 1-based, matching the grade - 1 indexing in
        // IsRuneUpgradeSucceeded.
        int result = GetRandomValue(originalChances, m_RuneGradeChances) + 1;
        m_PlayerInfo.GetEventManager().RuneGradeChancesChanged(m_RuneGradeChances);
        return result;
    }
}
