// Stands in for OneSignal's MiniJSON (OneSignalPush.MiniJSON), whose namespace Analytics names; the
// game calls none of its members.
namespace OneSignalPush.MiniJSON
{
	public static class Json
	{
	}
}
