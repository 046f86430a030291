/*
 * Holds the inspector settings for a win fanfare: whether prefabs come from an asset bundle or
 * from the inspector, the win sounds, a Z offset from the main camera, and a list of fanfare sets.
 * Each play uses one Fanfare set. Its prefabs come from the bundle names in assets or from the
 * fanfares array. Its count, spacing, timing, scale and camera-bound coefficients control how
 * clones are spawned and moved.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[CreateAssetMenu(fileName = "Fanfares options", menuName = "Total/FanfaresData")]
public class Total_fanfares_Data : ScriptableObject {
	public enum TypeLoad {
		AssetBundle,
		Prefabs
	}
	[Tooltip("Type load")]
	public TypeLoad loadUse;

	[Tooltip("The music when you win")]
	public AudioClip[] soundsWin;

	/// <summary>
	/// Bundle file name, first searched among loaded bundles and then loaded from
	/// StreamingAssets/AssetBundles.
	/// </summary>
	public string nameAssetBandl = "fanfare";

	[Tooltip("Main cam + posZc")]
	public float posZ = 10f;

	public List<Fanfare> fanfareList = new List<Fanfare>();

	[System.Serializable]
	public class Fanfare {
		[Tooltip("A fanfare array with the same settings")]
		public GoAndSound[] fanfares;
		/// <summary>
		/// Each name selects name.prefab in the bundle and a sound named by the text before its
		/// first underscore. If any prefab is missing, the fanfares array is used instead.
		/// </summary>
		public NameAndAssetBundle[] assets;

		[Tooltip("If true rotate fanfare for direction move ")]
		public bool rotateFanfare;

		public TypeMove directionMove;

		[Tooltip("The random coefficient that will be set in the range from 0 to the number that is specified")]
		[Range(-0.9f, 0.9f)]
		public float scaleRC;

		[Range(10f, 500f)]
		public int countFanfares = 50;

		[Tooltip("The minimal distans between fanfares")]
		[Range(100f, 1000f)]
		public float distanse = 200f;

		[Tooltip("The minimal time between create fanfares")]
		[Range(0.01f, 2f)]
		public float time = 0.25f;

		[Tooltip("Vertical size sceen * verticalCoef")]
		[Range(0.5f, 2f)]
		public float verticalCoef = 1f;

		[Tooltip("Horizontal size sceen * horizontalCoef")]
		[Range(0.5f, 2f)]
		public float hotizontalCoef = 1f;

		[Space]
		[Header("Speed options")]

		[Tooltip("The speed with which the fanfares will move")]
		[Range(1f, 20f)]
		public float timeMove = 5f;

		[Tooltip("The random coefficient that will be set in the range from 0 to the number that is specified")]
		[Range(-0.9f, 0.9f)]
		public float timeMoveRC = 0.5f;

		[Header("Scale options")]
		[Tooltip("The scale fanfares")]
		public Vector3 scale = Vector3.one;
	}

	[System.Serializable]
	public struct GoAndSound {
		[Tooltip("The fanfare prefab")]
		public GameObject fanfareGO;
		[Tooltip("The sound boom")]
		public AudioClip sound;
	}

	[System.Serializable]
	public struct NameAndAssetBundle
	{
		[Tooltip("The fanfare prefab")]
		public string name;
	}

	public enum TypeMove {
		downToUp,
		upToDown,
		leftOrRight,
		centerDownForUp,
	}
}
