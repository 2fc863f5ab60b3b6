/*
 * Keeps the player's PvP state between server calls: a room snapshot stamped with the NTP-based
 * time it arrived, the player's deck, and pending user lists that become index markers on the next
 * room handed out. GetStatus serves the cached room while it is under ten seconds old and nothing
 * forces a refresh, otherwise it asks PVPServer and merges the reply. Every fight call compares
 * the new room with the cached one before SetRoomCache replaces it. A status code kept by
 * EndFightRoom is reported by the next GetStatus, and ISaveable stores flags and deck on the
 * server saver and the room cache locally.
 */
using Newtonsoft.Json.Linq;
using SaveGame;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PVPManager : ISaveable
{
    #region consts

    public const int PVPMissionId = 194;
    /// <summary>
    /// PVPAvailabilityState checks the same count of four through Skip(3).Any() rather than reading
    /// this constant.
    /// </summary>
    public const int MinUnitCountForPVP = 4;

    #endregion

    #region delegates

    /// <summary>
    /// deck is never null and is a new list on each call, so the receiver may change it without
    /// touching PVPDeck; statusCode is -1 on a cache hit unless EndFightRoom stored a code.
    /// </summary>
    public delegate void GetStatusCallback(Room room, List<PVPUnit> deck, int statusCode, StatusData statusData);
    public delegate void BeginFightUserCallback(Room room);
    public delegate void EndFightUserCallback();
    public delegate void BeginFightRoomCallback();
    public delegate void EndFightRoomCallback();

    /// <summary>
    /// Setting Cancel to true only stops the pending callback; the server reply is still processed
    /// in full, including room, deck and dog tag updates and any battle load.
    /// </summary>
    public class CancellationToken
    {
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Computed by PVPAvailabilityState, from not offered at all, to offered but short of units, to
    /// ready to fight.
    /// </summary>
    public enum PVPAvailability
    {
        Unavailable = 0,
        NeedCollectUnits = 1,
        FightAvailable = 2
    }

    #endregion

    #region singleton

    /// <summary>
    /// Created together with the class, so Instance is never null.
    /// </summary>
    private static PVPManager instance = new PVPManager();

    public static PVPManager Instance
    {
        get { return instance; }
    }

    private PVPManager()
    {
        roomCache = null;
        roomCacheDateTime = DateTime.MinValue;
        onBeginFightRoomDefeated = null;
        // -1 means no status code is stored; the null lists mean nothing is pending.
        onEndFightRoomStatusCode = -1;
        newUsers = null;
        PVPDeck = null;
    }

    #endregion

    #region fields

    /// <summary>
    /// Last room received and the NTP-based time it was stored; GetStatus reuses it within ten
    /// seconds, and every fight reply is compared against it.
    /// </summary>
    private Room roomCache;
    private DateTime roomCacheDateTime;
    /// <summary>
    /// Nicks, not ids, of users collected by EjectPromotedUsers, kept until ApplyPromotedUsers
    /// consumes them.
    /// </summary>
    private List<string> promotedUsers;
    /// <summary>
    /// User ids collected by EjectNewUsers, pending until ApplyNewUsers turns them into indices or
    /// drops them.
    /// </summary>
    private List<string> newUsers;
    /// <summary>
    /// User ids pending as DogTagsToMe markers; SetDogTagsToMe converts them to room indices once
    /// and then nulls the list.
    /// </summary>
    private List<string> dogTagsToMe;
    /// <summary>
    /// User ids that newly appeared in CurUserLostTo, pending until SetDogTagsFromMe writes them to
    /// a room.
    /// </summary>
    private List<string> dogTagsFromMe;
    /// <summary>
    /// User ids already defeated when BeginFightRoom started; EndFightRoom excludes them from new
    /// dog tags, so BeginFightRoom must run before it.
    /// </summary>
    private List<string> onBeginFightRoomDefeated;
    private int onEndFightRoomStatusCode;

    #endregion

    #region properties

    /// <summary>
    /// While true, GetStatus skips the cache and always asks the server.
    /// </summary>
    public bool NeedSendDeck { get; set; }
    /// <summary>
    /// OnLoad always leaves a list here, empty when nothing was saved.
    /// </summary>
    public List<PVPUnit> PVPDeck { get; set; }
    public bool PVPAvailableMenuShowed { get; private set; }
    public bool PVPFightMenuShowed { get; private set; }
    public bool PVPStudied { get; private set; }
    public int LastKnownLeague { get; private set; }

    /// <summary>
    /// Each prompt is shown once per state: true while units still need collecting and the collect
    /// menu is not marked, or while fighting is possible and the fight menu is not marked, as
    /// OnPVPAvailableMenuShowed records.
    /// </summary>
    public bool NeedShowPVPAvailableMenu
    {
        get
        {
            PVPAvailability avability = PVPAvailabilityState;
            if (avability == PVPAvailability.Unavailable)
            {
                return false;
            }
            else if (avability == PVPAvailability.NeedCollectUnits)
            {
                return !PVPAvailableMenuShowed;
            }
            else
            {
                return !PVPFightMenuShowed;
            }
        }
    }

    public PVPAvailability PVPAvailabilityState
    {
        get
        {
            // On Windows Store builds PvP is never offered, regardless of progress.
            if (Utils.Platform.IsWSA) return PVPAvailability.Unavailable;
            if (!MissionsStorage.Instance.WonAtLeastNMissions(3))
            {
                return PVPAvailability.Unavailable;
            }
            // Skip(3).Any() is true only from a fourth available unit on, so three units give
            // NeedCollectUnits and four give FightAvailable.
            bool hasNeededPVPUnits = UnitsManager.Instance.UnitsAvailableForPVP.Skip(3).Any();
            if (!hasNeededPVPUnits)
            {
                return PVPAvailability.NeedCollectUnits;
            }
            return PVPAvailability.FightAvailable;
        }
    }

    #endregion

    #region api

    /// <returns>Returns JArray instance.</returns>
    public JArray GetDeckInfoForPVPServer()
    {
        // Sends unit upgrade rates along with positions, unlike OnSave, which stores positions
        // only.
        return PVPUnitsSerializer.Serialize(PVPDeck, PVPUnitsSerializer.PVPUnitsSerializerOptions.WithUpgradeRates);
    }

    public void GetStatus(bool force, CancellationToken token, GetStatusCallback callback)
    {
        // PvP is marked as studied and the scheduler notification cleared before either path runs,
        // even if the call is later cancelled.
        Debug.Log("PVPManager.GetStatus called");
        PVPScheduler.Instance.NeedShowNotification = false;
        PVPStudied = true;

        // A cache hit needs the cached time within ten seconds of the current NTP-based date in
        // either direction, no deck waiting to be sent and no force; a room restored by OnLoad
        // qualifies only if it was saved under ten seconds ago.
        if ((Math.Abs((ConfigAndDateLoader.Instance.NTPBasedDate - roomCacheDateTime).Ticks) < TimeSpan.FromSeconds(10).Ticks)
            && !NeedSendDeck && !force)
        {
            Debug.Log("From cache.");

            // On the cache path, pending new and promoted lists are dropped unmarked when the stored
            // EndFightRoom code is 3, or 1, 2 or 4 as on the server path.
            bool canApplyChanges = (onEndFightRoomStatusCode >= 1 && onEndFightRoomStatusCode <= 4);

            // These calls consume the pending lists and dog tags and write markers into the cached
            // room object itself, so a second cache hit finds the lists already cleared and keeps
            // the earlier markers.
            ApplyNewUsers(roomCache, canApplyChanges);
            ApplyPromotedUsers(roomCache, canApplyChanges);
            SetDogTagsToMe(roomCache);
            SetDogTagsFromMe(roomCache);

            // A code stored by EndFightRoom is reported once here and then reset to -1.
            int statusCode = -1;
            if (onEndFightRoomStatusCode != -1)
            {
                Debug.Log("Status code restored from EndFightRoom");
                statusCode = onEndFightRoomStatusCode;
                onEndFightRoomStatusCode = -1;
            }
            
            if (!token.Cancel)
            {
                Debug.Log("PVPManager.GetStatus finished");
                // Copies PVPDeck so the caller cannot change the stored deck; a null deck becomes
                // an empty list.
                List<PVPUnit> deck = (PVPDeck != null) ? new List<PVPUnit>(PVPDeck) : new List<PVPUnit>();
                callback.Invoke(roomCache, deck, statusCode, null);
            }
            else
            {
                Debug.LogWarning("PVPManager.GetStatus finished with cancelled token");
            }
        }
        else
        {
            PVPServer.Instance.GetStatus(delegate (Room room, byte[] deck, int statusCode, StatusData statusData)
            {
                if (room != null)
                {
                    Debug.Log("Room != null");

                    // Unlike the fight calls, this keeps tags still pending from EndFightUser or
                    // EndFightRoom and appends to them.
                    if (dogTagsFromMe == null)
                    {
                        dogTagsFromMe = new List<string>();
                    }
                    // CurUserLostTo holds indices into UserIds; both rooms are mapped to ids so
                    // players can be compared even if their index changed. Example: old lost-to
                    // ids {A}, new {A, B} adds only B.
                    List<string> roomCacheUsers = new List<string>();
                    if (roomCache != null && roomCache.CurUserLostTo != null)
                    {
                        for (int i = 0; i < roomCache.CurUserLostTo.Length; ++i)
                        {
                            roomCacheUsers.Add(roomCache.UserIds[roomCache.CurUserLostTo[i]]);
                        }
                    }
                    List<string> roomUsers = new List<string>();
                    for (int i = 0; i < room.CurUserLostTo.Length; ++i)
                    {
                        roomUsers.Add(room.UserIds[room.CurUserLostTo[i]]);
                    }
                    foreach (string s in roomUsers)
                    {
                        if (!roomCacheUsers.Contains(s))
                        {
                            dogTagsFromMe.Add(s);
                        }
                    }
                    PVPScheduler.Instance.LeagueEndsAt = TimeUtils.ConvertToDateTime(room.Ends);
                    // Codes 1, 2 and 4 make the Apply calls drop pending lists without marking;
                    // any other code, including -1, marks them on this room.
                    bool canApplyChanges = (statusCode == 1 || statusCode == 2 || statusCode == 4);
                    // Each Eject must run before its Apply and before SetRoomCache, since it
                    // compares against the old roomCache and Apply consumes the list.
                    EjectPromotedUsers(room);
                    ApplyPromotedUsers(room, canApplyChanges);
                    EjectNewUsers(room);
                    ApplyNewUsers(room, canApplyChanges);
                    SetDogTagsToMe(room);
                    SetDogTagsFromMe(room);
                    // Caching last keeps roomCache as the previous room for every comparison
                    // above.
                    SetRoomCache(room);
                }

                // A null server deck keeps the current PVPDeck; a sent one replaces it and holds
                // positions only.
                List<PVPUnit> _deck = null;
                if (deck == null)
                {
                    Debug.Log("Deck == null");
                    _deck = PVPDeck;
                }
                else
                {
                    Debug.Log("Deck != null");
                    _deck = PVPUnitsSerializer.Deserialize(deck, PVPUnitsSerializer.PVPUnitsSerializerOptions.OnlyPositions);
                    PVPDeck = _deck;
                }

                // A code stored by EndFightRoom overrides the server's code and is consumed here.
                int _statusCode = statusCode;
                if (onEndFightRoomStatusCode != -1)
                {
                    Debug.Log("Status code restored from EndFightRoom");
                    _statusCode = onEndFightRoomStatusCode;
                    onEndFightRoomStatusCode = -1;
                }

                if (!token.Cancel)
                {
                    Debug.Log("PVPManager.GetStatus finished");
                    List<PVPUnit> copyDeck = (_deck != null) ? new List<PVPUnit>(_deck) : new List<PVPUnit>();
                    // room is null here when the server sent none, and roomCache then stays as it
                    // was.
                    callback.Invoke(room, copyDeck, _statusCode, statusData);
                }
                else
                {
                    Debug.LogWarning("PVPManager.GetStatus finished with cancelled token");
                }
            });
        }
    }

    public void BeginFightUser(string rivalGcid, string nick, CancellationToken token, BeginFightUserCallback callback)
    {
        Debug.Log("PVPManager.BeginFightUser called");

        // A room in the reply means the rival was not found and the room is refreshed; a deck plus
        // bus starts the battle without calling back; anything else calls back with null.
        PVPServer.Instance.BeginFightUser(rivalGcid,
            delegate(Room room, byte[] deck, byte[] bus)
            {
                if (room != null)
                {
                    Debug.LogWarning("User wasn't found");

                    // Pending dog tags from me are replaced, not appended; this path reads
                    // roomCache directly, so a room must have been cached by an earlier call.
                    dogTagsFromMe = new List<string>();
                    List<string> roomCacheUsers = new List<string>();
                    for (int i = 0; i < roomCache.CurUserLostTo.Length; ++i)
                    {
                        roomCacheUsers.Add(roomCache.UserIds[roomCache.CurUserLostTo[i]]);
                    }
                    List<string> roomUsers = new List<string>();
                    for (int i = 0; i < room.CurUserLostTo.Length; ++i)
                    {
                        roomUsers.Add(room.UserIds[room.CurUserLostTo[i]]);
                    }
                    foreach (string s in roomUsers)
                    {
                        if (!roomCacheUsers.Contains(s))
                        {
                            dogTagsFromMe.Add(s);
                        }
                    }

                    // No Apply calls here: the collected new and promoted users stay pending for
                    // the next GetStatus.
                    PVPScheduler.Instance.LeagueEndsAt = TimeUtils.ConvertToDateTime(room.Ends);
                    EjectNewUsers(room);
                    EjectPromotedUsers(room);
                    SetRoomCache(room);

                    if (!token.Cancel)
                    {
                        callback.Invoke(room);
                    }
                }
                else if (deck != null && bus != null)
                {
                    Debug.Log("User found");

                    List<PVPEnemy> enemies = new List<PVPEnemy>();
                    List<PVPUnit> enemyDeck = PVPUnitsSerializer.Deserialize(deck, PVPUnitsSerializer.PVPUnitsSerializerOptions.WithUpgradeRates);
                    // Yellow is the fallback when no bus data or an out-of-range paint index
                    // arrives.
                    PaintManager.Paint busPaint = PaintManager.Paint.yellow;
                    List<OwnedPart> busParts = new List<OwnedPart>();
                    // Byte 0 is the paint index and the rest are (part, slot) pairs, read only
                    // when the total length is odd. Example: 5 bytes give the paint plus parts
                    // from bytes 1-2 and 3-4; 4 bytes give the paint only.
                    if (bus.Length > 0)
                    {
                        Debug.Log("Bus paint exist");
                        busPaint = (PaintManager.Paint)bus[0];
                        if ((int)busPaint < 0 || (int)busPaint >= PaintManager.TotalPaintsNumber)
                        {
                            busPaint = PaintManager.Paint.yellow;
                        }
                        if (bus.Length > 1 && bus.Length % 2 == 1)
                        {
                            Debug.Log("Bus parts exist");
                            for (int i = 0; i < (bus.Length - 1) / 2; ++i)
                            {
                                OwnedPart part = new OwnedPart(CarPartsPacker.UnpackCarPartIdFromByte(bus[i * 2 + 1]));
                                // Each part is fitted to CarId.Bus1 at the slot byte that follows
                                // it.
                                part.SetToCar(CarId.Bus1, bus[i * 2 + 2]);
                                busParts.Add(part);
                            }
                        }
                    }
                    // A single rival is never marked as already defeated.
                    enemies.Add(new PVPEnemy(rivalGcid, nick, enemyDeck, busPaint, busParts, false));
                    List<PVPUnit> userDeck = PVPDeck;
                    // -1 fills the instaPromoteWins slot that room battles use; the league comes
                    // from roomCache, so a room must be cached.
                    MapController.Instance.LoadPvP(new PVPBattleSettings(PVPBattleSettings.BattleMode.User, userDeck, enemies, -1, roomCache.League));

                    Debug.Log("PVPManager.BeginFightUser finished");
                }
                else
                {
                    // With neither a room nor deck and bus, the caller receives null.
                    if (!token.Cancel)
                    {
                        Debug.LogError("Empty response.");
                        callback.Invoke(null);
                    }

                    Debug.LogWarning("PVPManager.BeginFightUser finished with cancelled token");
                }
            });
    }

    public void EndFightUser(string rivalGcid, CancellationToken token, EndFightUserCallback callback)
    {
        Debug.Log("PVPManager.EndFightUser called");

        PVPServer.Instance.EndFightUser(rivalGcid,
            delegate(Room room)
            {
                if (room != null)
                {
                    Debug.Log("Room != null");

                    // The beaten rival becomes the only pending DogTagsToMe id, written to a room
                    // by the next GetStatus.
                    dogTagsToMe = new List<string>() { rivalGcid };
                    dogTagsFromMe = new List<string>();
                    List<string> roomCacheUsers = new List<string>();
                    for (int i = 0; i < roomCache.CurUserLostTo.Length; ++i)
                    {
                        roomCacheUsers.Add(roomCache.UserIds[roomCache.CurUserLostTo[i]]);
                    }
                    List<string> roomUsers = new List<string>();
                    for (int i = 0; i < room.CurUserLostTo.Length; ++i)
                    {
                        roomUsers.Add(room.UserIds[room.CurUserLostTo[i]]);
                    }
                    foreach (string s in roomUsers)
                    {
                        if (!roomCacheUsers.Contains(s))
                        {
                            dogTagsFromMe.Add(s);
                        }
                    }

                    PVPScheduler.Instance.LeagueEndsAt = TimeUtils.ConvertToDateTime(room.Ends);
                    EjectNewUsers(room);
                    EjectPromotedUsers(room);
                    SetRoomCache(room);
                }
                // The callback runs even when the server returned no room.
                if (!token.Cancel)
                {
                    Debug.Log("PVPManager.EndFightUser finished");
                    callback.Invoke();
                }
                else
                {
                    Debug.LogWarning("PVPManager.EndFightUser finished with cancelled token");
                }
            });
    }

    public void BeginFightRoom(CancellationToken token, BeginFightRoomCallback callback)
    {
        Debug.Log("PVPManager.BeginFightRoom called");

        // On a complete reply the room battle is loaded and the callback is not invoked; the
        // callback only reports a broken reply.
        PVPServer.Instance.BeginFightRoom(
            delegate (string[] userIds, string[] nicks, byte[][] decks, byte[][] buses, int[] defeated, int instaPromoteWins)
            {
                if (userIds != null && nicks != null && decks != null && buses != null && defeated != null)
                {
                    Debug.Log("Ok Response");

                    // defeated holds indices into userIds; they are kept as ids so EndFightRoom
                    // can tell which opponents were beaten before this fight.
                    onBeginFightRoomDefeated = new List<string>();
                    foreach (int i in defeated)
                    {
                        onBeginFightRoomDefeated.Add(userIds[i]);
                    }

                    List<PVPEnemy> enemies = new List<PVPEnemy>();
                    // userIds, nicks, decks and buses are parallel arrays read at the same index.
                    for (int i = 0; i < userIds.Length; ++i)
                    {
                        List<PVPUnit> deck = PVPUnitsSerializer.Deserialize(decks[i], PVPUnitsSerializer.PVPUnitsSerializerOptions.WithUpgradeRates);
                        PaintManager.Paint busPaint = PaintManager.Paint.yellow;
                        List<OwnedPart> busParts = new List<OwnedPart>();
                        // Same bus layout as in BeginFightUser: a paint byte, then (part, slot)
                        // pairs when the length is odd.
                        if (buses[i].Length > 0)
                        {
                            busPaint = (PaintManager.Paint)buses[i][0];
                            if ((int)busPaint < 0 || (int)busPaint >= PaintManager.TotalPaintsNumber)
                            {
                                busPaint = PaintManager.Paint.yellow;
                            }
                            if (buses[i].Length > 1 && buses[i].Length % 2 == 1)
                            {
                                for (int j = 0; j < (buses[i].Length - 1) / 2; ++j)
                                {
                                    OwnedPart part = new OwnedPart(CarPartsPacker.UnpackCarPartIdFromByte(buses[i][j * 2 + 1]));
                                    part.SetToCar(CarId.Bus1, buses[i][j * 2 + 2]);
                                    busParts.Add(part);
                                }
                            }
                        }
                        // Opponents already beaten enter the battle marked as defeated.
                        enemies.Add(new PVPEnemy(userIds[i], nicks[i], deck, busPaint, busParts, defeated.Contains(i)));
                    }
                    List<PVPUnit> userDeck = PVPDeck;
                    MapController.Instance.LoadPvP(new PVPBattleSettings(PVPBattleSettings.BattleMode.Room, userDeck, enemies, instaPromoteWins, roomCache.League));

                    Debug.Log("PVPManager.BeginFightRoom finished");
                }
                else
                {
                    if (!token.Cancel)
                    {
                        Debug.LogWarning("PVPManager.EndFightRoom finished with broken response");
                        callback.Invoke();
                    }
                    else
                    {
                        Debug.LogWarning("PVPManager.EndFightRoom finished with cancelled token");
                    }
                }
            });
    }

    public void EndFightRoom(string[] defeated)
    {
        Debug.Log("PVPManager.EndFightRoom called");

        // No callback: results reach the caller through roomCache, the pending dog tags and a
        // stored status code read by the next GetStatus.
        PVPServer.Instance.EndFightRoom(defeated,
            delegate (Room room, int statusCode)
            {
                if (room != null)
                {
                    Debug.Log("Room != null");
                    List<string> roomUsers = new List<string>();
                    // CurUserMedals holds indices into UserIds; only medals from users not beaten
                    // before the fight become new DogTagsToMe, so this reads the list
                    // BeginFightRoom filled. Example: medals {A, B, C} with {A} beaten earlier
                    // gives tags for B and C.
                    foreach (int i in room.CurUserMedals)
                    {
                        roomUsers.Add(room.UserIds[i]);
                    }
                    dogTagsToMe = new List<string>();
                    foreach (string s in roomUsers)
                    {
                        if (!onBeginFightRoomDefeated.Contains(s))
                        {
                            dogTagsToMe.Add(s);
                        }
                    }
                    dogTagsFromMe = new List<string>();
                    List<string> roomCacheUsers = new List<string>();
                    for (int i = 0; i < roomCache.CurUserLostTo.Length; ++i)
                    {
                        roomCacheUsers.Add(roomCache.UserIds[roomCache.CurUserLostTo[i]]);
                    }
                    List<string> roomUsersFromMe = new List<string>();
                    for (int i = 0; i < room.CurUserLostTo.Length; ++i)
                    {
                        roomUsersFromMe.Add(room.UserIds[room.CurUserLostTo[i]]);
                    }
                    foreach (string s in roomUsersFromMe)
                    {
                        if (!roomCacheUsers.Contains(s))
                        {
                            dogTagsFromMe.Add(s);
                        }
                    }

                    PVPScheduler.Instance.LeagueEndsAt = TimeUtils.ConvertToDateTime(room.Ends);
                    EjectNewUsers(room);
                    EjectPromotedUsers(room);
                    SetRoomCache(room);
                }
                // -1 means no code; any other code is kept until GetStatus reports and clears it.
                if (statusCode != -1)
                {
                    Debug.Log("Insta promote");
                    onEndFightRoomStatusCode = statusCode;
                }

                Debug.Log("PVPManager.EndFightRoom finished");
            });
    }

    #endregion

    #region util methods

    /// <summary>
    /// Turns pending ids into indices of this room's UserIds, skipping ids no longer present, then
    /// nulls the list so markers are written once; with no pending list the room's existing
    /// DogTagsToMe stay.
    /// </summary>
    private void SetDogTagsToMe(Room room)
    {
        if (dogTagsToMe != null)
        {
            List<int> indices = new List<int>();
            for (int i = 0; i < dogTagsToMe.Count; ++i)
            {
                int index = Array.IndexOf(room.UserIds, dogTagsToMe[i]);
                if (index > -1)
                {
                    indices.Add(index);
                }
            }
            room.DogTagsToMe = indices.ToArray();
            dogTagsToMe.Clear();
            dogTagsToMe = null;
        }
    }

    /// <summary>
    /// Same conversion as SetDogTagsToMe, for the DogTagsFromMe markers.
    /// </summary>
    private void SetDogTagsFromMe(Room room)
    {
        if (dogTagsFromMe != null)
        {
            List<int> indices = new List<int>();
            for (int i = 0; i < dogTagsFromMe.Count; ++i)
            {
                int index = Array.IndexOf(room.UserIds, dogTagsFromMe[i]);
                if (index > -1)
                {
                    indices.Add(index);
                }
            }
            room.DogTagsFromMe = indices.ToArray();
            dogTagsFromMe.Clear();
            dogTagsFromMe = null;
        }
    }

    private void SetRoomCache(Room room)
    {
        Debug.Log("RoomCache updated");
        roomCache = room;
        // GetStatus measures its ten-second cache window from this time.
        roomCacheDateTime = ConfigAndDateLoader.Instance.NTPBasedDate;
        LastKnownLeague = room.League;
    }

    /// <summary>
    /// Adds, without duplicates, the user ids GetAppearedUsers reports for the new room against
    /// roomCache; ids stay pending across several calls until ApplyNewUsers runs.
    /// </summary>
    private void EjectNewUsers(Room newRoom)
    {
        if (newUsers == null)
        {
            newUsers = new List<string>();
        }
        List<string> ejectedUsers = newRoom.GetAppearedUsers(roomCache, Room.UsersGetOption.UserId);
        foreach (string s in ejectedUsers)
        {
            if (!newUsers.Contains(s))
            {
                newUsers.Add(s);
            }
        }
        Debug.Log("New users ejected");
    }

    /// <summary>
    /// Same as EjectNewUsers but collects nicks, through GetDisappearedUsers.
    /// </summary>
    private void EjectPromotedUsers(Room newRoom)
    {
        if (promotedUsers == null)
        {
            promotedUsers = new List<string>();
        }
        List<string> ejectedUsers = newRoom.GetDisappearedUsers(roomCache, Room.UsersGetOption.Nick);
        foreach (string s in ejectedUsers)
        {
            if (!promotedUsers.Contains(s))
            {
                promotedUsers.Add(s);
            }
        }
        Debug.Log("Promoted users ejected");
    }

    /// <summary>
    /// roomChanged true drops the pending ids unmarked; false writes the index of each id still in
    /// room.UserIds to room.NewUsers, replacing its old content. Either way the list is nulled.
    /// </summary>
    private void ApplyNewUsers(Room room, bool roomChanged)
    {
        if (newUsers != null)
        {
            if (!roomChanged)
            {
                List<string> applyUsersArray = new List<string>();
                foreach (string s in newUsers)
                {
                    if (room.UserIds.Contains(s))
                    {
                        applyUsersArray.Add(s);
                    }
                }
                room.NewUsers = new int[applyUsersArray.Count];
                for (int i = 0; i < applyUsersArray.Count; ++i)
                {
                    room.NewUsers[i] = Array.IndexOf(room.UserIds, applyUsersArray[i]);
                }
            }
            newUsers.Clear();
            newUsers = null;
            Debug.Log("New users applied");
        }
    }

    /// <summary>
    /// With roomChanged false the pending nicks are appended to room.PromotedUsers, keeping what it
    /// held; either way the pending list is consumed.
    /// </summary>
    private void ApplyPromotedUsers(Room room, bool roomChanged)
    {
        if (promotedUsers != null)
        {
            if (!roomChanged)
            {
                foreach (string s in promotedUsers)
                {
                    room.PromotedUsers.Add(s);
                }
            }
            promotedUsers.Clear();
            promotedUsers = null;
            Debug.Log("Promoted users applied");
        }
    }

    /// <summary>
    /// cell runs row by row over a 4x4 grid: rows go from z 92 down to 0, columns from x -224 to
    /// -32, mirrored for the right team. Example: cell 6 gives row 1, column 2, so z = 92 - 92/3 ≈
    /// 61.3 and x = -224 + 192*2/3 = -96, or 96 on the right. Mathf.Lerp clamps its factor, so
    /// cells past 15 stay on the last row.
    /// </summary>
    public Vector3 GetUnitPosition(int cell, UnitTeam unitTeam)
    {
        const int rows = 4;
        const int columns = 4;
        const int minUnitX = -224;
        const int maxUnitX = -32;
        int row = cell / rows;
        int column = cell % columns;
        float zFactor = row / (float)(rows - 1);
        float z = Mathf.Lerp(92f, 0f, zFactor);
        float xFactor = column / (float)(columns - 1);
        float x = Mathf.Lerp(minUnitX, maxUnitX, xFactor);
        if (unitTeam == UnitTeam.Right)
        {
            x = -x;
        }
        return new Vector3(x, 0f, z);
    }

    /// <summary>
    /// Records that the prompt for the current state was shown; nothing is marked while PvP is
    /// unavailable.
    /// </summary>
    public void OnPVPAvailableMenuShowed()
    {
        PVPAvailability avability = PVPAvailabilityState;
        if (avability == PVPAvailability.NeedCollectUnits)
        {
            PVPAvailableMenuShowed = true;
        }
        if (avability == PVPAvailability.FightAvailable)
        {
            PVPFightMenuShowed = true;
        }
    }

    #endregion

    #region ISaveable

    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        // Flags, league and deck go to the server saver and the room cache only to the local one;
        // the deck is written only when non-empty and holds positions only.
        saverServer.SaveItem(this.GetType().Name + ".needSendDeck", NeedSendDeck);
        saverServer.SaveItem(this.GetType().Name + ".pvpStudied", PVPStudied);
        saverServer.SaveItem(this.GetType().Name + ".pvpAvailableMenuShowed", PVPAvailableMenuShowed);
        saverServer.SaveItem(this.GetType().Name + ".pvpFightMenuShowed", PVPFightMenuShowed);
        saverServer.SaveItem(this.GetType().Name + ".lastKnownLeague", LastKnownLeague);
        if (PVPDeck != null && PVPDeck.Count > 0)
        {
            saverServer.SaveItem(this.GetType().Name + ".pvpDeck", PVPUnitsSerializer.Serialize(PVPDeck, PVPUnitsSerializer.PVPUnitsSerializerOptions.OnlyPositions));
        }
        if (roomCache != null)
        {
            JObject roomCacheJson = new JObject();
            roomCacheJson.Add(new JProperty("room", roomCache.ToJson()));
            // The cache time is saved so a reloaded room keeps its original age for the ten-second
            // check.
            roomCacheJson.Add(new JProperty("date", roomCacheDateTime));
            saverLocal.SaveItem(this.GetType().Name + ".roomCache", roomCacheJson);
        }
    }

    /// <summary>
    /// Menu flags and LastKnownLeague are not reset here because OnLoad always assigns them.
    /// </summary>
    void ISaveable.CleanupBeforeOnLoad()
    {
        NeedSendDeck = false;
        PVPStudied = false;
        PVPDeck = null;
        roomCache = null;
        roomCacheDateTime = DateTime.MinValue;
    }

    void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        NeedSendDeck = loaderServer.LoadItem(this.GetType().Name + ".needSendDeck", false);
        PVPStudied = loaderServer.LoadItem(this.GetType().Name + ".pvpStudied", false);
        JToken buffer = null;

        // A missing or empty deck loads as an empty list rather than null.
        JArray deckContainer = loaderServer.LoadItem(this.GetType().Name + ".pvpDeck", new JArray());
        if (deckContainer.Count > 0)
        {
            PVPDeck = PVPUnitsSerializer.Deserialize(deckContainer.ToObject<byte[]>(), PVPUnitsSerializer.PVPUnitsSerializerOptions.OnlyPositions);
        }
        else
        {
            PVPDeck = new List<PVPUnit>();
        }

        JObject roomCacheJson = loaderLocal.LoadItem(this.GetType().Name + ".roomCache", new JObject());

        // The room and its date are read independently; either may be absent and keep the values
        // CleanupBeforeOnLoad set.
        if (roomCacheJson.TryGetValue("room", out buffer))
        {
            roomCache = Room.FromJson((JObject)buffer);
        }

        if (roomCacheJson.TryGetValue("date", out buffer))
        {
            roomCacheDateTime = buffer.ToObject<DateTime>();
        }

        // Loaded before the menu flags, whose defaults depend on it.
        LastKnownLeague = loaderServer.LoadItem<int>(this.GetType().Name + ".lastKnownLeague", 0);

        // Without a saved flag, a player with a non-zero known league counts as having seen both
        // prompts.
        PVPAvailableMenuShowed = loaderServer.LoadItem(
            this.GetType().Name + ".pvpAvailableMenuShowed",
            (LastKnownLeague != 0));

        PVPFightMenuShowed = loaderServer.LoadItem(
            this.GetType().Name + ".pvpFightMenuShowed",
            (LastKnownLeague != 0));
    }

    #endregion
}
