/*
 * Keeps track of which paints are unlocked and which one is current, saves them through the save
 * service, and picks random locked paints for rewards. Unlock state is a dictionary with an entry
 * for every paint except none; yellow is always unlocked and is the fallback current paint.
 * reservedToUnlock counts usual paints already promised to future unlocks. It is subtracted from
 * the available counts, consumed by UnlockPaint with reserved set, and released by CancelReserve.
 * Paints reported as bought through shop bundles are unlocked after each save load and each bundle
 * purchase.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class PaintManager : SaveGame.ISaveable
{
    public event Action PaintsChanged = delegate { };

    public enum Paint
    {
        /// <summary>
        /// Marks no paint; it is left out of the dictionary and TotalPaintsNumber.
        /// </summary>
        none = -1,

        yellow = 0,
        blue,
        deepBlue,
        gray,
        olive,
        red,
        black,
        military,
        circus,
        christmas,
    }

    public const Paint Default = Paint.yellow;

    private const string SavablePrefix = "PaintManager.";

    private Dictionary<Paint, bool> paintsUnlockData;

    private Paint current;
    private int reservedToUnlock;

    private bool eventPaintsChangedIsSuspended;
    private bool eventPaintsChangedWillRaiseOnResume;

    private static PaintManager instance = new PaintManager();

    public PaintManager()
    {
        Cleanup();
    }

    public static PaintManager Instance
    {
        get { return instance; }
    }

    public static int TotalPaintsNumber
    {
        get
        {
            // Subtracts one for none; with the ten real paints above this gives 10.
            return Enum.GetValues(typeof(Paint)).Length - 1;
        }
    }

    public Paint Current
    {
        get
        {
            return current;
        }
        set
        {
            if (value == Paint.none)
            {
                throw new InvalidOperationException("Trying to set paint = None. Unexpected value. Abort.");
            }
            if (paintsUnlockData != null && paintsUnlockData[value] == false)
            {
                throw new InvalidOperationException("Setting locked paint as current will be rejected. Paint: "
                    + value);
            }
            current = value;
            // Any change of the current paint marks the deck to be sent again.
            PVPManager.Instance.NeedSendDeck = true;
        }
    }

    public IEnumerable<Paint> UnlockedPaints
    {
        get
        {
            // Lazily filtered; each enumeration reads the dictionary as it is at that moment.
            return paintsUnlockData.Where((p) => p.Value).Select((p) => p.Key);
        }
    }

    public IEnumerable<Paint> LockedPaints
    {
        get
        {
            return paintsUnlockData.Where((p) => !p.Value).Select((p) => p.Key);
        }
    }

    public bool HaveNewPaint
    {
        get;
        set;
    }

    public static string SpriteName(Paint paint)
    {
        if (paint == Paint.none)
        {
            throw new InvalidOperationException("Trying to get sprite name for Paint.none");
        }
        // For example, blue gives "paint_blue".
        return "paint_" + paint.ToString();
    }

    public static bool IsUsualPaint(Paint paint)
    {
        // Usual paints are those not sold in a shop bundle, other than christmas; only these are
        // candidates for random unlocks and reservations.
        return !Shop.Instance.HaveShopBundleWithPaint(paint)
            && paint != Paint.christmas;
    }

    public static bool ParsePaint(string unparsed, out Paint paint)
    {
        paint = Paint.none;
        try
        {
            paint = (Paint)Enum.Parse(typeof(Paint), unparsed);
        }
        catch (ArgumentException)
        {
            Debug.LogWarning("Can't parse paint type. String: " + unparsed);
            // On failure, paint is left as none and false is returned.
            return false;
        }
        return true;
    }

    public void Init()
    {
        // Subscribes the shop-bundle checks; it must run once after both services exist.
        SaveGame.SaveGameService.Instance.LoadedMultiple += OnSaveGameLoaded;
        Shop.Instance.ShopBundleBought += OnShopBundleBought;
    }

    public bool IsPaintUnlocked(Paint paint)
    {
        return paintsUnlockData[paint];
    }

    private bool IsUsualLockedPaint(Paint paint)
    {
        if (paintsUnlockData[paint] || !IsUsualPaint(paint))
        {
            return false;
        }
        return true;
    }

    private void Cleanup()
    {
        paintsUnlockData = new Dictionary<Paint, bool>();
        foreach (Paint paint in Enum.GetValues(typeof(Paint)))
        {
            if (paint == Paint.none)
            {
                continue;
            }
            paintsUnlockData[paint] = false;
        }
        // Yellow is unlocked before Current is set, so the setter's locked-paint check passes.
        paintsUnlockData[Paint.yellow] = true;
        Current = Paint.yellow;
    }

    public void SuspendEventPaintsChanged()
    {
        eventPaintsChangedIsSuspended = true;
    }

    private void RaisePaintsChangedEvent()
    {
        if (eventPaintsChangedIsSuspended)
        {
            // Any number of raises while suspended collapse into a single event on resume.
            eventPaintsChangedWillRaiseOnResume = true;
        }
        else
        {
            PaintsChanged();
        }
    }

    public void ResumeEventPaintsChanged()
    {
        if (!eventPaintsChangedIsSuspended)
        {
            return;
        }
        eventPaintsChangedIsSuspended = false;
        if (eventPaintsChangedWillRaiseOnResume)
        {
            eventPaintsChangedWillRaiseOnResume = false;
            PaintsChanged();
        }
    }
 
    public Paint UnlockPaint(Paint toUnlock, bool reserved, bool raiseEvent = true)
    {
        Debug.LogFormat("UnlockPaint {0}, reserved {1}", toUnlock, reserved);
        if (toUnlock == Paint.none)
        {
            throw new InvalidOperationException("Cant unlock paint = None");
        }
        if (paintsUnlockData == null)
        {
            throw new InvalidOperationException("Cant unlock paint while paint dictionary = null. Paint: " + toUnlock);
        }
        // Returning none tells callers that nothing new was unlocked.
        if (paintsUnlockData[toUnlock])
        {
            Debug.LogWarning("Paint already unlocked, paint: " + toUnlock);
            return Paint.none;
        }
        paintsUnlockData[toUnlock] = true;
        HaveNewPaint = true;
        if (reserved)
        {
            // Example: one reservation goes to zero. With no reservation left, the count goes to
            // -1, is reset, and the method throws; the paint stays marked unlocked and
            // HaveNewPaint stays set.
            reservedToUnlock--;
        }
        if (reservedToUnlock < 0)
        {
            reservedToUnlock = 0;
            throw new InvalidOperationException("Detected reserved paint < 0, paint: " + toUnlock);
        }
        if (raiseEvent)
        {
            RaisePaintsChangedEvent();
        }
        return toUnlock;
    }

    public Paint GetRandomPaintForUnlock(DropManager.RandomSeed seed, IEnumerable<Paint> exclude)
    {
        // Candidates are usual paints still locked, minus the excluded ones; the index is drawn by
        // DropManager from the given seed.
        var paints = paintsUnlockData
            .Where(c => IsUsualLockedPaint(c.Key));
        if (exclude != null)
        {
            paints = paints
                .Where(c => !exclude.Contains(c.Key));
        }
        var paintsList = paints.ToList();
        if (paintsList.Count < 1)
        {
            throw new InvalidOperationException("GetRandomPaintForUnlock. Haven't paints");
        }
        int rndIndex = DropManager.Instance.RandomInt(0, paintsList.Count, seed);
        return paintsList[rndIndex].Key;
    }

    private void OnSaveGameLoaded()
    {
        // No event on load; the change is picked up through the loaded data.
        CheckPaintsUnlockedByShopBundles(raiseEvent: false);
    }

    private void OnShopBundleBought(Shop.ShopBundleType bundle,
        List<CreatureTemplate.CreatureType> unlockedUnits)
    {
        CheckPaintsUnlockedByShopBundles(raiseEvent: true);
    }

    private void CheckPaintsUnlockedByShopBundles(bool raiseEvent = true)
    {
        var lockedShopBundlePaints = LockedPaints
            .Where(p => Shop.Instance.PaintBoughtByShopBundle(p)).ToList();
        foreach (var paint in lockedShopBundlePaints)
        {
            UnlockPaint(paint, reserved: false, raiseEvent: raiseEvent);
        }
    }

    public int GetRandomPaintsCountReadyToUnlock()
    {
        var paints = paintsUnlockData
            .Where(c => IsUsualLockedPaint(c.Key));
        // Not clamped, unlike TryReserveToUnlock, so it goes below zero when reservations
        // outnumber locked usual paints.
        int count = paints.Count() - reservedToUnlock;
        return count;
    }

    public int TryReserveToUnlock(int count)
    {
        if (paintsUnlockData == null)
        {
            Debug.LogError("Cant reserve paint while paint dictionary = null");
            return 0;
        }
        var paints = paintsUnlockData
            .Where(c => IsUsualLockedPaint(c.Key));
        int lockedCount = paints.Count() - reservedToUnlock;
        if (lockedCount < 0)
        {
            Debug.LogErrorFormat("Detected that reserved to unlock [{0}] > locked count [{1}]",
                reservedToUnlock, paints.Count());
            lockedCount = 0;
        }
        // Grants at most what is free. Example: 3 locked usual paints, 1 reserved, 5 requested
        // gives 2 granted and 3 reserved.
        if (count > lockedCount)
        {
            count = lockedCount;
        }
        reservedToUnlock += count;
        return count;
    }

    public void CancelReserve(int count)
    {
        // Releases reservations taken by TryReserveToUnlock and throws when more is released than
        // was held.
        reservedToUnlock -= count;
        if (reservedToUnlock < 0)
        {
            throw new InvalidOperationException(string.Format(
                "Unreserved too much paint ({0}), reservedToUnlock was {1}", count, reservedToUnlock + count));
        }
    }

    #region ISaveable

    public void CleanupBeforeOnLoad()
    {
        // Resets to defaults first, so missing save data leaves only yellow unlocked.
        Cleanup();
    }

    public void OnLoad(SaveGame.ILoader loaderLocal, SaveGame.ILoader loaderServer)
    {
        string paintsStr = loaderServer.LoadItem(SavablePrefix + "Unlocked", string.Empty);
        // Names are split on semicolons with empty entries dropped, and unparsable names are
        // skipped. Paints not listed keep the locked state from Cleanup.
        var buff = paintsStr.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var paintStr in buff)
        {
            Paint paint = Paint.none;
            if (ParsePaint(paintStr, out paint))
            {
                paintsUnlockData[paint] = true;
            }
            else
            {
                continue;
            }
        }
        paintsUnlockData[Paint.yellow] = true;

        string currentPaintStr = loaderServer.LoadItem(SavablePrefix + "Current", Paint.yellow.ToString());
        Paint currentPaint = Paint.none;
        if (!ParsePaint(currentPaintStr, out currentPaint))
        {
            currentPaint = Paint.yellow;
        }
        // A saved current paint that is locked or unparsable falls back to yellow.
        if (paintsUnlockData[currentPaint])
        {
            Current = currentPaint;
        }
        else
        {
            Current = Paint.yellow;
        }
        HaveNewPaint = loaderServer.LoadItem(SavablePrefix + "HaveNewPaint", false);
    }

    public void OnSave(SaveGame.ISaver saverLocal, SaveGame.ISaver saverServer)
    {
        // Locked paints become empty strings, so the saved text looks like "yellow;;deepBlue" when
        // blue is locked; OnLoad drops the empty pieces.
        string paintsStr = string.Join(";", paintsUnlockData.Select((p) => p.Value ? p.Key.ToString() : string.Empty).ToArray());
        saverServer.SaveItem(SavablePrefix + "Unlocked", paintsStr);
        saverServer.SaveItem(SavablePrefix + "Current", Current.ToString());
        saverServer.SaveItem(SavablePrefix + "HaveNewPaint", HaveNewPaint);
    }

    #endregion
}
