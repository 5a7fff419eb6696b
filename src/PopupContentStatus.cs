/// <summary>
/// Where a PopupContent is in entering or leaving the screen; it starts Invisible.
/// </summary>
public enum PopupContentStatus
{
	Invisible,
	OnEnterScreen,
	Visible,
	OnExitScreen
}
