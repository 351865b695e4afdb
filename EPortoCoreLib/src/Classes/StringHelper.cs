using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Text.RegularExpressions;

namespace EPortoCoreLib.Classes
{
	/// <summary>
	/// Text helpers and the extension methods the data classes use.
	/// </summary>
	public static class StringHelper
	{
		/// <summary>
		/// Replaces every "\r\n", "\r" and "\n" with the replacement.
		/// </summary>
		public static string ReplaceCarriageReturnsAndLineFeeds(string text, string replacement)
		{
			if (text == null)
			{
				return null;
			}
			return Regex.Replace(text, "\r\n|\r|\n", replacement);
		}

		public static string SecureStringToString(this SecureString secureString)
		{
			if (secureString == null || secureString.Length == 0)
			{
				return string.Empty;
			}
			IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(secureString);
			try
			{
				return Marshal.PtrToStringUni(pointer);
			}
			finally
			{
				Marshal.ZeroFreeGlobalAllocUnicode(pointer);
			}
		}

		/// <summary>
		/// A null text gives an empty SecureString.
		/// </summary>
		public static SecureString StringToSecureString(this string text)
		{
			SecureString secureString = new SecureString();
			foreach (char c in text ?? string.Empty)
			{
				secureString.AppendChar(c);
			}
			secureString.MakeReadOnly();
			return secureString;
		}

		public static void ForEach<T>(this ObservableCollection<T> collection, Action<T> action)
		{
			foreach (T item in collection)
			{
				action(item);
			}
		}
	}
}
