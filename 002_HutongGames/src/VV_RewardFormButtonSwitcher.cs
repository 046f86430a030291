/*
 * At Awake, shows the button that matches FFAdSettings.RewardFormStyleButton and hides the other.
 * It also stores the shown button in the PlayMaker global VV/ActiveRewardFormButton. For any other
 * style, nothing is changed.
 */
using UnityEngine;


public class VV_RewardFormButtonSwitcher : MonoBehaviour{
	[SerializeField]
	private GameObject FirstButton;

	[SerializeField]
	private GameObject SecondButton;

	private void Awake(){
		if(FFAdSettings.RewardFormStyleButton == FFAdSettings.RewardFormButtonsPartner.Boss_Dog){
			SetActive(FirstButton, true);
			SetActive(SecondButton, false);
			HutongGames.PlayMaker.FsmVariables.GlobalVariables.FindFsmGameObject("VV/ActiveRewardFormButton").Value 	= 	FirstButton;
		} else
		if(FFAdSettings.RewardFormStyleButton == FFAdSettings.RewardFormButtonsPartner.High_Score){
			SetActive(FirstButton, false);
			SetActive(SecondButton, true);
			HutongGames.PlayMaker.FsmVariables.GlobalVariables.FindFsmGameObject("VV/ActiveRewardFormButton").Value 	= 	SecondButton;
		}
	}

	/// <summary>
	/// A null button is skipped, so an unassigned field does not throw here.
	/// </summary>
	private void SetActive(GameObject button, bool status){
		if(button != null){
			button.SetActive(status);
		}
	}

	private void Update(){
		
	}
}
