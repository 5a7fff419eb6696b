/// <summary>
/// Maps game concepts to the string keys that identify in-game items: fixed keys for energy, its
/// extra slot and save-me, a per-mode roadblock key, and one key per booster type. GetBoosterKey
/// and GetBoosterType are inverses over the seven listed boosters, so each key must be spelled the
/// same in both switches. Any other booster yields null, and any other string yields
/// BoosterType.None. The roadblock key is Roadblock only for Casual mode; every other mode shares
/// RoadblockInNinja.
/// </summary>
public static class InGameItemKeys
{
    public static string GetEnergyKey()
    {
        return "Energy";
    }

    public static string GetExtraEnergySlotKey()
    {
        return "ExtraEnergySlot";
    }

    public static string GetSaveMeKey()
    {
        return "SaveMe";
    }

    public static string GetRoadblockKey(LevelMode levelMode)
    {
        return levelMode == LevelMode.Casual ? "Roadblock" : "RoadblockInNinja";
    }

    public static string GetBoosterKey(BoosterType type)
    {
        switch (type)
        {
            case BoosterType.Bomb:
                return "Bomb";
            case BoosterType.Thunderbolt:
                return "Thunderbolt";
            case BoosterType.PowerSlash:
                return "PowerSlash";
            case BoosterType.Shield:
                return "Shield";
            case BoosterType.ExtraSlash:
                return "ExtraSlash";
            case BoosterType.ExtraBamboo:
                return "ExtraBamboo";
            case BoosterType.DragonBreath:
                return "DragonBreath";
            default:
                return null;
        }
    }

    public static BoosterType GetBoosterType(string inGameItemKey)
    {
        switch (inGameItemKey)
        {
            case "Bomb":
                return BoosterType.Bomb;
            case "Thunderbolt":
                return BoosterType.Thunderbolt;
            case "PowerSlash":
                return BoosterType.PowerSlash;
            case "Shield":
                return BoosterType.Shield;
            case "ExtraSlash":
                return BoosterType.ExtraSlash;
            case "ExtraBamboo":
                return BoosterType.ExtraBamboo;
            case "DragonBreath":
                return BoosterType.DragonBreath;
            default:
                return BoosterType.None;
        }
    }
}
