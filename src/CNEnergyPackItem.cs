/*
 * Drives one energy-pack button bound to an EnergyPack value. Init caches DataManager, names the
 * object and button after the type, and routes the button to this object. It applies the style at
 * the type's integer index, then calls UpdateState. Amount reads the matching stock count. UseItem
 * consumes one when any is left and refreshes the label and state. Presses go to onButtonClicked
 * with this item.
 */
using System;
using UnityEngine;

[Serializable]
public class EnergyButtonStyle
{
	public	string		name;
	public	int			energyAmont;
	public	Sprite		icon;
}

public class CNEnergyPackItem : MonoBehaviour
{
	//Style count should same with EnergyPack count
	[Header("Item Style")]
	public	EnergyButtonStyle[]		styles;
	public	Sprite					grayButtonImage;

	[Space(5.0f)]
	[Header("Linked Objects")]
	public	EnergyPack				type;
	public	Button					button;
	public	TMPro.TextMeshPro		energyAmountLabel;	// pack中的energy数量
	public	TMPro.TextMeshPro		itemAmontLabel;		// 道具实际数量
	public	TMPro.TextMeshPro		buttonLabel;		// 按钮标签
	public	SpriteRenderer			iconImg;
	public	SpriteRenderer			bgImg;
	public	Action<CNEnergyPackItem>	onButtonClicked;
	
	private	DataManager				dataManager;		// 临时变量
    private	Sprite					buttonBGImage;

	#region Public Methods and Properies
	/// <summary>
	/// Returns 0 before Init, and for any type other than the three pack counts.
	/// </summary>
	public int Amount {
		get {
			if (dataManager != null){
				switch(type){
				case EnergyPack.EnergyPackSmall:
					return dataManager.energyPackSmallCount;
				case EnergyPack.EnergyPackMid:
					return dataManager.energyPackMidCount;
				case EnergyPack.EnergyPackLarge:
					return dataManager.energyPackLargeCount;
				}
			}
			return 0;
		}
	}

	//For Local Pos
	public Vector3	LocalPos {
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	//For Button State
	public	bool	IsButtonActive {
		get { return button.isActive; }
		set { button.isActive = value; }
	}

	//Initialize
	public void Init(EnergyPack aType, Action<CNEnergyPackItem> callback = null)
	{
		dataManager		= DataManager.Instance;
		type			= aType;
		onButtonClicked	= callback;

		// The object and button names come from the enum text, for example "EnergyPackMid".
		name			= type.ToString();
		button.buttonName		= aType.ToString();
		button.receiverGameObject	= gameObject;
	
		// Captured once, so UpdateState can restore this sprite after greying.
		buttonBGImage	= bgImg.sprite;

		int iType = (int)type;
		// If styles is too short, the icon and energy text are left as they are. Otherwise a style
		// amount of 30 shows "+30".
		if (iType < styles.Length) {
			EnergyButtonStyle style = styles[iType];
			iconImg.sprite = style.icon;
			energyAmountLabel.text = "+" + style.energyAmont.ToString();
		}

		UpdateState();
	}
	
	/// <summary>
	/// Button's event execution.
	/// </summary>
	/// <param name="button">Button.</param>
    private void On_ButtonUp(Button button)
    {
        if (onButtonClicked != null)
			onButtonClicked(this);
    }
	#endregion

	
	public void UpdateState()
	{
		itemAmontLabel.text = Amount.ToString();
		
		// pack_0 has different style like "use"
		if (type == EnergyPack.Life) {
			buttonLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_USE");
			if (Amount > 0) {
                buttonLabel.color = Color.white;
                button.enabled = true;
                bgImg.sprite = buttonBGImage;
			} else {
				// About 214/255 in each channel, a light grey.
				buttonLabel.color = new Color(0.84f, 0.84f, 0.84f);
				button.enabled = false;
                bgImg.sprite = grayButtonImage;
			}
		} else {
			if (Amount > 0)
				buttonLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_USE");
			else
				buttonLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_BUY");
			
		}
	}

	/// <summary>
	/// When Amount is 0, nothing is consumed or refreshed and false is returned.
	/// </summary>
	public bool UseItem() {
		if (Amount > 0) {
			dataManager.UseEngeryPack(type, 1);
			UpdateState();
			return true;
		}
		
		return false;
	}
}
