/// <summary>
/// Gives a coin type's name as the text of its enum member name.
/// </summary>
public class Coin {

  public static string GetCoinName(CoinType type) {
    return type.ToString();
  }

}
