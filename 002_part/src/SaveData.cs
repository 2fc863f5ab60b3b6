/*
 * Summarises a save held as JSON: coins, star and mission totals, the claimed unit count, and the
 * player level and rank progress derived from stored XP.
 */
using System.Linq;

using Newtonsoft.Json.Linq;

using SaveGame;

public class SaveData
{
    /// <summary>
    /// These backing fields exist because GetPlayerXpInfo fills them through out parameters, which
    /// properties cannot be passed to.
    /// </summary>
    private float rankPercent;
    private int playerLevel;

    public SaveData(JObject jobject)
    {
        LoadFromJson(jobject);
    }

    public int Coins { get; private set; }

    public float RankPercent
    {
        get { return rankPercent; }
        set { rankPercent = value; }
    }

    public int PlayerLevel
    {
        get { return playerLevel; }
        set { playerLevel = value; }
    }

    public int Stars { get; private set; }

    public int Missions { get; private set; }

    public int Units { get; private set; }

    private void LoadFromJson( JObject jobject )
    {
        var loader = SaveGameJsonLoader.FromJsonObject( jobject );

        Coins = loader.LoadItem( "MoneyManager.coins_acc", 0 );

        // Each key starting with Missions.Stars. counts as one mission and adds its value to
        // Stars; for example, keys worth 3 and 2 give Missions 2 and Stars 5.
        var missionStarProperties = jobject.Properties().Where( p => p.Name.StartsWith( "Missions.Stars.", System.StringComparison.Ordinal ) ).Select( p => p.Name );
        foreach( var missionStarProperty in missionStarProperties )
        {
            var missionStars = loader.LoadItem( missionStarProperty, 0 );

            Stars += missionStars;
            Missions++;
        }        

        // A save without the entry has no units, as UnitsManager reads it.
        var unitsProperty = loader.LoadItem( "UnitsManager.ClaimedUnits", string.Empty );
        // Ids are separated by spaces and empty entries are dropped, so "a  b" counts as 2 units.
        var units = unitsProperty.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
        Units = units.Count();

        var playerXp = loader.LoadItem( "RankStorage.xp", 0 );
        RankStorage.Instance.GetPlayerXpInfo(playerXp, out rankPercent, out playerLevel);
    }
}
