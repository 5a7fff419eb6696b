/// <summary>
/// The two kinds of popup: a normal one or one filling the screen.
/// </summary>
public enum PopupType
{
	Normal,
	FullScreen
}
