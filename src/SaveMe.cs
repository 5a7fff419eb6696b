/// <summary>
/// Decides whether a failed player is offered to save the level (continue with a shield).
/// </summary>
public static class SaveMe
{
	public enum SaveMeOfferReason
	{
		Percentage,
		BoosterUsed
	}

	/// <summary>
	/// The offer is made only when the level is this close to done (share of the shape still to cut, or boss hit points left).
	/// </summary>
	private const float maxLeftPercentToOffer = 0.3f;

	/// <summary>
	/// How many offers one play of a level may show.
	/// </summary>
	private const int maxOfferCountInLevel = 2;

	public static bool ShouldOffer(float leftPercent, LevelStats stats, out SaveMeOfferReason reason)
	{
		reason = SaveMeOfferReason.Percentage;

		if (stats.saveMeAppearCountBeforeLevelFailOrComplete >= maxOfferCountInLevel)
		{
			return false;
		}

		return leftPercent <= maxLeftPercentToOffer;
	}
}
