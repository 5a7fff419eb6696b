/// <summary>
/// Read from the settings as an int. Currency is real money.
/// </summary>
public enum CoinType
{
	Hard,
	Soft,
	Currency
}
