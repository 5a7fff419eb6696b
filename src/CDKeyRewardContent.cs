/*
 * Reads a JSON reward payload, shows an icon with an amount for each reward, and grants every
 * reward to DataManager as soon as Init runs, before OK is pressed. The payload's reward object
 * maps names such as Bomb or SoftCoin to amounts held as strings. ParseRewards turns each entry
 * into a CDKeyRewrdData, which both the icon layout and GetCDKeyReward read. Icon positions come
 * from the rect field, whose members serve as column and row coordinates rather than as a true
 * rectangle.
 */
using System.Collections.Generic;
using UnityEngine;

public class CDKeyRewardContent : PopupContent
{

    private List<CDKeyRewrdData> rewardList = new List<CDKeyRewrdData>();
    DataManager dataManager;
    public GameObject iconCDkeyRewardPrefab;
    public List<Sprite> spriteList;
    public StandardButton btnOK;
    /// <summary>
    /// Layout values: x is the left column, width the right column, y the top row and height the
    /// bottom row, all in local coordinates.
    /// </summary>
    public Rect rect;
    public void Init(string key)
    {
        Dictionary<string, object> addrewardinfo = new Dictionary<string, object>();

        addrewardinfo = Yodo1SDKJson.Yodo1JSON.Deserialize(key) as Dictionary<string, object>;

        // The payload must contain a reward object. If it is missing or is not an object, this
        // lookup or cast throws and nothing is granted.
        Dictionary<string, object> rewardDic = ((Dictionary<string, object>)addrewardinfo["reward"]);

        btnOK.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");
        dataManager = DataManager.Instance;
        rewardList = ParseRewards(rewardDic);

        int count = Mathf.Min(rewardList.Count, 6);
        float[] y = new float[2];
        float[] x = new float[6];
        // Up to three icons fit in one row and up to six in two; the x table has six slots, so
        // only the first six rewards are shown, though all are granted.
        if (count <= 3)
        {
            // A single row sits midway between the two row values, so y 1 and height -1 give 0.
            y[0] = (rect.y - rect.height) / 2;
            // Counts of 1 and 3 use the slot order centre, left, right, and a count of 2 uses two
            // half-way slots. With x -2 and width 2, one icon sits at 0, two at -1 and 1, and
            // three at 0, -2 and 2.
            if (count % 3 != 2)
            {
                x[0] = (rect.width + rect.x) / 2;
                x[1] = rect.x;
                x[2] = rect.width;
            }
            else
            {
                x[0] = rect.x / 2;
                x[1] = rect.width / 2;
            }
        }
        else
        {
            y[0] = rect.y;
            y[1] = rect.height;
            // For four to six icons the top row holds three and the bottom row takes the rest. A
            // count of 4 centres the last icon, 6 fills centre, left and right, and 5 (5 % 3 == 2)
            // uses the two half-way slots.
            if (count % 3 != 2)
            {
                x[0] = (rect.width + rect.x) / 2;
                x[1] = rect.x;
                x[2] = rect.width;
                x[3] = (rect.width + rect.x) / 2;
                x[4] = rect.x;
                x[5] = rect.width;
            }
            else
            {
                x[0] = (rect.width + rect.x) / 2;
                x[1] = rect.x;
                x[2] = rect.width;
                x[3] = rect.x / 2;
                x[4] = rect.width / 2;
            }
        }
        
        for (int i = 0; i < count; i++)
        {
            GameObject objIcon = GameObject.Instantiate(iconCDkeyRewardPrefab);
            objIcon.transform.parent = transform;
            // i / 3 picks the row, so icons 0 to 2 go on the top row and icons 3 to 5 on the
            // bottom.
            objIcon.transform.localPosition = new Vector3(x[i], y[i/3], 0f);
            IconCDkeyReward icon = objIcon.GetComponent<IconCDkeyReward>();
            // Unknown names fall back to the first sprite. spriteList needs at least ten entries
            // for every named index to exist.
            icon.icon.sprite = spriteList[GetSpriteIndex(rewardList[i].name)];
            icon.lable.text = "x" + rewardList[i].amount;
        }
        // Granting happens here, so the OK button only closes the popup.
        GetCDKeyReward();
    }

