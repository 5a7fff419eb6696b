/// <summary>
/// An item refill timer that also records which roadblock and mode it belongs to and exposes them
/// to code receiving the timer. The countdown itself is inherited unchanged.
/// </summary>
public class RoadblockTimer : InGameItemTimer
{
    private LevelMode _levelMode;
    private string _roadblockId;

    public RoadblockTimer(string name, LevelMode levelMode, string roadblockId, InGameItem roadblockItem) : base(name, roadblockItem)
    {
        _levelMode = levelMode;
        _roadblockId = roadblockId;
    }

    public LevelMode levelMode
    {
        get { return _levelMode; }
    }

    public string roadblockId
    {
        get { return _roadblockId; }
    }
}
