/*
 * Inspector settings for a frame-rate readout; the class defines no behaviour.
 */
using UnityEngine;
 
public class MgFps : MonoBehaviour
{
	public bool isShowFps = true;
	public float updateInterval = 0.25f;
	public int fontSize = 32;
	public Color fontColor = Color.red;
}
