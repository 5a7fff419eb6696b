/*
 * Stretches a three-piece background around a TextMeshPro label: the middle sprite scales with the
 * text width and the end pieces are placed at its edges. Widths are read in Awake, so SetText
 * needs Awake to have run first.
 */
using UnityEngine;
using Ixtefen;

public class FlexableLabel : MonoBehaviour {

	private float leftW;
	private float rightW;
	private float midW;
	private string _text;

	[Header("Linked Objects")]
	public TMPro.TextMeshPro label;
	public SpriteRenderer bgLeft;
	public SpriteRenderer bgRight;
	public SpriteRenderer bgMid;


	protected virtual void Awake () {
		leftW = bgLeft.sprite.bounds.size.x;
		rightW = bgRight.sprite.bounds.size.x;
		midW = bgMid.sprite.bounds.size.x;
	}

	public string text {
		get {
			return _text;
		}
		set {
			if( _text != value ){
				_text = value;
				SetText( value );
			}
		}
	}

	public void SetColors( Color bgColor, Color labelColor ) {
		bgMid.color = bgLeft.color = bgRight.color = bgColor;
		label.color = labelColor;
	}

	protected void SetText( string text ) {
		label.text = text;
		float labelW = Utils.GetTextWidth( label, true );
		float extraW = leftW * 0.25f + rightW * 0.25f + midW;
		// Example: ends 0.2 wide, middle 0.1, text 1.0: (1.0 - 0.16) / 0.1 = 8.4, never below 1;
		// the ±0.001 shifts each end slightly onto the middle.
		float dX = extraW > 0 ? Mathf.Max( ( labelW - ( leftW + rightW ) * 0.4f ) / midW, 1 ) : 0;
		bgMid.transform.localScale = new Vector3( dX, 1, 1 );
		float midAdjustW = midW * dX;
		Vector3 pos = bgLeft.transform.localPosition;
		pos.x = -midAdjustW * 0.5f - leftW * 0.5f + 0.001f;
		bgLeft.transform.localPosition = pos;
		pos = bgRight.transform.localPosition;
		pos.x = midAdjustW * 0.5f + rightW * 0.5f - 0.001f;
		bgRight.transform.localPosition = pos;
	}
}
