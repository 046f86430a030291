/*
 * Shows an in-app product's price on this object's TextMeshPro and, depending on a remote setting,
 * an "old" price beside it. Which setting key is read depends on forIAPNum. Its value is OFF (hide
 * the old-price block), SUM (the level2 to level5 prices added up) or two words, the second of
 * which multiplies the product's own price. If the product has no price string, an ancestor higher
 * up is hidden instead. GetPrice and GetPriceValute split a formatted price into its number and
 * its currency characters.
 */
using UnityEngine;
using System.Globalization;
using System.Text.RegularExpressions;
using TMPro;

public class DK_FF3_PriceController : MonoBehaviour {
	public GameObject IAP_GO;
	public GameObject[] labelObjects;
	public GameObject OldPrice;
	public bool forIAPNum;
	// Use this for initialization
	void Start () {
		string mode = string.Empty;
		string firstElement = string.Empty;

		if (!forIAPNum) {
			mode = "ANDROID_IAP_OLD_PRICE_MODE";
		} else {
			mode = "ANDROID_IAP_NUM_OLD_PRICE_MODE";
		}


		firstElement = RemoteSettings.GetString (mode,"OFF");
		GetComponent <TextMeshPro>().text = InAppProducts.instance.GetProductData(IAP_GO.GetComponent<IAPUICommandButton>().productName).priceString;

		if (!string.IsNullOrEmpty(InAppProducts.instance.GetProductData(IAP_GO.GetComponent<IAPUICommandButton>().productName).priceString))
		{
			// The labels are shown only once the store reports a price string.
			for (int i = 0; i < labelObjects.Length; i++) {
				labelObjects [i].SetActive (true);
			}
			string[] modeWords = firstElement.Split(new char[]
				{
					' '
				});
			if (firstElement == "OFF")
			{
				Debug.Log(firstElement);
				OldPrice.transform.parent.parent.gameObject.SetActive(false);
				return;
			}
			if (firstElement == "SUM")
			{
				// SUM takes the currency from level2 and appends it to the raw float sum, without
				// two-decimal formatting.
				string valute = GetPriceValute(InAppProducts.instance.GetProductData("level2").priceString);
				float truPrice = GetPrice(InAppProducts.instance.GetProductData("level2").priceString);
				Debug.Log(truPrice + " :truPrice");
				truPrice += GetPrice(InAppProducts.instance.GetProductData("level3").priceString);
				Debug.Log(truPrice + " :truPrice");
				truPrice += GetPrice(InAppProducts.instance.GetProductData("level4").priceString);
				Debug.Log(truPrice + " :truPrice");
				truPrice += GetPrice (InAppProducts.instance.GetProductData ("level5").priceString);
				Debug.Log(truPrice + " :truPrice");
				string facePrice = truPrice.ToString();
				Debug.Log(facePrice + " facePrice");
				OldPrice.transform.GetComponent<TextMeshPro>().text = truPrice + valute;
				OldPrice.SetActive(true);
				Debug.Log(firstElement);
				return;
			}
			else
			{
				Debug.Log(firstElement);
				// A mode such as "X 1.5" gives a factor of 1.5: a price of 4.99 becomes 7.485,
				// which is shown with at most two decimals and the currency characters appended.
				float factor = (float)System.Convert.ToDouble(modeWords[1], CultureInfo.InvariantCulture);
				string priceString = InAppProducts.instance.GetProductData(IAP_GO.GetComponent<IAPUICommandButton>().productName).priceString;
				string priceValute = GetPriceValute(priceString);
				float price = GetPrice(priceString);
				float oldPriceValue = price * factor;
				string oldPriceText = oldPriceValue.ToString("#.##");
				OldPrice.transform.GetComponent<TextMeshPro>().text = oldPriceText + priceValute;
				OldPrice.SetActive(true);
			}
		}
		else
		{
			// Hides the fourth ancestor when the store has no price for this product.
			transform.parent.parent.parent.parent.gameObject.SetActive(false);
		}
	}

	float GetPrice(string priceNumberText)
	{
		// Takes the first number and accepts one comma or dot as the decimal separator, so "$1,99"
		// yields 1.99.
		Match match = Regex.Match(priceNumberText, "([-+]?[0-9]*[.,]?[0-9]+)");
		if (match.Success)
		{
			return float.Parse(match.Groups[1].Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		}
		return float.Parse(priceNumberText.Substring(0, priceNumberText.IndexOf(',') + 1)) + float.Parse(priceNumberText.Substring(priceNumberText.IndexOf(','))) / 100f;
	}

	string GetPriceValute(string priceText)
	{
		string valute = string.Empty;
		foreach (char c in priceText)
		{
			// Keeps every character that is not a digit, punctuation or a plain space, so "US$
			// 2.99" gives "US$".
			if (!char.IsDigit(c) && !char.IsPunctuation(c) && c != ' ')
			{
				valute += c;
			}
		}
		return valute;
	}
}
