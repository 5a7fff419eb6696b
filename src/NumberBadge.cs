/*
 * Shows an integer on a FlexableLabel, starting at "0" and redrawing only when the number changes.
 */
using UnityEngine;

public class NumberBadge : FlexableLabel {

	private int _number = 0;

	protected override void Awake () {
		base.Awake ();
		SetText( "0" );
	}

	public int number {
		get {
			return _number;
		}
		set {
			if( _number != value ){
				_number = value;
				SetText( value.ToString() );
			}
		}
	}

}
