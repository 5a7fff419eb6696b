/// <summary>
/// A countdown to a fixed end time that callers drive by passing the current time to Update, with
/// start, stop and expiry announced through EventManager. StartTimer and each Update recompute the
/// remaining time, clamped at 0, and the time getters format that last value. The base OnTimeIsUp
/// stops the timer before raising TimerIsUp, so Update fires it once; InGameItemTimer overrides it
/// to restart instead.
/// </summary>
public class Timer
{
    protected string _name;
    private long _endTime;
    protected bool _isRunning;
    protected bool _isTimeUp;
    private long _remainingTime;

    public Timer(string name, long endTime)
    {
        _name = name;
        _endTime = endTime;
    }

    public string name
    {
        get { return _name; }
    }

    public bool isRunning
    {
        get { return _isRunning; }
    }

    public bool isTimeUp
    {
        get { return _isTimeUp; }
    }

    public long endTime
    {
        get { return _endTime; }
    }

    /// <summary>
    /// Leaves the remaining time as it is; the next StartTimer or Update recomputes it.
    /// </summary>
    public void SetEndTime(long time)
    {
        _endTime = time;
    }

    public void StartTimer()
    {
        _isRunning = true;
        _isTimeUp = false;
        // Reads the clock itself here, while Update uses the time it is given.
        _remainingTime = _endTime - Ixtefen.Utils.GetGMTInSeconds();
        if (_remainingTime < 0L)
        {
            _remainingTime = 0L;
        }
        EventManager.TimerStatusChanged(this, true);
    }

    public void StopTimer()
    {
        _isRunning = false;
        EventManager.TimerStatusChanged(this, false);
    }

    public void Update(long gtmInSeconds)
    {
        if (!_isRunning)
        {
            return;
        }
        // Expiry is checked on every call while running. An override that keeps the timer running
        // with a past end time therefore runs OnTimeIsUp again on the next Update.
        _remainingTime = _endTime - gtmInSeconds;
        if (_remainingTime <= 0)
        {
            _remainingTime = 0L;
            OnTimeIsUp();
        }
    }

    /// <summary>
    /// Both getters format the remaining time from the last StartTimer or Update, not the live
    /// clock.
    /// </summary>
    public void GetTimeWithDay(out int days, out int hours, out int minutes)
    {
        Ixtefen.Utils.GetTimeWithDay(_remainingTime, out days, out hours, out minutes);
    }

    public void GetTime(out int hours, out int minutes, out int seconds)
    {
        Ixtefen.Utils.GetTime(_remainingTime, out hours, out minutes, out seconds);
    }

    protected virtual void OnTimeIsUp()
    {
        _isTimeUp = true;
        StopTimer();
        EventManager.TimerIsUp(this);
    }
}
