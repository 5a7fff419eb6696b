/// <summary>
/// Success, Tick and Complete are other names of Ok; Failed, Cross and Error of Fail.
/// </summary>
public enum IconBadgeType
{
	None,
	ItemCount,
	CoinCount,
	Ok,
	Fail,
	Success = Ok,
	Tick = Ok,
	Complete = Ok,
	Failed = Fail,
	Cross = Fail,
	Error = Fail
}
