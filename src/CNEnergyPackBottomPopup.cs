/*
 * Builds a bottom strip of energy pack buttons, one per EnergyPack value, and reacts to taps on
 * them. Init must run first: it works out the slide-in and slide-out positions, parks the strip
 * off screen, and spawns each item wired to OnItemClicked. When using a pack fails, a Life pack
 * flashes a tip and any other pack opens the shop popup for the matching prop.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;

public class CNEnergyPackBottomPopup : BottomPopup
{
    public GameObject energyPackItemPrefab;

    public Transform contentNode;

    public GameObject tipsObj;

    private float popHeight = 2.0f;

    private Popup topPopup;

    private List<CNEnergyPackItem> itemList;

    private DataManager dataManager;

    public void Init(Popup popup)
    {
        dataManager = DataManager.Instance;

        topPopup = popup;
        this.defaultAppearPos = this.transform.localPosition;
        // With popHeight 2 the strip's centre sits 1 unit above the bottom edge; an
        // orthoScreenHeight of 10 gives -4 here and -6.2 for the hidden position below, which adds
        // a 0.2 margin.
        this.defaultAppearPos.y = -Device.orthoScreenHeight * 0.5f + popHeight / 2.0f;
        this.defaultDisappearPos = this.transform.localPosition;
        this.defaultDisappearPos.y = -Device.orthoScreenHeight * 0.5f - popHeight / 2.0f - 0.2f;
        this.transform.localPosition = this.defaultDisappearPos;

        HideTips();

        itemList = new List<CNEnergyPackItem>();
        foreach (EnergyPack type in Enum.GetValues(typeof(EnergyPack)))
        {
            int i = (int)type;
            CNEnergyPackItem item = CreatePackItem(type);
            this.itemList.Add(item);
            item.transform.parent = contentNode;
            // Items are spaced 1.6 units apart by enum value, so a value of 2 lands at x 3.2.
            item.LocalPos = new Vector3(i * 1.6f, 0f, 0f);
        }
    }

    private CNEnergyPackItem CreatePackItem(EnergyPack type)
    {
        GameObject packItem = GameObject.Instantiate(energyPackItemPrefab);
        CNEnergyPackItem packItemComponent = packItem.GetComponent<CNEnergyPackItem>();
        packItemComponent.Init(type, new Action<CNEnergyPackItem>(OnItemClicked));

        return packItemComponent;
    }

    private void OnItemClicked(CNEnergyPackItem item)
    {
        bool isSuccess = item.UseItem();
        if (!isSuccess)
        {
            if (item.type == EnergyPack.Life)
            {
                // Cancelling the pending hide restarts the timer, so repeated failed taps keep the
                // tip up for 2 seconds after the last one.
                this.CancelInvoke("HideTips");
                ShowTips();
                this.Invoke("HideTips", 2.0f);
            }
            else
            {
                string typeString = item.type.ToString();
                // Enum.Parse throws ArgumentException unless CurrentPropName has a member spelled
                // exactly like this EnergyPack value.
                CurrentPropName propName = (CurrentPropName)Enum.Parse(typeof(CurrentPropName), typeString);
                SubContentPropItemVO vo = CNShopDataManager.Instance.GetPropItemWithName(propName);

                Popup popup = PopupManager.CreateShopPropPopup(vo);
                // The button stays disabled while the shop popup is open and is re-enabled, with
                // refreshed state, only from the close callback.
                item.IsButtonActive = false;
                ((CNShopPropPopupContent)popup.content).onShopPropClose += () => {
                    item.UpdateState();
                    item.IsButtonActive = true;
                };
                popup.Show();
            }
        }
    }

    public void ShowTips()
    {
        tipsObj.SetActive(true);
    }

    public void HideTips()
    {
        tipsObj.SetActive(false);
    }
}
