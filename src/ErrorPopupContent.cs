/*
 * Shows a generic purchase error. The text defaults to cancelled; if DataManager holds a failed
 * purchase result, the code picks cancelled, wrong or failed text and clears that result so it is
 * reported once. Any button closes the popup.
 */
using TMPro;

public class ErrorPopupContent : PopupContent
{
	#region Linked Objects
	
	[UnityEngine.HeaderAttribute("Linked Objects")]
	public TextMeshPro titleLabel;
	public TextMeshPro descLabel;
	public StandardButton button;

	#endregion
	
	#region Init
	
	public void Init ()
	{
        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("ERROR/TITLE"));
        titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ERROR/OPS");
        descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_CANCEL");
        button.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");

		PurchaseCallBackVO vo = DataManager.Instance.failReslut;
		if(vo != null)
		{
			// A user cancel takes priority. Otherwise the publish channel Others gets
			// PURCHASE_WRONG, and every other channel gets PURCHASE_FAILED.
			if(vo.status == PayResult.userCancel){
				descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_CANCEL");
			}
			else if(Yodo1SDK.publishChannelCode == PublishChannelCode.Others){
				descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_WRONG");
			}
			else {
				descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_FAILED");
			}
			DataManager.Instance.failReslut = null;
		}
	}

	#endregion

	#region Event Handlers
	
	private void On_ButtonUp (Button button)
	{
		popup.Close(true, true);
	}
	
	#endregion
}
