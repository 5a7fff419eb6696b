/*
 * Converts between a level set name with a mode and the single id string used for it. The main
 * set's id is just the mode name, e.g. Casual, and any other set appends the mode after an
 * underscore, e.g. Event_Ninja.
 */
using System;

public class Level
{
    public static readonly string mainLevelSetName = "Main";

    public static string GetLevelSetId(string levelSetName, LevelMode levelMode)
    {
        return levelSetName == mainLevelSetName ? levelMode.ToString() : levelSetName + "_" + levelMode.ToString();
    }

    /// <summary>
    /// Tries each mode in enum order and takes the first whose name occurs anywhere in the key. The
    /// text before the match, minus the separator, is the set name: e.g. Event_Ninja gives Event,
    /// while a match at position 0 gives Main. A null, empty or unmatched key returns false with
    /// null and Casual.
    /// </summary>
    public static bool GetLevelSetNameAndMode(string levelSetKey, out string levelSetName, out LevelMode levelMode)
    {
        if (!string.IsNullOrEmpty(levelSetKey))
        {
            Array levelModes = Enum.GetValues(typeof(LevelMode));
            foreach (LevelMode mode in levelModes)
            {
                int index = levelSetKey.IndexOf(mode.ToString());
                if (index >= 0)
                {
                    levelSetName = index == 0 ? mainLevelSetName : levelSetKey.Substring(0, index - 1);
                    levelMode = mode;
                    return true;
                }
            }
        }

        levelSetName = null;
        levelMode = LevelMode.Casual;
        return false;
    }
}
