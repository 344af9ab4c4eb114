/*
 * Percent-encodes and decodes URI data strings by passing straight to Uri.EscapeDataString and
 * Uri.UnescapeDataString.
 */
using System;

namespace FenriNex
{
	public static class WebUtility
	{
		public static string EscapeString(string stringToEscape)
		{
			return Uri.EscapeDataString(stringToEscape);
		}

		public static string UnescapeString(string stringToUnescape)
		{
			return Uri.UnescapeDataString(stringToUnescape);
		}
	}
}
