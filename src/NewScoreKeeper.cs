/// <summary>
/// Computes a level score from slices, combos, bonus catches and leftover moves, and sets the three
/// star thresholds at construction. The constructor fixes sliceQuantum, starScores and
/// guaranteedScore, stores the callback and makes itself the static current. Each Add method adds
/// points to the _score struct and calls ScoreUpdated, which passes a copy of the struct to the
/// callback. After EnableHistory, AddSliceScore appends a snapshot per slice, and
/// RewindOneStepInHistory steps back through them via ReplaceInnerScore. Reset zeroes the score but
/// keeps the history's first, empty entry.
/// </summary>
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

	public NewScoreKeeper(bool isNinjaMode, int targetSlashCount, float targetPercentage, int levelNumber, int? overrideBaseScore, float? difficultyModifier, NewScoreKeeper.OnScoreUpdate onScoreUpdate, int minStars = 1) {
		this._targetPercentage = targetPercentage;
		targetSlashCount = UnityEngine.Mathf.Clamp(targetSlashCount, 5, 7);
		// The quantum count is one more than the slash count, less one in ninja mode. Example: 5 slashes
		// gives 6 steps, sliceQuantum 1/6; in ninja mode 5 steps, 0.2.
		float quantumCount = (targetSlashCount <= 1) ? targetSlashCount : (targetSlashCount + 1f);
		if (isNinjaMode && quantumCount > 1f) {
			quantumCount -= 1f;
		}
		this.sliceQuantum = 1f / quantumCount;
		int baseScore = 0;
		if (overrideBaseScore.HasValue) {
			baseScore = overrideBaseScore.Value;
		} else {
			float shortCountBoost;
			if (difficultyModifier.HasValue) {
				// With a difficulty modifier the short-count boost is skipped: 6 quanta gives
				// 60000 / 6 + 3000 = 13000, and a modifier of 1.5 makes that 19500.
				baseScore = (int)((this.maxSliceScore * this.sliceQuantum + 3000f) * difficultyModifier.Value * 1f);
			} else {
				shortCountBoost = 1f;
				// Only the lowest clamped count, 5, gets the 1.25 boost: 60000 / 6 * 1.25 + 3000 =
				// 15500, while 7 slashes give 60000 / 8 + 3000 = 10500.
				if (targetSlashCount <= 5f) {
					shortCountBoost = 1.25f;
				}
				baseScore = (int)((this.maxSliceScore * this.sliceQuantum * shortCountBoost + 3000f) * 1f);
			}
		}
		// One star needs baseScore, three stars 2.2 times that, and two stars 0.77 of the
		// three-star value; a base of 15500 gives 34100 and about 26257.
		this.starScores[0] = baseScore;
		this.starScores[2] = (int)(this.starScores[0] * 2.2f);
		this.starScores[1] = (int)(this.starScores[2] * 0.77f);
		// A minStars of 0 or below leaves guaranteedScore at 0, so AddSliceScore adds no
		// guaranteed share per slice.
		if (minStars == 1) {
			this.guaranteedScore = this.starScores[0];
		} else if (minStars == 2) {
			this.guaranteedScore = this.starScores[1];
		} else if (minStars >= 3) {
			this.guaranteedScore = this.starScores[2];
		}
		// Each new instance replaces current, so it refers to the last one constructed.
		NewScoreKeeper.current = this;
		this.onScoreUpdateFunc = onScoreUpdate;
	}

	public void ReplaceInnerScore(NewScoreKeeper.NewScore aScore) {
		this._score = aScore;
		this.ScoreUpdated();
	}

	/// <summary>
	/// Counts the thresholds reached; a total below starScores[0] gives 0, and with base 15500 a
	/// total of 30000 gives 2.
	/// </summary>
	public int numStars {
		get {
			int stars = 0;
			int totalScore = this.score.totalScore;
			for (int i = 0; i < 3; i++) {
				if (this.starScores[i] <= totalScore) {
					stars = i + 1;
				}
			}
			return stars;
		}
	}

	private void ScoreUpdated() {
		if (this.onScoreUpdateFunc != null) {
			this.onScoreUpdateFunc(this._score);
		}
	}

	public void AddSliceScore(float remainingPercentage, float lastCutPercent, int combo) {
		// The share of the cuttable area above the target that the last cut took: target 0.3 and a
		// cut of 0.35 give 0.5; Clamp01 caps larger cuts at 1.
		float cutRatio = lastCutPercent / (1f - this._targetPercentage);
		cutRatio = UnityEngine.Mathf.Clamp01(cutRatio);
		// Quadratic, so one large cut beats several small ones. Example: cutRatio 0.5 gives 15000.
		float cutScore = cutRatio * cutRatio * this.maxSliceScore;
		int quantaCount = (int)UnityEngine.Mathf.Floor(cutRatio / this.sliceQuantum);
		if (quantaCount > 1) {
			// Extra 4000 * quantum for every whole quantum beyond the first. Example: quantum 0.2,
			// cutRatio 0.65: 3 quanta, 4000 * 0.2 * 2 = 1600.
			int extraQuantaScore = (int)(4000f * this.sliceQuantum * (quantaCount - 1));
			cutScore += extraQuantaScore;
		}
		this._score.sliceScore += (int)(cutScore * 1f);
		this._score.sliceScore += (int)(cutRatio * this.guaranteedScore);
		if (lastCutPercent > 0.0025f) {
			if (combo > 0) {
				if (cutScore > 0f) {
					this._score.comboExtraSliceScore += (int)(cutScore * (0.1f * combo * 1f));
				}
				// Five points per 0.25% of area per combo level: a 5% cut at combo 2 gives 20 * 2
				// * 5 = 200.
				this._score.comboBaseScore += (int)(lastCutPercent / 0.0025f * combo * 5f * 1f);
			}
			if (remainingPercentage < this._targetPercentage && remainingPercentage >= 0f && this._targetPercentage >= 0f && this._targetPercentage <= 1f) {
				float maxFinishBonus = 5000f;
				float halfTarget = this._targetPercentage * 0.5f;
				float passedTarget = this._targetPercentage - remainingPercentage;
				// The ratio is 1 when the remainder is at or below half the target, else linear
				// between target and half target: target 0.4 and remaining 0.3 give 0.1 / 0.2 =
				// 0.5.
				float finishRatio = (remainingPercentage > halfTarget) ? (passedTarget / (this._targetPercentage - halfTarget)) : 1f;
				if (finishRatio < 1f && cutRatio > this.sliceQuantum) {
					finishRatio += cutRatio - this.sliceQuantum;
				}
				finishRatio = UnityEngine.Mathf.Clamp01(finishRatio);
				float finishScore = finishRatio * maxFinishBonus;
				// Assigned rather than added, so a later qualifying cut replaces the earlier
				// finish bonus.
				this._score.lastSliceScore = (int)(finishScore * 1f);
			}
		}
		// Once the target is passed, raises the total to 10 above guaranteedScore: guaranteed
		// 15500 and total 14000 add 1510, giving 15510.
		if (remainingPercentage < this._targetPercentage && this._score.totalScore < this.guaranteedScore) {
			this._score.lastSliceScore += this.guaranteedScore - this._score.totalScore + 10;
		}
		this.ScoreUpdated();
		this.PushScoreToHistory();
	}

	public void AddBonusCaughtScore() {
		float bonusScore = 500f;
		this._score.bonusCatchScore += (int)(bonusScore * 1f);
		this.ScoreUpdated();
	}

	public void AddNinjaScoreFromExtraMoves(int totalMoves, int movesLeft) {
		// Replaces any earlier value: 5 of 20 moves left gives 10000 * 5 / 20 = 2500.
		float extraMoveScore = 10000f * movesLeft / totalMoves;
		this._score.extraMoveScore = (int)(extraMoveScore * 1f);
		this.ScoreUpdated();
	}

	public void Reset() {
		this._score = default(NewScoreKeeper.NewScore);
		if (this.scoreHistory != null) {
			this.scoreHistory.RemoveRange(1, this.scoreHistory.Count - 1);
		}
		this.ScoreUpdated();
	}

	public void EnableHistory() {
		if (this.scoreHistory == null) {
			// Seeding an empty score lets a rewind return to zero after the first slice; a repeat
			// call keeps the existing history.
			this.scoreHistory = new System.Collections.Generic.List<NewScoreKeeper.NewScore>(10);
			this.scoreHistory.Add(default(NewScoreKeeper.NewScore));
		}
	}

	public bool RewindOneStepInHistory() {
		if (this.scoreHistory != null) {
			int count = this.scoreHistory.Count;
			// The first entry is never removed, so rewinding stops at the empty score and returns
			// false there.
			if (count > 1) {
				NewScoreKeeper.NewScore aScore = this.scoreHistory[count - 2];
				this.scoreHistory.RemoveAt(count - 1);
				this.ReplaceInnerScore(aScore);
				return true;
			}
		}
		return false;
	}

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
