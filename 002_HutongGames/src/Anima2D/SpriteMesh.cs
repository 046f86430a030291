/*
 * Stores a sprite and its shared mesh as a serialized data asset, exposing both read-only,
 * alongside a saved API version and the api_version constant.
 */
using UnityEngine;
using System;
using UnityEngine.Serialization;

namespace Anima2D
{
[Serializable]
public class SpriteMesh : ScriptableObject
{
	public const int api_version = 4;

	[HideInInspector]
	[SerializeField]
	private int m_ApiVersion;

	[FormerlySerializedAs("sprite")]
	[SerializeField]
	private Sprite m_Sprite;

	public Sprite sprite
	{
		get
		{
			return m_Sprite;
		}
	}

	[SerializeField]
	private Mesh m_SharedMesh;

	public Mesh sharedMesh
	{
		get
		{
			return m_SharedMesh;
		}
	}
};
}
