using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Plugins.Utils
{
	/// <summary>
	/// UTF-8 strings across the native boundary.
	/// </summary>
	public static class StringUtils
	{
		/// <summary>
		/// Copies a zero-terminated UTF-8 string out of native memory. A null pointer gives null.
		/// </summary>
		public static string GetStringFromNativeUtf8(IntPtr nativeUtf8)
		{
			return Marshal.PtrToStringUTF8(nativeUtf8);
		}

		/// <summary>
		/// A zero-terminated UTF-8 copy in HGlobal memory, which the caller frees with
		/// Marshal.FreeHGlobal. A null string gives a null pointer.
		/// </summary>
		public static IntPtr AllocNativeUtf8FromString(string str)
		{
			if (str == null)
			{
				return IntPtr.Zero;
			}
			var bytes = Encoding.UTF8.GetBytes(str);
			var nativeUtf8 = Marshal.AllocHGlobal(bytes.Length + 1);
			Marshal.Copy(bytes, 0, nativeUtf8, bytes.Length);
			Marshal.WriteByte(nativeUtf8, bytes.Length, 0);
			return nativeUtf8;
		}
	}
}
