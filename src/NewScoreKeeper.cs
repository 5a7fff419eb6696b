public class NewScoreKeeper {
	private const float mainScoreMultiplier = 1f;

	public float _targetPercentage;

	private NewScoreKeeper.NewScore _score = default(NewScoreKeeper.NewScore);

	private float maxSliceScore = 60000f;

	private int guaranteedScore;

	private float sliceQuantum = 0.2f;

	public int[] starScores = new int[3];

	private NewScoreKeeper.OnScoreUpdate onScoreUpdateFunc;

	public float debugRatio = 0f;

	public static NewScoreKeeper current = null;

	private System.Collections.Generic.List<NewScoreKeeper.NewScore> scoreHistory;

	public NewScore score {
		get {
			return this._score;
		}
	}

	/// <summary>
	/// Builds the three star thresholds for one level and registers itself as the current keeper.
	/// targetSlashCount is forced into 5..7, so the "&lt;= 1" branch below never runs for it.
	/// </summary>
	public NewScoreKeeper(bool isNinjaMode, int targetSlashCount, float targetPercentage, int levelNumber, int? overrideBaseScore, float? difficultyModifier, NewScoreKeeper.OnScoreUpdate onScoreUpdate, int minStars = 1) {
		this._targetPercentage = targetPercentage;
		targetSlashCount = UnityEngine.Mathf.Clamp(targetSlashCount, 5, 7);
		// Quantum is one more than the slash count, less one in ninja mode. Example: 5 slashes
		// gives 6 steps, sliceQuantum 1/6; in ninja mode 5 steps, 0.2.
		float num = (targetSlashCount <= 1) ? ((float)targetSlashCount) : ((float)targetSlashCount + 1f);
		if (isNinjaMode && num > 1f) {
			num -= 1f;
		}
		this.sliceQuantum = 1f / num;
		int num2 = 0;
		if (overrideBaseScore.HasValue) {
			num2 = overrideBaseScore.Value;
		} else {
			float num3;
			if (difficultyModifier.HasValue) {
				// With a difficulty modifier the short-count 1.25 boost is not applied; the
				// modifier scales the whole base, including the 3000 flat part.
				float? num4 = (!difficultyModifier.HasValue) ? null : new float?((this.maxSliceScore * this.sliceQuantum + 3000f) * difficultyModifier.Value);
				float? num5 = (num4 == null) ? null : new float?(num4.Value * 1f);
				float? num6 = num5;
				num2 = (int)num6.Value;
			} else {
				num3 = 1f;
				if ((float)targetSlashCount <= 5f) {
					num3 = 1.25f;
				}
				// Example: 5 slashes, not ninja: 60000 * (1/6) * 1.25 + 3000 = 15500 for one star.
				num2 = (int)((this.maxSliceScore * this.sliceQuantum * num3 + 3000f) * 1f);
			}
		}
		this.starScores[0] = num2;
		// Three stars is 2.2x one star and two stars is 0.77x three stars. Example: 15500 gives
		// 34100 and 26257.
		this.starScores[2] = (int)((float)this.starScores[0] * 2.2f);
		this.starScores[1] = (int)((float)this.starScores[2] * 0.77f);
		// minStars values below 1 leave guaranteedScore at 0, so no top-up is ever added.
		if (minStars == 1) {
			this.guaranteedScore = this.starScores[0];
		} else if (minStars == 2) {
			this.guaranteedScore = this.starScores[1];
		} else if (minStars >= 3) {
			this.guaranteedScore = this.starScores[2];
		}
		NewScoreKeeper.current = this;
		this.onScoreUpdateFunc = onScoreUpdate;
	}

	public void ReplaceInnerScore(NewScoreKeeper.NewScore aScore) {
		this._score = aScore;
		this.ScoreUpdated();
	}

	/// <summary>
	/// Counts how many thresholds totalScore has reached; this relies on starScores being
	/// ascending, which the 2.2 / 0.77 factors keep.
	/// </summary>
	public int numStars {
		get {
			int num = 0;
			int totalScore = this.score.totalScore;
			for (int i = 0; i < 3; i++) {
				if (this.starScores[i] <= totalScore) {
					num = i + 1;
				}
			}
			return num;
		}
	}

	private void ScoreUpdated() {
		if (this.onScoreUpdateFunc != null) {
			this.onScoreUpdateFunc(this._score);
		}
	}

	/// <summary>
	/// Scores one cut. lastCutPercent is normalised against the area that may be removed (1 -
	/// target), so a cut taking all of it scores the full maxSliceScore.
	/// </summary>
	public void AddSliceScore(float remainingPercentage, float lastCutPercent, int combo) {
		// A target of exactly 1 divides by zero; Clamp01 then maps +Infinity to 1 and NaN to 0.
		float num = lastCutPercent / (1f - this._targetPercentage);
		num = UnityEngine.Mathf.Clamp01(num);
		// Quadratic, so one large cut beats several small ones. Example: num 0.5 gives 15000.
		float num2 = num * num * this.maxSliceScore;
		int num3 = (int)UnityEngine.Mathf.Floor(num / this.sliceQuantum);
		if (num3 > 1) {
			// Extra 4000 * quantum for every whole quantum beyond the first. Example: quantum 0.2,
			// num 0.65: 3 quanta, 4000 * 0.2 * 2 = 1600.
			int num4 = (int)(4000f * this.sliceQuantum * (float)(num3 - 1));
			num2 += (float)num4;
		}
		this._score.sliceScore += (int)(num2 * 1f);
		// Spreads the guaranteed score across cuts in proportion to their size.
		this._score.sliceScore += (int)(num * (float)this.guaranteedScore);
		// Cuts at or below 0.25% earn no combo or finishing bonus.
		if (lastCutPercent > 0.0025f) {
			if (combo > 0) {
				if (num2 > 0f) {
					this._score.comboExtraSliceScore += (int)(num2 * (0.1f * (float)combo * 1f));
				}
				// 5 points per 0.25% cut, times the combo. Example: 5% cut at combo 2: 20 * 2 * 5
				// = 200.
				this._score.comboBaseScore += (int)(lastCutPercent / 0.0025f * (float)combo * 5f * 1f);
			}
			// The finishing bonus applies only once the remaining area is below target, and
			// lastSliceScore is overwritten, not added to.
			if (remainingPercentage < this._targetPercentage && remainingPercentage >= 0f && this._targetPercentage >= 0f && this._targetPercentage <= 1f) {
				float num5 = 5000f;
				float num6 = this._targetPercentage * 0.5f;
				float num7 = this._targetPercentage - remainingPercentage;
				// Full bonus when the remainder is at or below half the target, linear above that.
				// Example: target 0.2, remaining 0.15: 0.05 / 0.1 = 0.5, so 2500 before the
				// cut-size extra.
				float num8 = (remainingPercentage > num6) ? (num7 / (this._targetPercentage - num6)) : 1f;
				if (num8 < 1f && num > this.sliceQuantum) {
					num8 += num - this.sliceQuantum;
				}
				num8 = UnityEngine.Mathf.Clamp01(num8);
				float num9 = num8 * num5;
				this._score.lastSliceScore = (int)(num9 * 1f);
			}
		}
		// Tops up the score to 10 over the guaranteed threshold once the target is passed, so the
		// level always ends with at least minStars.
		if (remainingPercentage < this._targetPercentage && this._score.totalScore < this.guaranteedScore) {
			this._score.lastSliceScore += this.guaranteedScore - this._score.totalScore + 10;
		}
		this.ScoreUpdated();
		this.PushScoreToHistory();
	}

	public void AddBonusCaughtScore() {
		float num = 500f;
		this._score.bonusCatchScore += (int)(num * 1f);
		this.ScoreUpdated();
	}

	public void AddNinjaScoreFromExtraMoves(int totalMoves, int movesLeft) {
		// Assigns rather than adds, so calling it again replaces the earlier value. A totalMoves
		// of 0 makes a non-finite float, and the int cast is then undefined.
		float num = 10000f * (float)movesLeft / (float)totalMoves;
		this._score.extraMoveScore = (int)(num * 1f);
		this.ScoreUpdated();
	}

	/// <summary>
	/// Keeps only the blank first entry in history, so rewinding cannot go past a fresh start.
	/// </summary>
	public void Reset() {
		this._score = default(NewScoreKeeper.NewScore);
		if (this.scoreHistory != null) {
			this.scoreHistory.RemoveRange(1, this.scoreHistory.Count - 1);
		}
		this.ScoreUpdated();
	}

	/// <summary>
	/// Seeds the history with an empty score so the first cut can be rewound back to zero.
	/// </summary>
	public void EnableHistory() {
		if (this.scoreHistory == null) {
			this.scoreHistory = new System.Collections.Generic.List<NewScoreKeeper.NewScore>(10);
			this.scoreHistory.Add(default(NewScoreKeeper.NewScore));
		}
	}

	/// <summary>
	/// Restores the entry before the newest one and drops the newest; it never removes the blank
	/// first entry.
	/// </summary>
	public bool RewindOneStepInHistory() {
		if (this.scoreHistory != null) {
			int count = this.scoreHistory.Count;
			if (count > 1) {
				NewScoreKeeper.NewScore aScore = this.scoreHistory[count - 2];
				this.scoreHistory.RemoveAt(count - 1);
				this.ReplaceInnerScore(aScore);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only AddSliceScore pushes, so bonus-catch and extra-move points are not recorded on their
	/// own and disappear on rewind.
	/// </summary>
	private void PushScoreToHistory() {
		if (this.scoreHistory != null) {
			this.scoreHistory.Add(this._score);
		}
	}

	public override string ToString() {
		return string.Format("sliceScore: {0}, comboExtraSliceScore: {1}, comboBaseScore: {2}, bonusCatchScore: {3}, extraPercentScore: {4}, extraMoveScore: {5}. totalScore: {6}", new object[]
		{
			this._score.sliceScore,
			this._score.comboExtraSliceScore,
			this._score.comboBaseScore,
			this._score.bonusCatchScore,
			this._score.lastSliceScore,
			this._score.extraMoveScore,
			this._score.totalScore
		});
	}

	public delegate void OnScoreUpdate(NewScoreKeeper.NewScore score);

	public struct NewScore {
		public int sliceScore;

		public int comboExtraSliceScore;

		public int comboBaseScore;

		public int bonusCatchScore;

		public int lastSliceScore;

		public int extraMoveScore;

		public int comboScore {
			get {
				return this.comboExtraSliceScore + this.comboBaseScore;
			}
		}

		public int totalScore {
			get {
				return this.sliceScore + this.comboBaseScore + this.comboExtraSliceScore + this.bonusCatchScore + this.lastSliceScore + this.extraMoveScore;
			}
		}
	}
}
