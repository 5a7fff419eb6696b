/*
 * Builds a one-line tip from a string whose '@'-separated segments alternate between text and
 * sprite names, shows it over a background bar for two seconds, and lays it out again on every
 * FixedUpdate. TipCreate destroys any earlier tip and builds the pieces under label into tipList.
 * SetTip places them left to right, centres the row and scales bgBar to fit. HideTip clears the
 * pieces and raises EventManager.TipHide. Item recommendation events use the booster overload,
 * which prefers a discount text while that turn's discount count is under its maximum.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Tip : MonoBehaviour {

    public GameObject tipObj;
    public GameObject label ;
    public GameObject labelModle;
    public GameObject spriteModle;
    public GameObject bgBar;
    public float tipLenght;
    public float bgBorder = 1  ;
    public TextMeshPro text;
    public Sprite[] tipSprite;
    public string tipString;
    DataManager dataManager;

    List<GameObject> tipList = new List<GameObject>();

    // Use this for initialization
    void Start () {
        dataManager = DataManager.Instance;
        bgBar.SetActive(false);
	}
	
	void FixedUpdate () {
        SetTip();
    }

    public void ShowTip(BoosterType boosterType)//显示提示
    {
        QuickItem quickItem = dataManager.GetQuickItem(boosterType);
        // The counter rises each time the discount text is used, so once it reaches
        // maxRecommendDiscountOneTurn the plain TipsText is shown instead.
        if (quickItem.isOnDiscount
            && quickItem.recommendDiscountOneTurn < quickItem.maxRecommendDiscountOneTurn)
        {
            tipString = quickItem.DiscountText;
            tipObj = TipCreate(quickItem.DiscountText);
            quickItem.recommendDiscountOneTurn++;
        }
        else
        {
            tipObj = TipCreate(quickItem.TipsText);
        }
        // TipCreate cancels any pending HideTip first, so each new tip gets its own full two
        // seconds.
        Invoke("HideTip", 2);
        bgBar.SetActive(true);
    }

    public void ShowTip(string tipString)//显示可设定tip 提示
    {
        this.tipString = tipString;
        tipObj = TipCreate(tipString);
        Invoke("HideTip", 2);
        bgBar.SetActive(true);
    }

    public void HideTip()
    {
        // Emptying tipList stops SetTip from placing pieces, and clearing tipString makes the next
        // ChangeTipText rebuild the tip.
        tipList.Clear();
        bgBar.SetActive(false);
        Destroy(tipObj);

        EventManager.TipHide();
        tipString = null;
        CancelInvoke("HideTip");
    }

    public void ChangeTipText(string str)
    {
        // Example: while "Hello" is shown, ChangeTipText("Hello") only restarts the two-second
        // timer; "Bye" hides the old tip and builds a new one.
        if(tipString == null || tipString != str)
        {
            HideTip();
            ShowTip(str);
        }
        else {
            CancelInvoke("HideTip");
            Invoke("HideTip", 2);
        }
      
    }

    void OnItemRecommend(BoosterType boosterType)
    {
        ShowTip(boosterType);
    }
    
    void OnEnable()
    {
        // Subscribes on enable and unsubscribes on both disable and destroy; removing a handler
        // that is not subscribed does nothing.
        EventManager.OnItemRecommend += OnItemRecommend;
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }

    void UnregisterEvents()
    {
        EventManager.OnItemRecommend -= OnItemRecommend;
    }

    /// <summary>
    /// 根据字符串创建包括文字和图片的提示
    /// </summary>
    /// <param name="tipString"></param>
    public GameObject TipCreate(string tipString)
    {
        this.tipString = tipString;
        tipList.Clear();
        if (tipObj != null)
        {
            Destroy(tipObj);
        }
        CancelInvoke("HideTip");
        tipObj = new GameObject("TipCreate");
        tipObj.transform.parent = label.transform;
        tipObj.transform.localPosition = Vector3.zero;
        // The container stays inactive until SetTip has placed the pieces and switches it on.
        tipObj.SetActive(false);

        // Example: "Use @Bomb@ now" splits into "Use ", "Bomb" and " now"; even indices become
        // text and odd indices become sprites. A string that starts with '@' gives an empty first
        // text piece.
        var strings = tipString.Split('@');

        //生成碎片
        for (int i = 0; i < strings.Length; i++) {
            if(i % 2 == 0)
            {
                GameObject newText = GameObject.Instantiate(labelModle);
                TextMeshPro tmp = newText.GetComponent<TextMeshPro>();
                tmp.text = strings[i];
                newText.transform.parent = tipObj.transform;
                newText.transform.localPosition = Vector3.zero;
                tipList.Add(newText);
            }
            else
            {
                GameObject newImage = GameObject.Instantiate(spriteModle);
                SpriteRenderer sr = newImage.GetComponent<SpriteRenderer>();
                // tipSprite must hold at least six sprites in the order of these cases; a name
                // that matches no case keeps the sprite from spriteModle.
                switch (strings[i])
                {
                    case "Shield":
                        sr.sprite = tipSprite[0];
                        break;
                    case "Bomb":
                        sr.sprite = tipSprite[1];
                        break;
                    case "Thumderbolt":
                        sr.sprite = tipSprite[2];
                        break;
                    case "PowerSlash":
                        sr.sprite = tipSprite[3];
                        break;
                    case "DragonBreath":
                        sr.sprite = tipSprite[4];
                        break;
                    case "YinYang":
                        sr.sprite = tipSprite[5];
                        break;
                }
                newImage.transform.parent = tipObj.transform;
                tipList.Add(newImage);
            }
        }
        return tipObj;
    }

    /// <summary>
    /// 根据碎片生成文本
    /// </summary>
    private void SetTip()
    {
        Vector3 allLocalPos = Vector3.zero;
        float allWidth = 0;
        if(tipList.Count > 0)
        {
            bgBar.SetActive(true);
        }
        //设置每个碎片的位置
        for (int i = 0; i < tipList.Count; i++)
        {
            if(i % 2 == 0)
            {
                TextMeshPro tmp = tipList[i].GetComponent<TextMeshPro>();
                // Each piece is centred at the running width plus half its own width, then the
                // running width grows by that piece's width.
                tmp.transform.localPosition = new Vector3(allWidth + tmp.preferredWidth/2, 0, 0);
                allWidth += Ixtefen.Utils.GetTextWidth(tmp, true);

                allLocalPos += tmp.transform.localPosition;
            }
            else
            {
                SpriteRenderer sr = tipList[i].GetComponent<SpriteRenderer>();
                sr.transform.localPosition = new Vector3(allWidth + sr.bounds.size.x/2, 0, 0);
                allWidth += sr.bounds.size.x;

                allLocalPos += sr.transform.localPosition;
            }
        }
        tipLenght = allWidth;
        // Example: a text 2 wide and then a sprite 1 wide give centres at 1 and 2.5 and a total of
        // 3; shifting left by 1.5 moves them to -0.5 and 1.0, so the row spans -1.5 to 1.5.
        allLocalPos = new Vector3(allWidth/2, 0, 0);

        //平移整体
        for (int i = 0; i < tipList.Count; i++)
        {
            // Positions are rebuilt from zero on each call, so running this every FixedUpdate does
            // not make the row drift.
            tipList[i].transform.localPosition -= allLocalPos;
        }

        //背景大小
        bgBar.transform.localScale = new Vector3((20f/97f)*(tipLenght + bgBorder), 
            bgBar.transform.localScale.y, bgBar.transform.localScale.z );

        if(tipObj != null)
        {
            tipObj.SetActive(true);
        }
    }
}
