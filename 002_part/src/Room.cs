using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

/// <summary>
/// A league room from the PVP server: its users (ids, nicks and medals by index), the league and
/// its end. The index lists (CurUserLostTo, CurUserMedals, DogTags..., NewUsers) point into UserIds.
/// </summary>
public class Room
{
    public enum UsersGetOption
    {
        UserId,
        Nick
    }

    public string[] UserIds { get; set; }
    public string[] Nicks { get; set; }
    public int[] Medals { get; set; }
    /// <summary>
    /// The player's own index in the users.
    /// </summary>
    public int CurUser { get; set; }
    public int[] CurUserLostTo { get; set; }
    public int[] CurUserMedals { get; set; }
    public int League { get; set; }
    public int MaxLeague { get; set; }
    /// <summary>
    /// The league's end, in Unix seconds.
    /// </summary>
    public long Ends { get; set; }
    public int[] DogTagsToMe { get; set; } = new int[0];
    public int[] DogTagsFromMe { get; set; } = new int[0];
    public int[] NewUsers { get; set; } = new int[0];
    public List<string> PromotedUsers { get; set; } = new List<string>();

    public static Room FromJson(JObject json)
    {
        return json.ToObject<Room>();
    }

    public JObject ToJson()
    {
        return JObject.FromObject(this);
    }

    /// <summary>
    /// The users of this room that the other room lacks; all of them when there is no other room.
    /// </summary>
    public List<string> GetAppearedUsers(Room other, UsersGetOption option)
    {
        return GetUsers(option, i => other == null || !other.UserIds.Contains(UserIds[i]));
    }

    /// <summary>
    /// The other room's users that this room lacks.
    /// </summary>
    public List<string> GetDisappearedUsers(Room other, UsersGetOption option)
    {
        return other == null ? new List<string>() : other.GetUsers(option, i => !UserIds.Contains(other.UserIds[i]));
    }

    private List<string> GetUsers(UsersGetOption option, System.Func<int, bool> match)
    {
        return Enumerable.Range(0, UserIds.Length).Where(match).Select(i => option == UsersGetOption.Nick ? Nicks[i] : UserIds[i]).ToList();
    }
}
