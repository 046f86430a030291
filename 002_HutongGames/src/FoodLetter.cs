using UnityEngine;

/// <summary>
/// Class of setting each item from database
/// </summary>
public class FoodLetter : MonoBehaviour
{


	/// <summary>
	/// Info about items and their properties
	/// </summary>
    [System.Serializable]
    public class LetterProperties
    {
        /// <summary>
        /// Letter's name in native language
        /// </summary>
        public string name = "letterName";
        /// <summary>
        /// Letter's transliterated name
        /// </summary>
        public string translit;
        /// <summary>
        /// Item's game object
        /// </summary>
        public GameObject FoodGameObject = null;

        /// <summary>
        /// Letter's food name in native language
        /// </summary>
        public string FoodLangName;
    }


}
