/*
 * Keeps the store offer packs parsed from XML and refreshes the timers of the player's special
 * offers stored in userData. GetSpecialOffers expires running offers and, on request, starts new
 * ones, saving user data at most once per call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class StoreOfferManager
{
    DataManager dataManager;
    StoreOfferPack[] _offerPacks;

    public StoreOfferManager(DataManager dataManager)
    {
        this.dataManager = dataManager;
    }

    public StoreOfferPack[] offerPacks
    {
        get { return _offerPacks; }
    }

    /// <summary>
    /// A null list keeps the current packs, while an empty one sets them to null, so callers of
    /// offerPacks must handle null.
    /// </summary>
    public void SetOfferPacks(XmlNodeList offers)
    {
        if (offers == null)
            return;
        int offerCount = offers.Count;
        if (offerCount > 0)
        {
            this._offerPacks = new StoreOfferPack[offerCount];
            int i = 0;
            foreach (XmlNode offer in offers)
                _offerPacks[i++] = new StoreOfferPack(offer);
        }
        else
        {
            this._offerPacks = null;
        }
    }

    public StoreOfferPack GetOfferPack(string id)
    {
        if (_offerPacks != null)
        {
            foreach (StoreOfferPack offer in _offerPacks)
                if (offer.id == id)
                    return offer;
        }
        return null;
    }

    /// <summary>
    /// Returns null when the user has no offer list. A Running offer whose endTime is now or
    /// earlier is expired. With setNewOffersTimer, a NotSetted offer with a positive duration
    /// starts Running with endTime set to now plus duration; for example, now 1000 and duration
    /// 86400 give 87400. Offers with a duration of 0 or less stay NotSetted.
    /// </summary>
    public List<SpecialOfferData> GetSpecialOffers(bool setNewOffersTimer)
    {
        UserData userData = dataManager.userData;
        List<SpecialOfferData> specialOffers = userData.specialOffers;
        if (specialOffers == null)
            return null;

        long currentTime = Ixtefen.Utils.GetGMTInSeconds();
        bool changed = false;
        foreach (SpecialOfferData offerData in specialOffers)
        {
            SpecialOfferData.SpecialOfferStatus status = offerData.status;
            if (status == SpecialOfferData.SpecialOfferStatus.Running)
            {
                if (offerData.endTime <= currentTime)
                {
                    bool result = SpecialOfferExpired(offerData.id, false);
                    if (result)
                        changed = true;
                }
            }
            else if (setNewOffersTimer && 
                status == SpecialOfferData.SpecialOfferStatus.NotSetted)
            {
                // Set the timer for the new offer and start it
                long offerDuration = offerData.duration;
                if (offerDuration > 0)
                {
                    long newEndTime = currentTime + offerDuration;

                    bool result = userData.ChangeSpecialStatus(offerData.id, offerData.number,
                        SpecialOfferData.SpecialOfferStatus.Running, offerData.duration, newEndTime, false);
                    if (result)
                        changed = true;
                }
            }
        }
        if (changed)
            userData.Save();
        return specialOffers;
    }

    /// <summary>
    /// Passes save through, so GetSpecialOffers can batch several expiries into its single Save.
    /// </summary>
    public bool SpecialOfferExpired(string offerId, bool save = true)
    {
        return dataManager.userData.ChangeSpecialStatus(offerId,
                                                        SpecialOfferData.SpecialOfferStatus.Expired,
                                                        save);
    }
}
