/*
 * Component exposing one public integer counter that starts at zero.
 */
using UnityEngine;

public class RM_BankiCounter : MonoBehaviour {
	public int Counter = 0;
}
