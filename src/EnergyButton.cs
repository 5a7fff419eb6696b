/// <summary>
/// The board's energy button.
/// </summary>
public class EnergyButton : GameBoardButton {
}
