/*
 * Stores one GameObject reference, appropriateHideObject, and has no behaviour of its own.
 */
using UnityEngine;

public class RM_Pryatki_GetAppropriateHideObject : MonoBehaviour
{
	public GameObject appropriateHideObject;
}
