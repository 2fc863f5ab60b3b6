// Stands in for Photon's Hashtable (ExitGames.Client.Photon), named by the game's files.
namespace ExitGames.Client.Photon
{
	public class Hashtable : System.Collections.Generic.Dictionary<object, object>
	{
	}
}
