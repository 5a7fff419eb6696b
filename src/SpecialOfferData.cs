/*
 * Holds one special offer's stored state: its id, number, duration, end time and status.
 */
using UnityEngine;
using System;

public class SpecialOfferData
{
    public enum SpecialOfferStatus
    {
        NotSetted,
        Running,
        Expired,
        Bought
    }

    public string id;
    public long number;
    public long duration;
    public long endTime;
    public SpecialOfferStatus status;

    public SpecialOfferData(string id, long number, long duration, long endTime, SpecialOfferStatus status)
    {
        this.id = id;
        this.number = number;
        this.duration = duration;
        this.endTime = endTime;
        this.status = status;
    }

    /// <summary>
    /// A null, unknown or otherwise unparsable name leaves the status NotSetted instead of
    /// throwing. Enum.Parse is case-sensitive in this form, so running also yields NotSetted.
    /// </summary>
    public static SpecialOfferStatus GetOfferStatus(string type)
    {
        SpecialOfferStatus status = SpecialOfferStatus.NotSetted;
        try
        {
            status = (SpecialOfferStatus)Enum.Parse(typeof(SpecialOfferStatus), type);
        }
        catch (Exception)
        {
            // just don't set the status
            // continue running
        }
        return status;
    }
}
