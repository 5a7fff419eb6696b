/// <summary>
/// Kinds of collider a shape can use; the one member is BoxCollider.
/// </summary>
public enum ShapeColliderType
{
	BoxCollider
}
