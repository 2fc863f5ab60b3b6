// Stands in for Photon's Hashtable (ExitGames.Client.Photon), which Analytics names; the game calls none of its members.
namespace ExitGames.Client.Photon
{
	public class Hashtable : System.Collections.Generic.Dictionary<object, object>
	{
	}
}
