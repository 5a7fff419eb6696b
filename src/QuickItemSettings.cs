/*
 * Builds an in-game item configuration from two nodes. The item node goes through base parsing and
 * OnParseNode. Then a copy of the settings node has its normal and special cost entries
 * overwritten with this item's coin type, prices and item count. Finally an InGameItemSettings is
 * built from that copy.
 */
using UnityEngine;
using System.Xml;

public class QuickItemSettings : BasePropSettings
{
	private XmlNode settingsNode;

	public int chance;
	public int itemCount;

	public string tipsKey;
	public string discountKey;
    public int bouns;

	public InGameItemSettings itemSettings;

	public QuickItemSettings(XmlNode node, XmlNode settingsNode) : base (node)
	{
		// A deep clone, so the writes below never change the caller's node.
		this.settingsNode = settingsNode != null ? settingsNode.CloneNode(true) : null;

		UpdateInGameItemSettings();
	}

	private void UpdateInGameItemSettings()
	{
		if(settingsNode == null) 
		{
			Debug.LogError(">>> Can't Find Settings for : " + id);
			return;
		}

        int type = (int)coinType;

        // The normal entry gets the undiscounted price and the special entry the discounted cost.
        // Both entries get the same coin type and item count.
        SetNodeValue(settingsNode, "cost/normal/type", type);
        SetNodeValue(settingsNode, "cost/normal/amount", costOriginal);
        SetNodeValue(settingsNode, "cost/normal/itemCount", itemCount);
		SetNodeValue(settingsNode, "cost/special/type", type);
		SetNodeValue(settingsNode, "cost/special/amount", cost);
        SetNodeValue(settingsNode, "cost/special/itemCount", itemCount);

		itemSettings = new InGameItemSettings(settingsNode);

	}

	protected override void OnParseNode ()
	{
		base.OnParseNode ();

		this.chance 		= GetInt("chance");
		this.itemCount		= GetInt("itemCount");
		this.tipsKey		= GetString("tipsKey");
		this.discountKey	= GetString("discountKey");
        this.bouns = GetInt("bonus");
	}

    protected bool SetNodeValue(XmlNode targetNode, string path, object value)
    {
        return XmlDataHelper.SetNodeValueByPath(targetNode, path, value);
    }
}
