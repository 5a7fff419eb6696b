/// <summary>
/// Holds the runtime state of one stock of an item: how many are owned and when its current refill
/// began. Unity serializes the count and the start time but not the settings. Settings are linked
/// both ways through _SetSettings, so InGameItemSettings can name this item when it raises a change
/// event. After deserialization the settings stay null until _SetSettings is called again.
/// </summary>
[System.Serializable]
public class InGameItem
{
    [UnityEngine.SerializeField]
    private int _count;
    [UnityEngine.SerializeField]
    private long _fillStartTime;

    [System.NonSerialized]
    private InGameItemSettings _settings;

    /// <summary>
    /// A negative count is raised to 0, and a null settings argument leaves the item unlinked.
    /// </summary>
    public InGameItem(int count, long fillStartTime, InGameItemSettings settings)
    {
        if (count < 0)
        {
            count = 0;
        }
        _count = count;
        _fillStartTime = fillStartTime;
        if (settings != null)
        {
            _SetSettings(settings);
        }
    }

    public int count
    {
        get { return _count; }
    }

    public long fillStartTime
    {
        get { return _fillStartTime; }
    }

    public InGameItemSettings settings
    {
        get { return _settings; }
    }

    /// <summary>
    /// Unlike the constructor, this stores count as given and only raises a negative fill start
    /// time to 0; silence skips the InGameItemChanged event.
    /// </summary>
    public void _Change(int count, long fillStartTime, bool silence = false)
    {
        _count = count;
        if (fillStartTime < 0L)
        {
            fillStartTime = 0L;
        }
        _fillStartTime = fillStartTime;
        if (!silence)
        {
            EventManager.InGameItemChanged(this);
        }
    }

    public void _SetSettings(InGameItemSettings settings)
    {
        // The settings point back to this item first, because their own _Change reports the change
        // through that link.
        settings._SetInGameItem(this);
        _settings = settings;
    }
}
