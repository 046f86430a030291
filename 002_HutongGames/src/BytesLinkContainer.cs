/*
 * Hands this component to MeshUnParser.Unpack when it wakes and to MeshUnParser.Decrement when it
 * is destroyed.
 */
using UnityEngine;

public class BytesLinkContainer : MonoBehaviour
{
	public TextAsset link;
	public bool mirror;
	public bool render;
	public float optimalAngle;

	void Awake ()
	{
		MeshUnParser.Unpack (this);
	}

	void OnDestroy ()
	{
		MeshUnParser.Decrement (this);
	}
}
