// Stands in for OneSignal's MiniJSON (OneSignalPush.MiniJSON), named by the game's files.
namespace OneSignalPush.MiniJSON
{
	public static class Json
	{
		public static string Serialize(object obj)
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
		}
	}
}
