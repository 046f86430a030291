/*
 * Switches between the lock object and the reward object. Each public method hides one of the two
 * serialized objects first and then shows the other.
 */
using UnityEngine;

public class VV_LevelLocksRewardSwitcher : MonoBehaviour{
	[SerializeField]
	private GameObject Lock;

	[SerializeField]
	private GameObject Reward;

	public void EnableRewardIcons(){
		Disable (Lock);
		Enable (Reward);
	}

	public void EnableLockIcons(){
		Disable (Reward);
		Enable (Lock);
	}

	private void Enable(GameObject item){
		item.SetActive (true);
	}

	private void Disable(GameObject item){
		item.SetActive (false);
	}

}
