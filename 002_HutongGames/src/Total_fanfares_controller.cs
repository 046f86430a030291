/*
 * Spawns a burst of moving fanfare objects across the main camera's view and reports completion to
 * a PlayMaker FSM. PlayFanfare fills defaults, then SetStartParam picks a fanfare set, loads
 * prefabs and sounds from an asset bundle or the inspector, computes camera bounds, picks a
 * position generator and plays the matching sounds. The CreateFanfares coroutine then instantiates
 * clones under parent at fixed intervals, each moved by a Total_fanfares_move component. Finish
 * sends the FSM event either at the start of spawning or once parent has no children. A scene load
 * stops spawning and clears parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using HutongGames.PlayMaker;

using Beldero.Utils;
using System;

[HelpURL("https://docs.example/fanfares")]
public class Total_fanfares_controller : MonoBehaviour {
	public const string fanfarePlay = "Fanfare_Play";
	public const string fanfareFinish = "Fanfare_Finish";
	/// <summary>
	/// Set in Awake, so a later controller replaces an earlier one.
	/// </summary>
	private static Total_fanfares_controller instance;
	public static Total_fanfares_controller Instance => instance;

	[Tooltip("ScriptableObject - information abount fanfares")]
	public Total_fanfares_Data fanfaresOptions;

	public bool randomFanfares;

	Total_fanfares_Data.Fanfare fanfareClass;

	[Tooltip("Conteiner for fanfares")]
	public Transform parent;

	[Tooltip("Wait to finish play fanfares")]
	public bool waitEnd = true;

	private delegate void del();
	/// <summary>
	/// Set in SetStartParam to one of three position generators and called once per clone. Each
	/// call writes oldFanfarePosition as the spawn point and movTo as the target.
	/// </summary>
	del CalculatePositions;

	/// <summary>
	/// In random mode this holds the previous set index; in order mode it holds the next one. It
	/// persists across plays.
	/// </summary>
	int indexOldFanfare;
	/// <summary>
	/// Number of usable prefab entries; the spawn loop wraps its prefab index at this count.
	/// </summary>
	int countItemFanfare;

	#region Camera position
	Camera cam;
	/// <summary>
	/// Computed each play; SetExtremeCamPoints may swap down and up, so downPosY is the edge where
	/// clones start.
	/// </summary>
	float downPosY;
	float upPosY;
	float leftPosX;
	float rightPosX;
	#endregion

	#region position generate
	Vector3 movTo;
	Vector3 oldFanfarePosition;
	#endregion

	#region scale
	Vector3 scaleFanfare;
	#endregion

	#region time and distanse
	float timeWaitBetweenFan;
	float distanseBetweenFan;
	#endregion

	#region coef
	float scaleCoef;
	float timeMoveFanfare;
	float timeCoef;
	int countCreateFanfares;
	#endregion

	GameObject cloneFanfare;

	bool checkFinish;
	bool rotateFanfare;
	private void Awake() {
		instance = this;
		// The handler is removed again in OnDestroy.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnDestroy() {
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	private void OnSceneLoaded(Scene arg, LoadSceneMode args) {
		cam = Camera.main;

		// Stops a play that is still spawning; clones already moving are removed by the loop
		// below.
		if (corutain != null) {
			StopCoroutine(corutain);
		}

		if (!parent) {
			parent = transform;
		}

		while (parent.childCount > 0) {
			var t = parent.GetChild(0);
			// Detaching matters: Destroy is deferred to the end of the frame, so without it
			// childCount would not drop and this loop would not end.
			t.parent = null;
			Destroy(t.gameObject);
		}
	}

	AssetBundle bundle;
	Total_fanfares_Data.GoAndSound[] fanfareResours;
	List<AudioClip> sounds = new List<AudioClip>();

	[HeaderAttribute("PlayMakerEvent")]
	[Space]
	public PlayMakerFSM fsm;
	public FsmEvent eventName;

	/// <summary>
	/// Play animation
	/// </summary>
	public void PlayFanfare() {
		// Without fanfaresOptions, CheckParam sends Finish and the play stops here.
		CheckParam();
		if (!fanfaresOptions) {
			return;
		}
		SetStartParam();
		// Spawning needs prefabs; with none, an error is logged and the FSM is told the play is
		// over.
		if (fanfareResours != null) {
			StartCoroutine(corutain);
		} else {
			Debug.LogError("Specify the correct Asset name with name or fill in the resources.");
			Finish();
		}
	}
	#region load

	/// <summary>
	/// Builds fanfareResours from the bundle using the names in assets. A missing prefab, an empty
	/// or absent assets array, or no bundle falls back to the inspector array and replaces whatever
	/// was filled so far.
	/// </summary>
	void TryLoadInAssetBundel() {
		if (fanfareClass.assets != null && bundle != null) {
			countItemFanfare = fanfareClass.assets.Length;
			if (countItemFanfare > 0) {
				fanfareResours = new Total_fanfares_Data.GoAndSound[countItemFanfare];
				for (int i = 0; i < countItemFanfare; i++) {
					var a = fanfareClass.assets[i].name;
					// The out arguments write straight into the array element, so a prefab and its
					// sound share one entry.
					GetAssets(bundle, a, out fanfareResours[i].fanfareGO, out fanfareResours[i].sound);
					if (fanfareResours[i].fanfareGO == null) {
						LoadFanfareForRedours();
						break;
					}
				}
			} else {
				LoadFanfareForRedours();
			}
		} else {
			LoadFanfareForRedours();
		}
	}

	/// <summary>
	/// Uses the inspector array as it is. When that array is null, fanfareResours and
	/// countItemFanfare keep their values from an earlier play.
	/// </summary>
	void LoadFanfareForRedours() {
		if (fanfareClass.fanfares != null) {
			countItemFanfare = fanfareClass.fanfares.Length;
			fanfareResours = fanfareClass.fanfares;
		}
	}
	/// <summary>
	/// Adds every bundle asset whose path contains win and that loads as an AudioClip. Unity
	/// returns these paths in lowercase.
	/// </summary>
	void LoadSound() {
		if (!bundle) {
			return;
		}
		var listName = bundle.GetAllAssetNames();
		var needSoundName = "win";
		for (int i = 0; i < listName.Length; i++) {
			if (listName[i].Contains(needSoundName.ToLower()) && (bundle.LoadAsset<AudioClip>(listName[i]) != null)) {
				var name = listName[i].Split('/');
				sounds.Add(bundle.LoadAsset<AudioClip>(listName[i]));
			}
		}
	}

	/// <summary>
	/// Scans the bundle once for a prefab and a clip. For example, star_red looks for
	/// star_red.prefab and for star.wav or star.ogg. An out value stays null if nothing matches.
	/// </summary>
	void GetAssets(AssetBundle asset, string name, out GameObject go, out AudioClip clip) {
		go = null;
		clip = null;
		var names = asset.GetAllAssetNames();
		var sound = name.Split('_')[0];
		for (int i = 0; i < names.Length; i++) {
			var path = "/" + names[i];
			// The whole file name is matched, so "star.prefab" does not match "bigstar.prefab". The
			// first match in bundle order wins.
			if (path.Contains("/" + name.ToLower() + ".prefab") && !go) {
				go = asset.LoadAsset<GameObject>(names[i]);
			}

			if (path.Contains("/" + sound.ToLower() + ".wav") || path.Contains("/" + sound.ToLower() + ".ogg")) {
				if (!clip) {
					clip = asset.LoadAsset<AudioClip>(names[i]);
				}
			}
			// Stops scanning once both are found.
			if (clip && go) {
				break;
			}
		}
	}

	/// <summary>
	/// Reuses a loaded bundle with this name; otherwise it loads the file from
	/// StreamingAssets/AssetBundles.
	/// </summary>
	static AssetBundle GetBundle(string assetBundleName) {
		var curBundle = new AssetBundle();
		foreach (AssetBundle b in AssetBundle.GetAllLoadedAssetBundles()) {
			if (b.name.Equals(assetBundleName)) {
				curBundle = b;
				break;
			} else {
				curBundle = null;
			}
		}
		if (!curBundle) {
			var k = Application.streamingAssetsPath + @"/AssetBundles/";
			curBundle = AssetBundle.LoadFromFile(k + assetBundleName);
		}

		return curBundle;
	}
	#endregion

	#region Play
	/// <summary>
	/// Fills defaults: parent falls back to this transform, fsm to a PlayMakerFSM on this object,
	/// and an empty event name to Total/FanfaresDone.
	/// </summary>
	void CheckParam() {
		if (!fanfaresOptions) {
			Finish();
		}
		if (!parent) {
			parent = transform;
		}

		if (!fsm) {
			fsm = GetComponent<PlayMakerFSM>();
		}
		if (string.IsNullOrEmpty(eventName.Name)) {
			eventName.Name = "Total/FanfaresDone";
		}

	}

	/// <summary>
	/// Must run before the coroutine starts, because it creates a fresh enumerator and sets every
	/// value that CreateFanfares reads.
	/// </summary>
	void SetStartParam() {
		corutain = CreateFanfares();
		// Copied per play, so CreateFanfares follows the waitEnd value from the moment the play
		// started.
		checkFinish = waitEnd;
		cam = Camera.main;

		GetFanfaresGO();

		sounds.Clear();
		if (fanfaresOptions.loadUse == Total_fanfares_Data.TypeLoad.AssetBundle) {
			if (!bundle) {
				// The bundle is kept after the first load and reused on later plays.
				bundle = GetBundle(fanfaresOptions.nameAssetBandl);
			}
			TryLoadInAssetBundel();
			LoadSound();
		} else {
			sounds.AddRange(fanfaresOptions.soundsWin);
			LoadFanfareForRedours();
		}

		//---------------------
		countCreateFanfares = fanfareClass.countFanfares;

		timeWaitBetweenFan = fanfareClass.time;
		distanseBetweenFan = fanfareClass.distanse;

		scaleFanfare = fanfareClass.scale;
		scaleCoef = fanfareClass.scaleRC;

		timeMoveFanfare = fanfareClass.timeMove;
		timeCoef = fanfareClass.timeMoveRC;

		rotateFanfare = fanfareClass.rotateFanfare;
		//---------------------

		downPosY = cam.transform.position.y - cam.orthographicSize * fanfareClass.verticalCoef;
		// Bounds are the orthographic view scaled by the coefficients. A camera at (0,0) with
		// orthographicSize 500, aspect 2 and both coefficients at 1 gives down -500, up 500, left
		// -1000 and right 1000. A verticalCoef of 1.2 widens the vertical bounds to ±600.
		upPosY = cam.transform.position.y + cam.orthographicSize * fanfareClass.verticalCoef;
		leftPosX = cam.transform.position.x - cam.orthographicSize * cam.aspect * fanfareClass.hotizontalCoef;
		rightPosX = cam.transform.position.x + cam.orthographicSize * cam.aspect * fanfareClass.hotizontalCoef;

		// upToDown swaps the vertical bounds, so VerticalMove spawns at the top and moves down. If
		// no case matches, CalculatePositions keeps its earlier value.
		switch (fanfareClass.directionMove) {
			case Total_fanfares_Data.TypeMove.downToUp:
				SetExtremeCamPoints(leftPosX, rightPosX, downPosY, upPosY);
				CalculatePositions = new del(VerticalMove);
				break;
			case Total_fanfares_Data.TypeMove.upToDown:
				SetExtremeCamPoints(leftPosX, rightPosX, upPosY, downPosY);
				CalculatePositions = new del(VerticalMove);
				break;
			case Total_fanfares_Data.TypeMove.leftOrRight:
				SetExtremeCamPoints(leftPosX, rightPosX, downPosY, upPosY);
				CalculatePositions = new del(HorizontalMove);
				break;
			case Total_fanfares_Data.TypeMove.centerDownForUp:
				SetExtremeCamPoints(leftPosX, rightPosX, downPosY, upPosY);
				CalculatePositions = new del(VerticalMoveFromCentr);
				break;
			default:
				break;
		}

		// If any prefab name contains bubble, only sounds with bubble in their names play;
		// otherwise only sounds without it play.
		var bubble = false;
		for (int i = 0; fanfareResours != null && i < fanfareResours.Length; i++) {
			if (fanfareResours[i].fanfareGO.name.ToLower().Contains("bubble")) {
				bubble = true;
				break;
			}
		}

		foreach (var item in sounds) {
			if (bubble) {
				if (item.name.ToLower().Contains("bubble")) {
					Audio.PlaySound(item);
				}
			} else {
				if (!item.name.ToLower().Contains("bubble")) {
					Audio.PlaySound(item);
				}
			}
		}
	}

	void SetExtremeCamPoints(float lX, float rX, float dY, float uY) {
		this.leftPosX = lX;
		this.rightPosX = rX;
		this.downPosY = dY;
		this.upPosY = uY;
	}

	void GetFanfaresGO() {
		var countFanfares = fanfaresOptions.fanfareList.Count;
		#region get fanfare
		if (randomFanfares) {
			var index = UnityEngine.Random.Range(0, countFanfares);
			// Random mode here avoids the same set twice in a row when there are several. In order
			// mode indexOldFanfare cycles 0..count-1 and wraps.
			if (indexOldFanfare == index) {
				index++;
			}
			// For example, with 3 sets and a previous index of 2, a draw of 2 becomes 3 and wraps
			// here to 0. With a single set the index always ends at 0.
			if (index >= countFanfares) {
				index = 0;
			}
			indexOldFanfare = index;
			fanfareClass = fanfaresOptions.fanfareList[index];
		} else {
			if (indexOldFanfare >= countFanfares) {
				indexOldFanfare = 0;
			}
			fanfareClass = fanfaresOptions.fanfareList[indexOldFanfare++];
		}
		#endregion
	}

	#region position

	/// <summary>
	/// Every clone starts at the camera's X on the start edge and flies to a random X on the far
	/// edge. Z is drawn between posZ + 2 and posZ + 15 past the camera's Z.
	/// </summary>
	void VerticalMoveFromCentr() {
		var x = UnityEngine.Random.Range(leftPosX, rightPosX);
		oldFanfarePosition = new Vector3(cam.transform.position.x,
			downPosY,
			UnityEngine.Random.Range(cam.transform.position.z + fanfaresOptions.posZ + 15, cam.transform.position.z + fanfaresOptions.posZ + 2));

		movTo = new Vector3(x, upPosY, oldFanfarePosition.z);
	}

	/// <summary>
	/// Picks a random X. If it lies within distanseBetweenFan of the previous clone's X, the spawn
	/// shifts right by that distance, or left when the shift would pass the right edge.
	/// </summary>
	void VerticalMove() {
		var x = UnityEngine.Random.Range(leftPosX, rightPosX);

		if (Mathf.Abs(x - oldFanfarePosition.x) < distanseBetweenFan) {
			if (x + distanseBetweenFan < rightPosX) {
				oldFanfarePosition = new Vector3(x + distanseBetweenFan,
				downPosY,
				UnityEngine.Random.Range(cam.transform.position.z + fanfaresOptions.posZ + 15, cam.transform.position.z + fanfaresOptions.posZ + 2));
			} else {
				oldFanfarePosition = new Vector3(x - distanseBetweenFan,
					downPosY,
					UnityEngine.Random.Range(cam.transform.position.z + fanfaresOptions.posZ + 15, cam.transform.position.z + fanfaresOptions.posZ + 2));
			}
		} else {
			oldFanfarePosition = new Vector3(x, downPosY,
			UnityEngine.Random.Range(cam.transform.position.z + fanfaresOptions.posZ + 15, cam.transform.position.z + fanfaresOptions.posZ + 2));
		}


		// The target is drawn around the unshifted x. For example, with bounds ±1000, distance
		// 200, a previous X of 800 and x = 900, the spawn moves to 700 and the target X lies in
		// 540 to 1260.
		movTo = new Vector3(UnityEngine.Random.Range(x * 0.6f, x * 1.4f), upPosY, oldFanfarePosition.z);
	}

	/// <summary>
	/// Each clone starts at a random Y on a side edge picked by a coin flip and flies to the
	/// opposite edge. Y is pushed by distanseBetweenFan when it is too close to the previous
	/// clone's Y.
	/// </summary>
	void HorizontalMove() {
		var y = UnityEngine.Random.Range(upPosY, downPosY);
		float oldfanfarePosX;
		float fanfarePosX;
		if (UnityEngine.Random.value < 0.5) {
			oldfanfarePosX = leftPosX;
			fanfarePosX = rightPosX;
		} else {
			oldfanfarePosX = rightPosX;
			fanfarePosX = leftPosX;
		}

		if (Mathf.Abs(y - oldFanfarePosition.y) < distanseBetweenFan) {
			if (y + distanseBetweenFan < upPosY) {
				y += distanseBetweenFan;
			} else {
				y -= distanseBetweenFan;
			}
		}

		oldFanfarePosition = new Vector3(oldfanfarePosX,
			y,
			UnityEngine.Random.Range(cam.transform.position.z + fanfaresOptions.posZ + 15, cam.transform.position.z + fanfaresOptions.posZ + 2));


		// The target Y drifts from y by 20–50% of y in a random direction. For example, y = 100
		// ends between 50 and 80 or between 120 and 150.
		movTo = new Vector3(fanfarePosX,
				y - RandomSign(y * UnityEngine.Random.Range(0.2f, 0.5f)),
			   oldFanfarePosition.z);
	}
	#endregion

	/// <summary>
	/// Random.Range(0, 2) on ints returns 0 or 1, so the factor is -1 or 1 with equal chance.
	/// </summary>
	float RandomSign(float val) {
		val = val * (UnityEngine.Random.Range(0, 2) * 2 - 1);
		return val;
	}
	#region Corutines
	IEnumerator corutain;
	IEnumerator CreateFanfares() {
		// Without waitEnd, the FSM is told the play is done before the first clone appears.
		if (!checkFinish) {
			Finish();
		}

		// index cycles through the prefabs: with 3 entries and 50 clones it runs 0, 1, 2, 0 and so
		// on.
		for (int i = 0, index = 0; i < countCreateFanfares; i++, index++) {
			if (index >= countItemFanfare) {
				index = 0;
			}

			CalculatePositions();

			cloneFanfare = Instantiate(fanfareResours[index].fanfareGO, oldFanfarePosition, Quaternion.identity, parent);
			// One random factor scales X and Y, and X may also be negated, which mirrors the
			// clone; Z keeps scaleFanfare.z. For example, a scale of (1,1,1) with scaleCoef 0.5
			// gives an X of ±1 to 1.5.
			float randScaleKoef = UnityEngine.Random.Range(1, 1 + scaleCoef);
			cloneFanfare.transform.localScale = new Vector3(RandomSign(scaleFanfare.x * randScaleKoef) ,scaleFanfare.y * randScaleKoef, scaleFanfare.z);
			cloneFanfare.SetActive(true);

			// The move duration is timeMoveFanfare times 1 to 1 + timeCoef, e.g. 5 s with 0.5
			// gives 5 to 7.5 s. The mover destroys the clone when it arrives, which lets parent
			// empty for CheckChild.
			cloneFanfare.AddComponent<Total_fanfares_move>().Move(movTo, timeMoveFanfare * UnityEngine.Random.Range(1, 1 + timeCoef), fanfareResours[index].sound, rotateFanfare);

			yield return new WaitForSeconds(timeWaitBetweenFan);
		}

		if (checkFinish) {
			StartCoroutine(CheckChild());
		}
	}

	/// <summary>
	/// Polls at the spawn interval until every clone is gone, then signals completion.
	/// </summary>
	IEnumerator CheckChild() {
		while (parent.childCount > 0) {
			yield return new WaitForSeconds(timeWaitBetweenFan);
		}
		Finish();
	}
	#endregion

	#region PlayMaker
	/// <summary>
	/// Sends the configured event to the FSM; nothing is sent when no FSM is set.
	/// </summary>
	void Finish() {
		if (fsm) {
			fsm.SendEvent(eventName.Name);
		}
	}
	#endregion
	#endregion
}