    private List<CDKeyRewrdData> ParseRewards(Dictionary<string, object> dic)
    {
        List<CDKeyRewrdData> arr = new List<CDKeyRewrdData>();
        foreach (string key in dic.Keys)
        {
            CDKeyRewrdData data = new CDKeyRewrdData();
            // Each amount must be a JSON string holding an integer. A numeric JSON value fails the
            // cast, and a non-numeric string throws in int.Parse.
            data.amount = int.Parse((string)dic[key]);
            data.name = key;
            // Names that are not boosters get None, which GetCDKeyReward uses to route them to
            // coin or energy handling.
            data.boosterType = StringToBoosterType(key);
            arr.Add(data);
        }
        return arr;
    }

    /// <summary>
    /// Returned indices fix the order in which spriteList must be filled, and unknown names return
    /// 0.
    /// </summary>
    private int GetSpriteIndex(string name)
    {
        switch (name)
        {
            case "Shield": return 0;
            case "Bomb" : return 1;
            case "Thunderbolt" : return 2;
            case "PowerSlash" : return 3;
            case "DragonBreath": return 4;
            case "HardCoin": return 5;
            case "SoftCoin": return 6;
            case "EnergyPackSmall": return 7;
            case "EnergyPackMid": return 8;
            case "EnergyPackLarge" : return 9;
            default: return 0 ;
        }
    }

    private BoosterType StringToBoosterType(string name)
    {
        switch (name)
        {
            case "Shield": return BoosterType.Shield;
            case "Bomb": return BoosterType.Bomb;
            case "Thunderbolt": return BoosterType.Thunderbolt;
            case "PowerSlash": return BoosterType.PowerSlash;
            case "DragonBreath": return BoosterType.DragonBreath;
            default: return BoosterType.None;

        }
    }

    private void On_ButtonUp(Button button)
    {
        if (button == null)
            return;
        string btnName = button.buttonName;
        if (btnName == "Ok")
        {
            popup.Close();
        }
    }

    /// <summary>
    /// Booster rewards add to the item's current count, HardCoin and SoftCoin add to the balances,
    /// and the three energy pack names go to GetEngeryPack with their amount. Any other name is
    /// shown but grants nothing.
    /// </summary>
    private void GetCDKeyReward()
    {
        for (int i = 0; i < rewardList.Count; i++)
        {
            if (rewardList[i].boosterType != BoosterType.None)
            {
                var inGameItem = dataManager.GetInGameItem(rewardList[i].boosterType);
                dataManager.ChangeInGameItemCount(inGameItem, inGameItem.count + (rewardList[i].amount));
            }
            else if (rewardList[i].name.Contains("Coin"))
            {
                if (rewardList[i].name == "HardCoin")
                    dataManager.hardCoin += rewardList[i].amount;
                else if (rewardList[i].name == "SoftCoin")
                {
                    dataManager.softCoin += rewardList[i].amount;
                }
            }
            else if (rewardList[i].name.Contains("Energy"))
            {
                if (rewardList[i].name == "EnergyPackSmall")
                {
                    dataManager.GetEngeryPack(EnergyPack.EnergyPackSmall, rewardList[i].amount);
                }
                else if (rewardList[i].name == "EnergyPackMid")
                {
                    dataManager.GetEngeryPack(EnergyPack.EnergyPackMid, rewardList[i].amount);
                }
                else if (rewardList[i].name == "EnergyPackLarge")
                {
                    dataManager.GetEngeryPack(EnergyPack.EnergyPackLarge, rewardList[i].amount);
                }
            }
        }
    }

    public override void OnEnterScreen()
    {
        base.OnEnterScreen();
    }

    public override void OnWillExitScreen()
    {
        base.OnWillExitScreen();
    }

    public override void OnExitScreen()
    {
        base.OnExitScreen();
    }
}

/// <summary>
/// Holds one parsed reward: its payload name, its amount, and its booster type, which is None for
/// coins and energy packs.
/// </summary>
public class CDKeyRewrdData
{
    public string name;
    public int amount;
    public BoosterType boosterType;
}
