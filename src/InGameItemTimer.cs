/// <summary>
/// Counts down to the end of an item's current refill period, which is its fill start time plus the
/// time cost amount; e.g. 1000 + 300 gives 1300. The item must already have settings linked. When
/// the time passes, the timer raises TimerIsUp first. If auto-fill is on and the item is below its
/// maximum, it then restarts using the fill start time the item holds after that event; otherwise
/// it stops.
/// </summary>
public class InGameItemTimer : Timer
{
    protected InGameItem _item;

    public InGameItemTimer(string name, InGameItem inGameItem) : base(name, inGameItem.fillStartTime + inGameItem.settings.timeCost.amount)
    {
        _item = inGameItem;
    }

    public InGameItem item
    {
        get { return _item; }
    }

    protected override void OnTimeIsUp()
    {
        _isTimeUp = true;
        EventManager.TimerIsUp(this);

        if (_item.settings.timeCost.autoFillEnabled && _item.count < _item.settings.maxAmount)
        {
            SetEndTime(_item.fillStartTime + _item.settings.timeCost.amount);
            StartTimer();
        }
        else
        {
            StopTimer();
        }
    }
}
