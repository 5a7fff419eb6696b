/*
 * Describes one timed special event and loads its content from an asset bundle. The event counts
 * as active only after InitAssets or InitLocalAssets has loaded a bundle and decrypted and parsed
 * its level and map point text, and only while enabled and within its start and end times.
 * Changing url or version unloads the bundle and clears that ready state, so the assets must be
 * loaded again before the event is active. Level, reward and timed reward node lists are handed
 * back to the caller, while map points are kept here.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class SpecialEventData
{
    private string _url;
    private int _version;
    private bool _isEnabled = true;
    private long _startTime;
    private long _endTime;
    private long _minLevel;
    private string _eventName;
    private List<MapPoint> _mapPoints;
    private AssetBundle _assetBundle;
    /// <summary>
    /// Set only after a load has fully succeeded, and cleared by UnloadAssetBundle.
    /// </summary>
    private bool _isAssetsReady;

    public string downloadingUrl;
    public int downloadingVersion;

    public SpecialEventData(string eventName, string url, int version, long minLevel, long startTime, long endTime)
    {
        _eventName = eventName;
        _url = url;
        _version = version;
        _minLevel = minLevel;
        _startTime = startTime;
        _endTime = endTime;
    }

    public string eventName
    {
        get { return _eventName; }
    }

    public string url
    {
        get { return _url; }
        // Assigning the same url keeps the loaded bundle; a different one unloads it.
        set
        {
            if (_url != value)
            {
                _url = value;
                UnloadAssetBundle();
            }
        }
    }

    public int version
    {
        get { return _version; }
        set
        {
            if (_version != value)
            {
                _version = value;
                UnloadAssetBundle();
            }
        }
    }

    /// <summary>
    /// A start or end of 0 or less leaves that side open, and both comparisons are strict. E.g.
    /// start 100 and end 200 are active at 150 but not at 100 or 200.
    /// </summary>
    public bool isActive
    {
        get
        {
            if (!_isEnabled || !_isAssetsReady)
            {
                return false;
            }
            if (_startTime <= 0 && _endTime <= 0)
            {
                return true;
            }
            long gtmInSeconds = Ixtefen.Utils.GetGMTInSeconds();
            return (_startTime <= 0 || _startTime < gtmInSeconds) && (_endTime <= 0 || _endTime > gtmInSeconds);
        }
    }

    public void SetEnabled(bool enabled)
    {
        _isEnabled = enabled;
    }

    public long minLevel
    {
        get { return _minLevel; }
    }

    public long startTime
    {
        get { return _startTime; }
    }

    public long endTime
    {
        get { return _endTime; }
    }

    /// <summary>
    /// Changing the times leaves the loaded assets alone; isActive uses the new times on its next
    /// read.
    /// </summary>
    public void UpdateTime(long startTime, long endTime)
    {
        _startTime = startTime;
        _endTime = endTime;
    }

    public List<MapPoint> mapPoints
    {
        get { return _mapPoints; }
    }

    /// <summary>
    /// Every failing step returns false with all out lists null. The level list must be non-empty,
    /// while the reward lists may be empty.
    /// </summary>
    public bool InitAssets(out XmlNodeList levels, out XmlNodeList rewards, out XmlNodeList timedRewards)
    {
        levels = rewards = timedRewards = null;
        if (string.IsNullOrEmpty(_url))
        {
            return false;
        }
        // The bundle is chosen by both url and version.
        AssetBundle bundle = AssetBundleManager.GetAssetBundle(_url, _version);
        if (bundle == null)
        {
            return false;
        }
        // Stored before parsing so GetDecrtyptedTextFromBundle can read from it. If a later step
        // fails, the bundle stays held and the ready flag isn't set here.
        _assetBundle = bundle;

        string levelsText = GetDecrtyptedTextFromBundle("LevelData");
        if (levelsText == null)
        {
            return false;
        }
        XmlDocument xmlDoc = CreateXMLDocument(levelsText);
        if (xmlDoc == null)
        {
            return false;
        }
        XmlNodeList levelList = xmlDoc.GetElementsByTagName("level");
        XmlNodeList rewardList = xmlDoc.GetElementsByTagName("levelReward");
        XmlNodeList timedRewardList = xmlDoc.GetElementsByTagName("timedLevelReward");
        if (levelList == null || levelList.Count == 0)
        {
            return false;
        }

        // At least one point element is required as well.
        string mapPointsText = GetDecrtyptedTextFromBundle("MapPoints");
        if (mapPointsText == null)
        {
            return false;
        }
        xmlDoc = CreateXMLDocument(mapPointsText);
        if (xmlDoc == null)
        {
            return false;
        }
        XmlNodeList mapPointList = xmlDoc.GetElementsByTagName("point");
        if (mapPointList == null || mapPointList.Count == 0)
        {
            return false;
        }

        // The map point list is replaced only after both documents have passed their checks.
        _mapPoints = new List<MapPoint>();
        foreach (XmlNode node in mapPointList)
        {
            _mapPoints.Add(new MapPoint(node));
        }

        levels = levelList;
        rewards = rewardList;
        timedRewards = timedRewardList;
        // Set last, so isActive sees a ready event only after every step above succeeded.
        _isAssetsReady = true;

        return true;
    }

    /// <summary>
    /// Unload(true) also unloads objects already loaded from the bundle, and the ready flag is
    /// cleared with it.
    /// </summary>
    private void UnloadAssetBundle()
    {
        if (_assetBundle == null)
        {
            return;
        }
        _assetBundle.Unload(true);
        _assetBundle = null;
        _isAssetsReady = false;
    }

    public AssetBundle assetBundle
    {
        get { return _assetBundle; }
    }

    /// <summary>
    /// Loads a text asset by name and decrypts its bytes with the key from UserDData.GP22; a
    /// missing bundle or asset gives null.
    /// </summary>
    private string GetDecrtyptedTextFromBundle(string assetName)
    {
        if (_assetBundle == null)
        {
            return null;
        }
        TextAsset textAsset = (TextAsset)_assetBundle.LoadAsset(assetName, typeof(TextAsset));
        if (textAsset == null)
        {
            return null;
        }
        return Crypto.Decrypt(textAsset.bytes, UserDData.GP22());
    }

    /// <summary>
    /// Clearing XmlResolver stops the parser from fetching external resources named in the text.
    /// Parse errors are logged as warnings and turned into null, so callers just return false.
    /// </summary>
    private XmlDocument CreateXMLDocument(string xmlText)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        try
        {
            xmlDoc.LoadXml(xmlText);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("XML Parse Error: " + ex);
            return null;
        }
        return xmlDoc;
    }

    /// <summary>
    /// Follows the same steps as InitAssets, but takes the bundle from CNAssetBundleManager by
    /// event name rather than by url and version, so an empty event name fails at once.
    /// </summary>
    public bool InitLocalAssets(out XmlNodeList levels, out XmlNodeList rewards, out XmlNodeList timedRewards)
    {
        levels = rewards = timedRewards = null;
        if (string.IsNullOrEmpty(eventName))
        {
            return false;
        }
        AssetBundle bundle = CNAssetBundleManager.GetLocalBundle(eventName);
        if (bundle == null)
        {
            return false;
        }
        _assetBundle = bundle;

        string levelsText = GetDecrtyptedTextFromBundle("LevelData");
        if (levelsText == null)
        {
            return false;
        }
        XmlDocument xmlDoc = CreateXMLDocument(levelsText);
        if (xmlDoc == null)
        {
            return false;
        }
        XmlNodeList levelList = xmlDoc.GetElementsByTagName("level");
        XmlNodeList rewardList = xmlDoc.GetElementsByTagName("levelReward");
        XmlNodeList timedRewardList = xmlDoc.GetElementsByTagName("timedLevelReward");
        if (levelList == null || levelList.Count == 0)
        {
            return false;
        }

        string mapPointsText = GetDecrtyptedTextFromBundle("MapPoints");
        if (mapPointsText == null)
        {
            return false;
        }
        xmlDoc = CreateXMLDocument(mapPointsText);
        if (xmlDoc == null)
        {
            return false;
        }
        XmlNodeList mapPointList = xmlDoc.GetElementsByTagName("point");
        if (mapPointList == null || mapPointList.Count == 0)
        {
            return false;
        }

        _mapPoints = new List<MapPoint>();
        foreach (XmlNode node in mapPointList)
        {
            _mapPoints.Add(new MapPoint(node));
        }

        levels = levelList;
        rewards = rewardList;
        timedRewards = timedRewardList;
        _isAssetsReady = true;

        return true;
    }

    public enum MapPointType
    {
        Level,
        Chest
    }

    /// <summary>
    /// One marker on the event map, read from a point element.
    /// </summary>
    public struct MapPoint
    {
        public MapPointType type;
        public int level;
        public string id;
        public Vector2 position;

        /// <summary>
        /// Every field gets a default first, because a struct constructor must assign all of them,
        /// and missing elements keep those defaults. The type is an integer cast to MapPointType,
        /// e.g. 1 gives Chest, and int.Parse throws on non-numeric text.
        /// </summary>
        public MapPoint(XmlNode node)
        {
            type = MapPointType.Level;
            level = 0;
            id = null;
            position = Vector2.zero;

            foreach (XmlNode child in node.ChildNodes)
            {
                string name = child.Name;
                if (name == "type")
                {
                    type = (MapPointType)int.Parse(child.InnerText);
                }
                else if (name == "level")
                {
                    level = int.Parse(child.InnerText);
                }
                else if (name == "id")
                {
                    id = child.InnerText;
                }
                else if (name == "pos")
                {
                    position = Ixtefen.Utils.ParseVector2(child.InnerText);
                }
            }
        }
    }
}
