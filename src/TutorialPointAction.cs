using UnityEngine;

/// <summary>
/// A tutorial step that points at something on the screen.
/// </summary>
public class TutorialPointAction : TutorialAction
{
	public Vector3 position;

	/// <summary>
	/// The pointer's scale; 0 until the point is set, and then no pointer is shown.
	/// </summary>
	public float scale;

	public TutorialPointAction(TutorialActionType aType, string aName) : base(aType, aName)
	{
	}

	public void SetProperties(Vector3 aPosition, float aScale)
	{
		position = aPosition;
		scale = aScale;
	}
}
