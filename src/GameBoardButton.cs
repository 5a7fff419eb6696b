using UnityEngine;

/// <summary>
/// A button of the in-game board (pause, energy, boosters), laid out by the board.
/// </summary>
public class GameBoardButton : Button {

	public void SetPostionAndScale (Vector3 position, float scale) {
		transform.localPosition = position;
		transform.localScale = new Vector3(scale, scale, 1f);
	}
}
