/*
 * On Start, looks up this element in the dictionary for the current language and writes the Sex
 * name to the object's name or its tag. Nothing changes when the language has no dictionary.
 */
using UnityEngine;

using FunnyFoods;

public class SexTagger : MonoBehaviour
{
	public GameElements thisGameElement;
	public bool useOwnerName;

	void Start ()
	{
		Sex gameElementSex;

		var sexData = LanguageData.instance.GetFoodSex(AppState.instance.currentLangStr.ToLower());

		if (sexData != null)
		{

			sexData.TryGetValue(thisGameElement, out gameElementSex);

			// If the key is missing, TryGetValue leaves gameElementSex at default(Sex), and the
			// name is set from that.
			if (useOwnerName)
			{
				transform.name = System.Enum.GetName(typeof(Sex), gameElementSex);
			}
			else
			{
				if (sexData.TryGetValue(thisGameElement, out gameElementSex))
				{
					transform.tag = System.Enum.GetName(typeof(Sex), gameElementSex);
				}
				else
				{
					// Unity accepts only tags defined in the project's tag list, so "NoSEX" has to
					// be defined there.
					transform.tag = "NoSEX";
				}
			}
		}
	}
}
