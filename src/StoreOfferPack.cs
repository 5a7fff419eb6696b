/*
 * Parses one store offer pack from an XML node into read-only values. The id and hidden attributes
 * are read, then child elements for name, title, button title, IAP price keys, colour index and
 * discount. An items element gives the display order, coin count and comma-separated count,type
 * pairs for boosters and virtual goods. Anything absent from the XML stays null, zero or false,
 * and GetVGood looks up a virtual good by type with a NONE/0 fallback.
 */
using System.Xml;
using System.Collections.Generic;

using Ixtefen;

public class StoreOfferPack
{
	// Secial Offer Pack enum types
	public enum PackColor
	{
		Blue,
		Yellow,
		Green
	}

	// Additional(v goods) shop item enum type
	public enum VGoodType
	{
		NONE,
		INFINITE_ENERGY,
		NO_ADS
	}

	public struct OfferPackBooster
	{
		public BoosterType type;
		public int count;
		
		public OfferPackBooster(BoosterType type, int count)
		{
			this.type = type;
			this.count = count;
		}
	}

	public struct OfferPackVGoods
	{
		public VGoodType type;
		public int count;
		
		public OfferPackVGoods(VGoodType type, int count)
		{
			this.type = type;
			this.count = count;
		}
	}
	
	// Members
	private string _id;
	private string _name;
	private string _title;
	private string _buttonTitle;
	private string _priceIAPKey;
	private string _oldPriceIAPKey;
	private int _discountPercentage;
	private PackColor _colorSet;
	private string[] _itemDisplayOrder;

	private int _hardCoinCount = 0;
	private OfferPackBooster[] _boosters;
	private OfferPackVGoods[] _vGoods;

	private bool _hidden = false;

	/// <summary>
	/// Unknown child names are ignored, a repeated child overwrites the earlier value, and any
	/// numeric field that is not an integer makes int.Parse throw FormatException.
	/// </summary>
	public StoreOfferPack(XmlNode xmlNode)
	{
		XmlNode xAttr;

		// Attributes
		xAttr = xmlNode.Attributes.GetNamedItem("id");
		if (xAttr != null)
			_id = xAttr.Value;

		xAttr = xmlNode.Attributes.GetNamedItem("hidden");
		// Only the exact text "true" sets hidden; "True" or "1" leave it false.
		if (xAttr != null)
			_hidden = xAttr.Value == "true";

		// Enum sizes bound the type indices read from the pair lists below.
		int powerupCount = System.Enum.GetValues(typeof(BoosterType)).Length;
		int vgoodCount = System.Enum.GetValues(typeof(VGoodType)).Length;

		// Child nodes
		foreach (XmlNode child in xmlNode.ChildNodes)
		{
			string childID = child.Name;

			if (childID == "name")
			{
				_name = child.InnerText;
			}
			else if (childID == "title")
			{
				_title = child.InnerText;
			}
			else if (childID == "buttonTitle")
			{
				_buttonTitle = child.InnerText;
			}
			else if (childID == "priceIAPKey")
			{
				_priceIAPKey = child.InnerText;
			}
			else if (childID == "oldPriceIAPKey")
			{
				_oldPriceIAPKey = child.InnerText;
			}
			else if (childID == "items")
			{
				// Item display order
				xAttr = child.Attributes.GetNamedItem("order");
				if (xAttr != null)
				{
					string value = xAttr.Value;
					// An empty order attribute yields null, which the offer item treats as nothing
					// to display; entries are not trimmed.
					_itemDisplayOrder = !string.IsNullOrEmpty(value) ? value.Split(',') : null;
				}

				foreach (XmlNode item in child.ChildNodes)
				{
					string itemID = item.Name;

					// Item types
					if (itemID == "coins")
					{
						_hardCoinCount = int.Parse(item.InnerText);
					}
					else if (itemID == "boosters")
					{
						// Pairs are count then type, so "3,0,2,1" gives type 0 ×3 and type 1 ×2.
						// An odd element count such as "3,0,2" reads past the array end on the
						// last pair and throws IndexOutOfRangeException.
						string[] countAndType = item.InnerText.Split(',');
						// A lone value gives zero pairs and leaves _boosters null.
						int boosterCount = countAndType.Length / 2;

						if (boosterCount > 0)
						{
							List<OfferPackBooster> boosterList = new List<OfferPackBooster>(boosterCount);

							for (int i = 0; i < countAndType.Length; i += 2)
							{
								int typeIndex = int.Parse(countAndType[i+1]);
								// Pairs whose type index is at or above the BoosterType count are
								// dropped, so the array can be shorter than the pair count.
								if (typeIndex < powerupCount)
									boosterList.Add(new OfferPackBooster((BoosterType)typeIndex, int.Parse(countAndType[i])));
							}

							_boosters = boosterList.ToArray();
						}
					}
					else if (itemID == "vGoods")
					{
						string[] countAndType = item.InnerText.Split(',');
						int vGoodCount = countAndType.Length / 2;
						
						if (vGoodCount > 0)
						{
							List<OfferPackVGoods> vGoodList = new List<OfferPackVGoods>(vGoodCount);
							
							for (int i = 0; i < countAndType.Length; i += 2)
							{
								int typeIndex = int.Parse(countAndType[i+1]);
								// VGoodType has three values, so indices 0 to 2 pass, 0 being
								// NONE; "1,2" gives NO_ADS with count 1.
								if (typeIndex < vgoodCount)
									vGoodList.Add(new OfferPackVGoods((VGoodType)typeIndex, int.Parse(countAndType[i])));
							}
							
							_vGoods = vGoodList.ToArray();
						}
					}
                }
			}
			else if (childID == "colorSet")
			{
				// No range check: an index such as 5 becomes an undefined PackColor, which none of
				// the colour branches in StoreOfferItem.Init match.
				_colorSet = (PackColor)(System.Int32.Parse(child.InnerText));
			}
			else if (childID == "discountPercent")
			{
				_discountPercentage = System.Int32.Parse(child.InnerText);
			}
		}
	}

	// Getters
	public string id { get { return _id; } }
	public string name { get { return _name; } }
	public string title { get { return _title; } }
	public string buttonTitle { get { return _buttonTitle; } }
	public string priceIAPKey { get { return _priceIAPKey; } }
	public string oldPriceIAPKey { get { return _oldPriceIAPKey; } }
	public string[] itemDisplayOrder { get { return _itemDisplayOrder; } }

	public int hardCoinCount { get { return _hardCoinCount; } }
	public OfferPackBooster[] boosters { get { return _boosters; } }
	public OfferPackVGoods[] vGoods { get { return _vGoods; } }

	public bool hidden { get { return _hidden; } }
	
	// Discount percent
	public int discountPercentage { get { return _discountPercentage; } }
	public PackColor colorSet { get { return _colorSet; } }

	/// <summary>
	/// Returns the first entry of the given type, so later duplicates are ignored; with none, it
	/// returns NONE and 0.
	/// </summary>
	public OfferPackVGoods GetVGood(VGoodType type)
	{
		if (_vGoods != null)
		{
			foreach (OfferPackVGoods vGood in _vGoods)
			{
				if (vGood.type == type)
					return vGood;
			}
		}

		return new OfferPackVGoods(VGoodType.NONE, 0);
	}
}
