/// <summary>
/// A player's state of one timed reward (map gift); startTime is in GMT seconds.
/// </summary>
public class TimedRewardStatusData
{
	public enum TimedRewardStatus
	{
		NotSetted,
		New,
		Unlocked,
		Running,
		Expired,
		Collected
	}

	public string id;
	public TimedRewardStatus status;
	public long startTime;

	public TimedRewardStatusData(string anId, TimedRewardStatus aStatus, long aStartTime)
	{
		id = anId;
		status = aStatus;
		startTime = aStartTime;
	}
}
