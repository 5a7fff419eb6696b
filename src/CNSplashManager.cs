/*
 * Runs the splash flow. On the WeiXin channel a partner splash stays up for 5 seconds first, and
 * both paths then go through NormalLoadingSetting. The opening comic plays only when a PlayerPrefs
 * flag is unset; later launches go straight to LoadNextScene. The menu scene loads asynchronously
 * 1 second after LoadNextScene, or 2 seconds after the comic completes.
 */
using UnityEngine;
using Holoville.HOTween;

public class CNSplashManager : MonoBehaviour
{
    private const string KEY_COMIC_DID_SHOW = "comic_did_show";

    private bool isShowOpening = false;

    public OpeningComic m_comic;

    public TMPro.TextMeshPro loadingLabel;

    // 音效/合作方 logo
    public WeiXinSplash weiXinSplash;

    void Awake()
    {
        loadingLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/LOADING"); 

        // WeiXin Chanel!
        if (CNUIShowHelper.isWeiXinChannel)
        {
            ShowWeiXinSplash();
        }
        else
        {
            if (m_comic != null)
            {
                m_comic.gameObject.SetActive(true);
            }

            if (weiXinSplash != null)
            {
                weiXinSplash.gameObject.SetActive(false);
            }

            NormalLoadingSetting();     // 正常的初始化进入游戏界面的流程
        }
    }

    void ShowWeiXinSplash()
    {
        if (m_comic != null)
        {
            m_comic.gameObject.SetActive(false);
        }

        if (weiXinSplash != null)
        {
            weiXinSplash.gameObject.SetActive(true);
        }

        // Invoke works by method name, so the string must match AfterWeiXinSplash exactly.
        Invoke("AfterWeiXinSplash", 5f);
    }

    void AfterWeiXinSplash()
    {
        if (weiXinSplash != null)
        {
            weiXinSplash.gameObject.SetActive(false);
        }

        NormalLoadingSetting();                 // 正常的初始化进入游戏界面的流程
    }

    void NormalLoadingSetting()
    {
        SetLoadingComponent();
        ShowFormalGameLoading();
    }

    void SetLoadingComponent()
    {
        isShowOpening = true;
        // The flag is written before the comic plays, so quitting during the comic still skips it
        // on the next launch.
        int didShow = PlayerPrefs.GetInt(KEY_COMIC_DID_SHOW, 0);
        if (didShow > 0)
        {
            isShowOpening = false;
            if (m_comic != null)
            {
                m_comic.gameObject.SetActive(false);
            }
        }
        else
        {
            // Show opening comic
            if (m_comic != null)
            {
                m_comic.gameObject.SetActive(true);
            }
            PlayerPrefs.SetInt(KEY_COMIC_DID_SHOW, 1);
        }
    }

    void ShowFormalGameLoading()
    {
        if (isShowOpening)
        {
            ShowOpening();
        }
        else
        {
            LoadNextScene();
        }
    }

	// Use this for initialization
	void Start ()
    {
    }

    /// <summary>
    /// Only hands OnComicComplete to the comic; loading goes on from that callback.
    /// </summary>
    public void ShowOpening()
    {
        if (m_comic != null)
        {
            m_comic.StartComic(OnComicComplete);
        }
    }

    private void OnComicComplete()
    {
        m_comic.gameObject.SetActive(false);
        Invoke("LoadNextScene", 1.0f);
    }

    public void LoadNextScene()
    {
        Invoke("GotoMenu", 1.0f);        
    }

    private void GotoMenu()
    {
        SceneController.LoadSceneAsync("Menu");
    }

    /// <summary>
    /// Loads cloud data and then goes to the menu; the id passed to OnCloudDataLoaded is not used.
    /// </summary>
    private void CheckCouldData()
    {
        CloudDataManager.Load(OnCloudDataLoaded);
    }

    private void OnCloudDataLoaded(string newID)
    {
        GotoMenu();
    }
}
