/*
 * Declares localization contracts and data: a parameter lookup by name, a typed asset load from a
 * bundle, a translation request holding a term, its text, source and target language codes and
 * results, and enums for flags, spreadsheet updates, term kinds, input tags and plural tags.
 */
using System;
using UnityEngine;
using I2.Loc;

namespace I2.Loc
{
	public interface ILocalizationParamsManager
	{
		string GetParameterValue(string Param);
	}
}

namespace I2.Loc
{
	public interface IResourceManager_Bundles
	{
		T LoadFromBundle<T>(string path) where T : UnityEngine.Object;
	}
}

namespace I2.Loc
{
	public enum TranslationFlag : byte
	{
		/// <summary>
		/// Stored as a byte, so AutoTranslated_All at 255 sets every bit, covering Normal (1) and
		/// Touch (2).
		/// </summary>
		AutoTranslated_Normal = 1,
		AutoTranslated_Touch = 2,
		AutoTranslated_All = 255
	}
}

namespace I2.Loc
{
	public struct TranslationRequest
	{
		public string Term;

		public string Text;

		public string LanguageCode;

		public string[] TargetLanguagesCode;

		public string[] Results;
	}
}

namespace I2.Loc
{
	public enum eLanguageDataFlags
	{
		DISABLED = 1
	}
}

namespace I2.Loc
{
	public enum eSpreadsheetUpdateMode
	{
		None,
		Replace,
		Merge,
		AddNewTerms
	}
}

namespace I2.Loc
{
	public enum eTermType
	{
		Text,
		Font,
		Texture,
		AudioClip,
		GameObject,
		Sprite,
		Material,
		TextMeshPFont,
		SVGAsset,
		Object
	}
}

namespace I2.Loc
{
	public enum eTransTag_Input
	{
		Any,
		PC,
		Touch
	}
}

namespace I2.Loc
{
	public enum eTransTag_Plural
	{
		Any,
		Zero,
		One,
		Many
	}
}
