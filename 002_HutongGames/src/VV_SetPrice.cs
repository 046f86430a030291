/*
 * Nothing happens unless a label is assigned. On Awake, the label shows the product's store price,
 * and the price display stays active only when that string is non-null and non-empty, even after
 * an offline hide.
 */
using TMPro;
using UnityEngine;

public class VV_SetPrice : MonoBehaviour
{
	[SerializeField] private TextMeshPro PriceLabel;
	[SerializeField] private string ProductName;
	[SerializeField] private GameObject GameObjectToHide;

	private void Awake()
	{
		if (PriceLabel)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable && GameObjectToHide)
			{
				GameObjectToHide.SetActive(false);
			}
			var priceString = InAppProducts.instance.GetProductData(ProductName).priceString;
			PriceLabel.SetText(priceString);
			if (GameObjectToHide)
			{
				GameObjectToHide.SetActive(priceString != string.Empty && priceString != null);
			}
		}
	}
}
