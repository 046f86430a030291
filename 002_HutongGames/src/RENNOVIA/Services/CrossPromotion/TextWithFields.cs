// The maker's reader for script text with fields: a line is a list of elements split at blanks, and an element such as
// "&object=3" is a field, its tag "&object=" followed by its data "3".
using System;

namespace RENNOVIA.Services.CrossPromotion
{
	public static class TextWithFields
	{
		private static readonly char[] _blanks = new char[] { ' ', '\t', '\r', '\n' };

		public static string[] ParseElements(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return new string[0];
			}
			return text.Split(_blanks, StringSplitOptions.RemoveEmptyEntries);
		}

		public static bool IsTag(string element, string tag)
		{
			return !string.IsNullOrEmpty(element) && !string.IsNullOrEmpty(tag) && element.StartsWith(tag, StringComparison.Ordinal);
		}

		/// <summary>
		/// Returns the tag (up to and including the first '=') and leaves the data in the element; an element without
		/// '=' is all tag and no data.
		/// </summary>
		public static string TagAndData(ref string element)
		{
			if (string.IsNullOrEmpty(element))
			{
				element = string.Empty;
				return string.Empty;
			}
			int split = element.IndexOf('=');
			string tag = split < 0 ? element : element.Substring(0, split + 1);
			element = split < 0 ? string.Empty : element.Substring(split + 1);
			return tag;
		}
	}
}
