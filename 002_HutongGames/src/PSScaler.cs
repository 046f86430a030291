/*
 * Stores a parent object and a scale factor, default 1; no behaviour.
 */
using UnityEngine;

public class PSScaler : MonoBehaviour {
    public GameObject parentObj;
    public float scale = 1;
}
