/// <summary>
/// Stored as an int in the level data ("bonus": type,rate pairs).
/// </summary>
public enum BonusType
{
	None,
	Bamboo,
	Shield,
	Ice,
	Bomb
}
