using Newtonsoft.Json.Linq;

/// <summary>
/// The standings of an ended league: the rows from TopPlace down (nicks and medals) and the
/// player's row among them.
/// </summary>
public class StatusData
{
    public int TopPlace { get; set; }
    public string[] Nicks { get; set; }
    public int[] Medals { get; set; }
    public int PlayerIndex { get; set; }

    public static StatusData FromJson(JObject json)
    {
        return json.ToObject<StatusData>();
    }
}
