using UnityEngine;
using System;
using System.IO;
using System.Xml;
public class GamePackageInfo
{
    public const string INFO_NAME = "packageInfo";
    public const string INFO_PATH = "/CN/Tools/PackageInfo/Resources/";

    #region xml node name
    const string ROOT_NODE_NAME = "Info";
    #endregion

    private static string infoDocPath;
    public static string InfoDocPath
    {
        get
        {
            if (string.IsNullOrEmpty(infoDocPath))
            {
                infoDocPath = Application.dataPath + INFO_PATH + InfoDocName + ".xml";
            }
            return infoDocPath;
        }
    }

    public static string InfoDocName
    {
        get
        {
            return "packageInfo_" + GamePackageInfo.targetName;
        }
    }

    public static string targetName
    {
        get
        {
            string curPlatform = "ios";

#if UNITY_ANDROID
            curPlatform = "android";
#endif

            return curPlatform;
        }
    }

    static GamePackageInfo instance;

    public static GamePackageInfo Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GamePackageInfo();
            }
            return instance;
        }
    }

    public static bool IsExist
    {
        get
        {
            return File.Exists(InfoDocPath);
        }
    }

    public static string PackageName
    {
        get
        {
            if (Instance != null)
            {
                return Instance.packageName;
            }
            return string.Empty;
        }
        set
        {
            if (Instance != null)
            {
                Instance.packageName = value;
            }
        }
    }

    public static string BundleIndentifer
    {
        get
        {
            return Application.bundleIdentifier;
        }
    }

    public static string SettingBundleIndentifer
    {
        get
        {
            if (GamePackageInfo.Instance != null)
            {
                return Instance.settingBundleIndentifer;
            }
            return string.Empty;
        }
        set
        {
            if (GamePackageInfo.Instance != null)
            {
                Instance.settingBundleIndentifer = value;
            }
        }
    }

    public static string VersionCode
    {
        get
        {
            if (Instance != null)
            {
                return Instance.versionCode;
            }
            return string.Empty;
        }
        set
        {
            if (Instance != null)
            {
                Instance.versionCode = value;
            }
        }
    }

    public static string BuildNumber
    {
        get
        {
            if (Instance != null)
            {
                return Instance.buildNumber;
            }
            return string.Empty;
        }
        set
        {
            if (Instance != null)
            {
                Instance.buildNumber = value;
            }
        }
    }
    public static long UpdateTimeStamp
    {
        get
        {
            if (Instance != null)
            {
                return Instance.updateTimeStamp;
            }
            return 0;
        }
        set
        {
            if (Instance != null)
            {
                Instance.updateTimeStamp = value;
            }
        }
    }

    XmlDocument doc;
    XmlNode rootNode;

    string packageName;

    //here is the Info.plist CFBundleIdentifier
    string settingBundleIndentifer;

    string buildNumber;
    string versionCode;

    long updateTimeStamp;

    public GamePackageInfo()
    {
        if (!LoadLocalData())
        {
            Debug.LogError(">>> Load local PackageInfo failed, create defualt data!");
            CreateDefaultData();
        }
    }

    public bool LoadLocalData()
    {
        TextAsset informationAsset = Resources.Load<TextAsset>(InfoDocName);
        if (informationAsset != null)
        {
            doc = new XmlDocument();
            doc.LoadXml(informationAsset.text);
            rootNode = doc.SelectSingleNode(ROOT_NODE_NAME);
            if (rootNode != null)
            {
                packageName = this.rootNode.GetStringFromChild("packageName");
                settingBundleIndentifer = this.rootNode.GetStringFromChild("bundleIndentifer");

                buildNumber = this.rootNode.GetStringFromChild("buildNumber");
                versionCode = this.rootNode.GetStringFromChild("versionCode");

                updateTimeStamp = this.rootNode.GetIntFromChild("updateTimeStamp");

                return true;
            }
        }

        return false;
    }

    void CreateDefaultData()
    {
        packageName = Application.productName;
        settingBundleIndentifer = Application.bundleIdentifier;

        this.versionCode = Application.version;
        buildNumber = "1";

        this.updateTimeStamp = Duello.Utils.GetTimeStampInSeconds(System.DateTime.Now);
    }

    public void SaveDoc()
    {
        if (this.doc == null)
        {
            this.doc = new XmlDocument();
        }

        if (this.rootNode == null)
        {
            rootNode = doc.CreateNode(XmlNodeType.Element, GamePackageInfo.ROOT_NODE_NAME, string.Empty); ;
            doc.AppendChild(rootNode);
        }

        doc.SetNodeValue(this.rootNode, "packageName", this.packageName);
        doc.SetNodeValue(this.rootNode, "bundleIndentifer", this.settingBundleIndentifer);

        doc.SetNodeValue(this.rootNode, "buildNumber", this.buildNumber);
        doc.SetNodeValue(this.rootNode, "versionCode", this.versionCode);

        doc.SetNodeValue(this.rootNode, "updateTimeStamp", this.updateTimeStamp);

        doc.Save(GamePackageInfo.InfoDocPath);
        Debug.Log(">>>>> Save package Info at: " + GamePackageInfo.infoDocPath);
    }

    public static void SaveToXML()
    {
        if (GamePackageInfo.Instance != null)
        {
            GamePackageInfo.Instance.SaveDoc();
        }
    }
}
