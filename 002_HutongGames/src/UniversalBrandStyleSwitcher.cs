/*
 * Restyles a popup for the project's brand once, at Start. Body, close button and stroke fall back
 * to children named "body", "closeButton" and "bodyStroke" when not assigned; Additional has no
 * fallback. BELDERO shows the stroke, swaps and reshapes visuals and recolours buttons. TALNETOR
 * and MAGE only enable a fourth Additional child, and other brands change nothing.
 */
using UnityEngine;
using Beldero;
using Beldero.Utils;

public class UniversalBrandStyleSwitcher : MonoBehaviour
{
	public Transform Body; //оболочка раунгектангла где находится голубой градиент(кнопка сыграть еще, продолжить, закрыть для ведра и тд)
	public Transform CloseButton; //кнопка прятать или закрыть
	public Transform BodyStroke; //обводка оболочки где находится голубой градиент(по умолчанию выключена, включается для одного из брендов) 
	/// <summary>
	/// Children are addressed by index: 0 and 1 are swapped for BELDERO, while 2 and 3 are enabled
	/// only when present.
	/// </summary>
	public Transform Additional;
	public Transform NoButton; // кнопка отказа (не сейчас, не скачивать и тд) на странице скачивания

	// Use this for initialization
	void Start()
	{
		CyreDorBrand _brand = PrjSettings.instance.brand;

		SetStyle (_brand);
	}

	private void SetStyle(CyreDorBrand _brand)
	{
		Transform _BodyT = Body != null ? Body : transform.Find ("body"); 
		Transform _CloseButtonT = CloseButton != null ? CloseButton : transform.Find ("closeButton"); 
		Transform _BodyStrokeT = BodyStroke != null ? BodyStroke : transform.Find ("bodyStroke"); 

		RoundRectMesh _BodyC = null;
		switch (_brand) 
			{
			case CyreDorBrand.BELDERO:
				_BodyStrokeT.gameObject.SetActive (true);
				Additional.GetChild (0).gameObject.SetActive (false);
				Additional.GetChild (1).gameObject.SetActive (true);
				if (Additional.childCount > 2)
				{
					Additional.GetChild (2).gameObject.SetActive(true);
				}

				_BodyC =  _BodyT.GetComponent<RoundRectMesh>();
				_BodyC.roundRect.borderRadius = 110f;
				_BodyC.roundRect.borderSize = 0f;
				_BodyC.roundRect.shadowPosition = new Vector2(0f,0f);
				// Resizes relative to the current size, e.g. 400x200 becomes 350x150.
				_BodyC.size = new Vector2(_BodyC.size.x-50f,_BodyC.size.y-50f);

				_BodyC = _CloseButtonT.GetComponent<RoundRectMesh>();
				_BodyC.roundRect.gradientColor0 = new Color(252/255f,95/255f,0/255f,1f);
				_BodyC.roundRect.gradientColor1 = new Color(220/255f,54/255f,0/255f,1f);;

				// Hides the close button's first child and shows its second for this brand.
				_CloseButtonT.GetChild(0).gameObject.SetActive(false);
				_CloseButtonT.GetChild(1).gameObject.SetActive(true);

				if (NoButton != null) 
				{
					_BodyC = NoButton.GetComponent<RoundRectMesh>();
					_BodyC.roundRect.gradientColor0 = new Color(252/255f,95/255f,0/255f,1f);
					_BodyC.roundRect.gradientColor1 = new Color(220/255f,54/255f,0/255f,1f);;
					_BodyC.roundRect.borderColor = new Color(250/255f,1/225f,1/225f,1f);

					Renderer _TMP = NoButton.GetChild (0).GetComponent <Renderer>();
					// Gives the text's material the same underlay colour as the border.
					_TMP.material.SetColor("_UnderlayColor",new Color(250/255f,1/225f,1/225f,1f));
				}				
				break;
			case CyreDorBrand.TALNETOR:
			case CyreDorBrand.MAGE:				
				if (Additional.childCount > 3)
				{
					Additional.GetChild(3).gameObject.SetActive(true);
				}
				break;
			default:
				break;
		}
	}
}
