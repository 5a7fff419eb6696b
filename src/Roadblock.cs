/*
 * Places roadblocks along level progress and converts between their ids, unlock levels,
 * mode-prefixed ids and required star counts. The unlock table is shared static state that every
 * lookup scans linearly, and the star requirements per roadblock come from DataManager.
 */
using System.Collections.Generic;

public class Roadblock
{
    /// <summary>
    /// Maps each roadblock id to the level at which it stands.
    /// </summary>
    public static Dictionary<string, int> unlockLevels = new Dictionary<string, int>
    {
        { "R1", 25 },
        { "R2", 50 },
        { "R3", 75 },
        { "R4", 100 },
        { "R5", 130 },
        { "R6", 160 },
        { "R7", 190 },
        { "R8", 220 },
        { "R9", 250 }
    };

    /// <summary>
    /// Only an exact match counts, e.g. 50 gives R2 and 51 gives null.
    /// </summary>
    public static string GetRoadblockId(int level)
    {
        foreach (KeyValuePair<string, int> pair in unlockLevels)
        {
            if (pair.Value == level)
            {
                return pair.Key;
            }
        }
        return null;
    }

    /// <summary>
    /// An unknown id gives 0.
    /// </summary>
    public static int GetRoadblockLevel(string roadblockId)
    {
        foreach (KeyValuePair<string, int> pair in unlockLevels)
        {
            if (pair.Key == roadblockId)
            {
                return pair.Value;
            }
        }
        return 0;
    }

    /// <summary>
    /// Counts entries in enumeration order until one is at or beyond the level, so the table's
    /// order matters. E.g. level 60 passes R1 at 25 and R2 at 50 and stops at R3, giving 2, while
    /// level 25 gives 0.
    /// </summary>
    public static int NeededRoadblockPass(int level)
    {
        int count = 0;
        foreach (KeyValuePair<string, int> pair in unlockLevels)
        {
            if (pair.Value >= level)
            {
                break;
            }
            ++count;
        }
        return count;
    }

    /// <summary>
    /// Casual gets C_ and every other mode gets N_.
    /// </summary>
    public static string GetRoadblockPrefix(LevelMode levelMode)
    {
        return levelMode == LevelMode.Casual ? "C_" : "N_";
    }

    public static string GetRoadblockIdWithPrefix(LevelMode levelMode, string roadblockId)
    {
        return GetRoadblockPrefix(levelMode) + roadblockId;
    }

    /// <summary>
    /// Anything without the casual prefix is treated as Ninja with its first two characters cut.
    /// E.g. C_R3 gives R3 and Casual, and N_R3 gives R3 and Ninja.
    /// </summary>
    public static void GetRoadblockIdAndLevelMode(string roadblockIdWithPrefix, out string roadblockId, out LevelMode levelMode)
    {
        string prefixCasual = GetRoadblockPrefix(LevelMode.Casual);
        string prefixNinja = GetRoadblockPrefix(LevelMode.Ninja);
        if (roadblockIdWithPrefix.StartsWith(prefixCasual))
        {
            roadblockId = roadblockIdWithPrefix.Substring(prefixCasual.Length);
            levelMode = LevelMode.Casual;
        }
        else
        {
            roadblockId = roadblockIdWithPrefix.Substring(prefixNinja.Length);
            levelMode = LevelMode.Ninja;
        }
    }

    public static int GetNeededLevelStarCount(string levelSetName, LevelMode levelMode, string roadblockId)
    {
        RoadblockData data = DataManager.Instance.GetRoadblockData(levelSetName, roadblockId);
        if (data != null)
        {
            return levelMode == LevelMode.Casual ? data.casualStarCount : data.ninjaStarCount;
        }
        // No roadblock data means no stars are required.
        return 0;
    }
}
