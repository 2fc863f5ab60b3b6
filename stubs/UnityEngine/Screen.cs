// Stand-in for UnityEngine.Screen: a fixed phone-sized screen from StandInSettings.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return StandInSettings.ScreenWidth; } }
		public static int height { get { return StandInSettings.ScreenHeight; } }
		/// <summary>
		/// Fixed at 326, unlike Unity's reported device dpi.
		/// </summary>
		public static float dpi { get { return 326f; } }
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
