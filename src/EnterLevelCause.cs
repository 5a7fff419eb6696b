/// <summary>
/// IsCanSufferCost is another name of Succeed.
/// </summary>
public enum EnterLevelCause
{
	Succeed,
	NoEnoughEnergy,
	NoEnoughCoin,
	IsCanSufferCost = Succeed
}
