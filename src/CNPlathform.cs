/// <summary>
/// Names the two platforms, Android and iOS.
/// </summary>
public enum CNPlathform
{
	Android,
	IOS
}
