/*
 * Repoints child materials at mask shaders and feeds them the mask object's screen rectangle. Init
 * must run before SetPosSize, since mats stays null until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MaskMatsSetter : MonoBehaviour
{
	public GameObject MaskGO;
	public Texture mask;
	public bool everyFrame;

	List<Material> mats;

	[ContextMenu("Init")]
	public void Init()
	{
		// Reading Renderer.materials gives per-renderer instances, so these edits and the stored
		// list do not touch shared material assets.
		mats = new List<Material>(200);
		var l_arTempMesh = GetComponentsInChildren<MeshRenderer>();
		foreach (var rend in l_arTempMesh)
		{
			foreach (var mat in rend.materials)
			{
				// Looks up a shader whose name has "Default" replaced by "Mask", so "X/DefaultLit"
				// becomes "X/MaskLit".
				mat.shader = Shader.Find(mat.shader.name.Replace("Default", "Mask"));
				mat.SetTexture("_MaskTex", mask);
				mats.Add(mat);
			}
		}
	}
	void LateUpdate()
	{
		if(everyFrame)
			SetPosSize();
	}
	public void SetPosSize()
	{
		// Packs the world-space bounds min X, min Y, width and height into one vector.
		var bounds = MaskGO.GetComponent<Renderer>().bounds;
		float x = bounds.min.x;
		float y = bounds.min.y;
		float w = bounds.size.x;
		float h = bounds.size.y;

		foreach(var mat in mats)
		{
			mat.SetVector("_PosSize", new Vector4(x,y,w,h));
		}
	}
}
