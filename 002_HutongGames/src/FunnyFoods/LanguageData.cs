/*
 * ScriptableObject that holds, for each of seven languages, a dictionary from GameElements to a
 * Sex value. The instance getter loads it lazily from Resources and fills any empty dictionary
 * before first use. GetFoodSex picks the dictionary for a language code, and RefreshDictionaries
 * is also exposed as an inspector button on every language tab.
 */
using System;
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace FunnyFoods
{
	public class LanguageData : ScriptableObject
	{
		/// <summary>
		/// Holds all per-language dictionaries; the getter fills them through
		/// InitializeDictionaries before returning the instance.
		/// </summary>
		public LanguageDataContainer languageDataContainer;

		/// <summary>
		/// Cached singleton; every access after the first returns this object without reloading.
		/// </summary>
		private static LanguageData _instance = null;
		public static LanguageData instance
		{
			get
			{
				try
				{
					// The load and the dictionary fill run only on the first access, or again if
					// the cached object has been destroyed and compares equal to null.
					if (_instance == null)
					{

						_instance = MgUnityHelper.CreateFromResources<LanguageData>("LangData/", "FunnyFoods.LanguageData", ".asset");
						_instance.InitializeDictionaries();


					}
				}
				catch
				{
					// Any exception from the load or the fill is swallowed, and a fresh in-memory
					// instance is built instead, so callers always get a non-null object.
					_instance = CreateInstance<LanguageData>();
					_instance.InitializeDictionaries();
				}

				return _instance;
			}
		}

		private void InitializeDictionaries()
		{
			languageDataContainer.RefreshDictionaries();
		}

		public Dictionary<GameElements, Sex> GetFoodSex(string language)
		{
			// Codes are matched exactly and are case-sensitive, so callers lower-case them first;
			// "es" maps to the SP field and "uk" to the UK field.
			switch (language)
			{
				case "ru":
					return languageDataContainer.foodSexRU;
				case "de":
					return languageDataContainer.foodSexDE;
				case "fr":
					return languageDataContainer.foodSexFR;
				case "es":
					return languageDataContainer.foodSexSP;
				case "pt":
					return languageDataContainer.foodSexPT;
				case "it":
					return languageDataContainer.foodSexIT;
				case "uk":
					return languageDataContainer.foodSexUK;
				default:
					// Any other code, including "en", returns null, and callers must handle that.
					return null;
			}

		}

		/// <summary>
		/// Serializable container edited through FullInspector; each dictionary shows in its own
		/// inspector category, paged 500 entries at a time.
		/// </summary>
		[Serializable]
		public class LanguageDataContainer : BaseObject
		{

#region LOC_foodSex

			[InspectorCategory("RU")]
			[InspectorCollectionPager(objectsPerPage: 500)]
			[InspectorName("Food`s sex")]
			public Dictionary<GameElements, Sex> foodSexRU;

			[InspectorCategory("DE")]
			[InspectorCollectionPager(objectsPerPage: 500)]
			[InspectorName("Food`s sex")]
			public Dictionary<GameElements, Sex> foodSexDE;

			[InspectorCategory("FR")]
			[InspectorCollectionPager(objectsPerPage: 500)]
			[InspectorName("Food`s sex")]
			public Dictionary<GameElements, Sex> foodSexFR;

			[InspectorCategory("SP")]
			[InspectorCollectionPager(objectsPerPage: 500)]
			[InspectorName("Food`s sex")]
			public Dictionary<GameElements, Sex> foodSexSP;

			[InspectorCategory("PT")]
			[InspectorCollectionPager(objectsPerPage: 500)]
			[InspectorName("Food`s sex")]
			public Dictionary<GameElements, Sex> foodSexPT;

			[InspectorCategory("IT")]
			[InspectorCollectionPager(objectsPerPage: 500)]
			[InspectorName("Food`s sex")]
			public Dictionary<GameElements, Sex> foodSexIT;

			[InspectorCategory("UK")]
			[InspectorCollectionPager(objectsPerPage: 500)]
			[InspectorName("Food`s sex")]
			public Dictionary<GameElements, Sex> foodSexUK;
#endregion


			/// <summary>
			/// The button is listed under every language category, so Refresh can be pressed from
			/// any tab and it refreshes all seven dictionaries.
			/// </summary>
			[InspectorCategory("RU")]
			[InspectorButton]
			[InspectorName("Refresh")]
			[InspectorCategory("FR")]
			[InspectorCategory("DE")]
			[InspectorCategory("PT")]
			[InspectorCategory("SP")]
			[InspectorCategory("IT")]
			[InspectorCategory("UK")]
			public void RefreshDictionaries()
			{
				// Every declared GameElements value becomes a key; an enum with 3 values gives 3
				// entries in each refilled dictionary.
				GameElements[] allFoodsAsArray = Enum.GetValues(typeof(GameElements)) as GameElements[];

				// Only a null or empty dictionary is rebuilt; one that already has entries is left
				// alone, so enum values added later are not added to it.
				if (foodSexRU == null || foodSexRU.Count == 0)
				{

					foodSexRU = new Dictionary<GameElements, Sex>();

					for (int i = 0; i < allFoodsAsArray.Length; i++)
					{
						// Every entry starts as Sex.HE and is meant to be corrected in the
						// inspector; if GameElements had two names with the same value, Add would
						// throw on the duplicate key.
						foodSexRU.Add(allFoodsAsArray[i], Sex.HE);
					}

				}

				if (foodSexDE == null || foodSexDE.Count == 0)
				{

					foodSexDE = new Dictionary<GameElements, Sex>();

					for (int i = 0; i < allFoodsAsArray.Length; i++)
					{
						foodSexDE.Add(allFoodsAsArray[i], Sex.HE);
					}

				}

				if (foodSexFR == null || foodSexFR.Count == 0)
				{

					foodSexFR = new Dictionary<GameElements, Sex>();

					for (int i = 0; i < allFoodsAsArray.Length; i++)
					{
						foodSexFR.Add(allFoodsAsArray[i], Sex.HE);
					}

				}

				if (foodSexSP == null || foodSexSP.Count == 0)
				{

					foodSexSP = new Dictionary<GameElements, Sex>();

					for (int i = 0; i < allFoodsAsArray.Length; i++)
					{
						foodSexSP.Add(allFoodsAsArray[i], Sex.HE);
					}

				}

				if (foodSexPT == null || foodSexPT.Count == 0)
				{

					foodSexPT = new Dictionary<GameElements, Sex>();

					for (int i = 0; i < allFoodsAsArray.Length; i++)
					{
						foodSexPT.Add(allFoodsAsArray[i], Sex.HE);
					}

				}

				if (foodSexIT == null || foodSexIT.Count == 0)
				{

					foodSexIT = new Dictionary<GameElements, Sex>();

					for (int i = 0; i < allFoodsAsArray.Length; i++)
					{
						foodSexIT.Add(allFoodsAsArray[i], Sex.HE);
					}

				}

				if (foodSexUK == null || foodSexUK.Count == 0)
				{

					foodSexUK = new Dictionary<GameElements, Sex>();

					for (int i = 0; i < allFoodsAsArray.Length; i++)
					{
						foodSexUK.Add(allFoodsAsArray[i], Sex.HE);
					}

				}

			}
		}
	}
}
