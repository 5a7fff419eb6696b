/*
 * Holds a title and a score, both set by the constructor.
 */
using UnityEngine;

class ScoreAnimItem {
	public string title;
	public int score;

	public ScoreAnimItem(string aTitle, int aScore) {
		title = aTitle;
		score = aScore;
	}
}
