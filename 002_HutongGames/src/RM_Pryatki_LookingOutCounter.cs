/// <summary>
/// Holds one integer, counterOfLookingObjects, and has no behaviour of its own.
/// </summary>
public class RM_Pryatki_LookingOutCounter : UnityEngine.MonoBehaviour
{
	public int counterOfLookingObjects;
}
