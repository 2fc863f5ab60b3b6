// Stand-in for UnityEngine.Input and KeyCode: no device. A host or test presses a key with
// PressKey; GetKeyDown holds during the frame after the call.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly Dictionary<KeyCode, int> downFrames = new Dictionary<KeyCode, int>();

		/// <summary>Stand-in only: the key goes down in the next frame (the Android back button is Escape).</summary>
		public static void PressKey(KeyCode key) { downFrames[key] = Time.frameCount + 1; }

		public static bool GetKeyDown(KeyCode key)
		{
			int frame;
			return downFrames.TryGetValue(key, out frame) && frame == Time.frameCount;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
	}
}
