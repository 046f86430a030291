using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;
using System.IO;
using Object = UnityEngine.Object;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Loads food prefabs for an alphabet file, filters them by colour, size, name and sound, and
    /// dresses each one like the FsmEtalon template. It does all this in one pass and finishes on
    /// entry.
    /// </summary>
    public class DK_LoadFoodByLang : FsmStateAction
    {
        public enum colliders
        {
            PolygonCollider2D,
            BoxCollider2D,
            BoxCollider,
            CapsuleCollider,
            SphereCollider,
        }

        public enum colors
        {
            Red,
            Green,
            Blue,
            Yellow,
            Purple,
            Orange,
            Brown,
            Pink,
            White,
            Black,
        }

        public enum sizes
        {
            High,
            Big,
            Middle,
            Little,
        }

        public FsmString GameLang;
        public FsmInt loadFoodCount;
        public FsmOwnerDefault foodParentGO;
        [Tooltip("Script will load foodControl with index 0 and next foodControls")]
        public FsmGameObject FsmEtalon; //используем как эталон
        public colliders loadCollider;
        public FsmBool NoRandom;                //Отменяет рандомный порядок воспроизведения

        [ActionSection("Exceptions:")]
        public colors[] ColorExceptions;        //Убирает из списка еду по цвету
        public sizes[] SizeExceptions;          // Убирает из списка еду выбранного размера
        [UIHint(UIHint.Variable)]
        public FsmArray NameExceptions;         // Убирает из списка еду с выбранным названием 
        public FsmBool colliderOnHead;          //Ставит коллайдер как только загрузит коллайдер и перестанет удалять коллайдер на главном родителе
        public FsmBool OldNames;                //Грузит заранее записанные имена(не работает, если убрать галочку. В любом случае будет грузить стандартное имя еды)
        public FsmBool setTag;                  //Если выбраны старые имена, то выбираем таг, по которому будет провериться еда
        public FsmBool largeHierarhy;           //выбирает, оставлять ли здоровую иерархию, создавать ли отдельные элементы для каждого визуального элемента еды
        [UIHint(UIHint.Variable)]
        public FsmArray Animations;
        [UIHint(UIHint.Variable)]
        public FsmArray LoadByName;

        private FsmGameObject _foodParent;

        private static Dictionary<string, int> bnc;

        private FsmTemplate fsmTemplate;

        private Transform currentFsmChild; //ссылка на children для дочернего элемента при цикличном копировании компонентов

        private GameObject currentChild; //ссылка на дочерний элемент при цикличном копировании компонентов

        private readonly List<string> exceptionList = new List<string>();

        private string tag = string.Empty;

        private GameObject _from;
        private GameObject _to;

        public override void Reset()
        {
            // Only NoRandom is reset. The other fields keep their inspector values.
            NoRandom = false;
        }

        public override void OnEnter()
        {
            exceptionList.Clear();
            // Duplicates from overlapping colour and size choices are harmless, because only
            // Contains is used.
            foreach (var color in ColorExceptions)
            {
                if (color == colors.Yellow)
				{
                    exceptionList.Add("BANANA");//bnc No. #0
                    exceptionList.Add("APPLE_YELLOW");//bnc No. #1
                    exceptionList.Add("MELON");//bnc No. #2
                    exceptionList.Add("CORN_YELLOW");//bnc No. #3
                    exceptionList.Add("CHEESE");//bnc No. #4
                    exceptionList.Add("LEMON");//bnc No. #5
                    exceptionList.Add("PEAR");//bnc No. #6
                } 
                if(color == colors.Purple)
				{
                    exceptionList.Add("EGGPLANT_PURPLE");//bnc No. #7
                    exceptionList.Add("CABBAGE_PURPLE");//bnc No. #8
                    exceptionList.Add("GRAPES_PURPLE");//bnc No. #9
                    exceptionList.Add("BLACKBERRY_PURPLE");//bnc No. #10
                    exceptionList.Add("FIG");//bnc No. #11
                } 
                if(color == colors.Green) 
				{
                    exceptionList.Add("WATERMELON");//bnc No. #12
                    exceptionList.Add("CUCUMBER");//bnc No. #13
                    exceptionList.Add("CABBAGE_GREEN");//bnc No. #14
                    exceptionList.Add("APPLE_GREEN");//bnc No. #15
                    exceptionList.Add("BROKKOLI");//bnc No. #16
                    exceptionList.Add("PEAS");//bnc No. #17
                }
                if (color == colors.Brown)
				{
                    exceptionList.Add("MAFIN");//bnc No. #18
                    exceptionList.Add("COCONUT");//bnc No. #19
                    exceptionList.Add("COOKIE");//bnc No. #20
                    exceptionList.Add("ICECREAM_BROWN");//bnc No. #21
                    exceptionList.Add("CHOCOLATE");//bnc No. #22
                    exceptionList.Add("MUSHROOM_BROWN");//bnc No. #23
                    exceptionList.Add("POTATO");//bnc No. #24
                    exceptionList.Add("WALNUT");//bnc No. #25
                }
                if (color == colors.Blue)
				{
                    exceptionList.Add("PLUM_BLUE");//bnc No. #26
                    exceptionList.Add("JELLY_BLUE");//bnc No. #27
                    exceptionList.Add("BLUEBERRY");//bnc No. #28
                    exceptionList.Add("LOLLIPOP");//bnc No. #29
                    exceptionList.Add("GRAPES_BLUE");//bnc No. #30
                }
                if (color == colors.Red)
				{
                    exceptionList.Add("STRAWBERRY");//bnc No. #31
                    exceptionList.Add("TOMATO");//bnc No. #32
                    exceptionList.Add("RADISH_RED");//bnc No. #33
                    exceptionList.Add("CHILIPEPPER");//bnc No. #34
                    exceptionList.Add("POMEGRANATE");//bnc No. #35
                }
                if (color == colors.Orange)
				{
                    exceptionList.Add("PUMPKIN");//bnc No. #36
                    exceptionList.Add("BELLPEPPER");//bnc No. #37
                    exceptionList.Add("ONION");//bnc No. #38
                    exceptionList.Add("CARROT");//bnc No. #39
                    exceptionList.Add("ORANGE");//bnc No. #40
                    exceptionList.Add("PERSIMMON");//bnc No. #41
                }
                if (color == colors.White)
				{
                    exceptionList.Add("YOGURT");//bnc No. #42
                    exceptionList.Add("MUSHROOM_WHITE");//bnc No. #43
                    exceptionList.Add("EGG");//bnc No. #44
                    exceptionList.Add("ICE_CREAM_WHITE");//bnc No. #45
                    exceptionList.Add("GARLIC");//bnc No. #46
                    exceptionList.Add("ZEPHYR");//bnc No. #47
                    exceptionList.Add("CAULIFLOWER");//bnc No. #48
                    exceptionList.Add("DAIKON");//bnc No. #49
                    exceptionList.Add("EGGPLANT_WHITE");//bnc No. #50
                }
                if (color == colors.Black)
				{
                    exceptionList.Add("BLACKBERRY_BLACK");//bnc No. #51
                    exceptionList.Add("CORN_BLACK");//bnc No. #52
                    exceptionList.Add("MULBERRY");//bnc No. #53
                    exceptionList.Add("RADISH_BLACK");//bnc No. #54
                }
                if (color == colors.Pink)
				{
                    exceptionList.Add("GRAPES_PINK");//bnc No. #55
                    exceptionList.Add("ICECREAM_PINK");//bnc No. #56
                    exceptionList.Add("JELLY_PINK");//bnc No. #57
                    exceptionList.Add("PLUM_PINK");//bnc No. #58
                    exceptionList.Add("RASPBERRY");//bnc No. #59
                    exceptionList.Add("RADISH_PINK");//bnc No. #60
                }
            }
            foreach (var size in SizeExceptions)
            {
                if (size == sizes.Big)
				{
                    exceptionList.Add("WATERMELON");//bnc No. #12
                    exceptionList.Add("MELON");//bnc No. #2
                    exceptionList.Add("PUMPKIN");//bnc No. #36
                    exceptionList.Add("CABBAGE_PURPLE");//bnc No. #8
                    exceptionList.Add("CABBAGE_GREEN");//bnc No. #14
                    exceptionList.Add("GRAPES_PURPLE");//bnc No. #9
                    exceptionList.Add("GRAPES_GREEN");
                    exceptionList.Add("CAULIFLOWER");//bnc No. #48
                }
                if (size == sizes.Middle)
				{
                    exceptionList.Add("APPLE_YELLOW");//bnc No. #1
                    exceptionList.Add("APPLE_GREEN");//bnc No. #15
                    exceptionList.Add("CHEESE");//bnc No. #4
                    exceptionList.Add("LEMON");//bnc No. #5
                    exceptionList.Add("PEAR");//bnc No. #6
                    exceptionList.Add("BROKKOLI");//bnc No. #16
                    exceptionList.Add("MAFIN");//bnc No. #18
                    exceptionList.Add("COCONUT");//bnc No. #19
                    exceptionList.Add("COOKIE");//bnc No. #20
                    exceptionList.Add("POTATO");//bnc No. #24
                    exceptionList.Add("JELLY_PINK");//bnc No. #57
                    exceptionList.Add("JELLY_BLUE");//bnc No. #27
                    exceptionList.Add("TOMATO");//bnc No. #32
                    exceptionList.Add("POMEGRANATE");//bnc No. #35
                    exceptionList.Add("BELLPEPPER");//bnc No. #37
                    exceptionList.Add("ONION");//bnc No. #38
                    exceptionList.Add("ORANGE");//bnc No. #40
                    exceptionList.Add("PERSIMMON");//bnc No. #41
                    exceptionList.Add("ZEPHYR");//bnc No. #47
                    exceptionList.Add("RADISH_BLACK");//bnc No. #54
                }
                if (size == sizes.Little)
				{
                    exceptionList.Add("BLACKBERRY_BLACK");//bnc No. #51
                    exceptionList.Add("BLACKBERRY_PURPLE");//bnc No. #10
                    exceptionList.Add("FIG");//bnc No. #11
                    exceptionList.Add("WALNUT");//bnc No. #25
                    exceptionList.Add("PLUM_BLUE");//bnc No. #26
                    exceptionList.Add("PLUM_PINK");//bnc No. #58
                    exceptionList.Add("MUSHROOM_WHITE");//bnc No. #43
                    exceptionList.Add("MUSHROOM_BROWN");//bnc No. #23
                    exceptionList.Add("BLUEBERRY");//bnc No. #28
                    exceptionList.Add("LOLLIPOP");//bnc No. #29
                    exceptionList.Add("RADISH_RED");//bnc No. #33
                    exceptionList.Add("RADISH_PINK");//bnc No. #60
                    exceptionList.Add("GARLIC");//bnc No. #46
                    exceptionList.Add("EGG");//bnc No. #44
                    exceptionList.Add("YOGURT");//bnc No. #42
                    exceptionList.Add("MULBERRY");//bnc No. #53
                    exceptionList.Add("RASPBERRY");//bnc No. #59
                }
                if (size == sizes.High)
				{
                    exceptionList.Add("CORN_YELLOW");//bnc No. #3
                    exceptionList.Add("CORN_BLACK");//bnc No. #52
                    exceptionList.Add("EGGPLANT_PURPLE");//bnc No. #7
                    exceptionList.Add("EGGPLANT_WHITE");//bnc No. #50
                    exceptionList.Add("CUCUMBER");//bnc No. #13
                    exceptionList.Add("PEAS");//bnc No. #17
                    exceptionList.Add("ICECREAM_PINK");//bnc No. #56
                    exceptionList.Add("ICE_CREAM_WHITE");//bnc No. #45
                    exceptionList.Add("ICECREAM_BROWN");//bnc No. #21
                    exceptionList.Add("CHILIPEPPER");//bnc No. #34
                    exceptionList.Add("CARROT");//bnc No. #39
                    exceptionList.Add("DAIKON");//bnc No. #49
                    exceptionList.Add("CHOCOLATE");//bnc No. #22
                }
            }
			// Entries that are not strings are added as null.
			for (int i = 0; i < NameExceptions.Length; i++)
			{
                exceptionList.Add(NameExceptions.Values[i] as string);
            }

            var container = new LetterContainer();
			string path = string.Empty;
			// An empty language loads the shared "all" alphabet file from StreamingAssets.
			if (GameLang.Value != string.Empty)
			{
				path = Path.Combine(Application.streamingAssetsPath, GameLang.Value + "_FoodAlphabet.json");
			}
			else
			{
				path = Path.Combine(Application.streamingAssetsPath, "all_FoodAlphabet.json");
			}
			if (!path.Contains("://"))
			{
				path = "file://" + path;
			}
			var www = new WWW(path);
			// Spins until the request finishes, so the JSON is fully read before parsing and the
			// frame is held until then.
			while (!www.isDone) { }
			container = LetterContainer.LoadFromText(www.text);
			
			
			if (NoRandom.Value == false)
			{
				System.Random rnd = new System.Random();
				// Fisher–Yates shuffle: for each i from the end, j is drawn from [0, i] and the
				// two are swapped, so every order is equally likely. With 4 letters, i runs 3, 2,
				// 1 and j comes from 0..3, then 0..2, then 0..1.
				for (int i = container.Letters.Length - 1; i >= 1; i--)
				{
					int j = rnd.Next(i + 1);

					Letter temp = container.Letters[j];
					container.Letters[j] = container.Letters[i];
					container.Letters[i] = temp;
				}
			}
			
			// Caps the request at the number of letters available.
			if (container.Letters.Length < loadFoodCount.Value)
			{
				loadFoodCount.Value = container.Letters.Length;
			}
			_foodParent = Fsm.GetOwnerDefaultTarget(foodParentGO);

			var count = 0;

			var index = 0;
			// Loading by name ignores the exception lists, loadFoodCount and the sound check.
			// Every letter whose FoodName matches is loaded, including repeats.
			if (LoadByName.Length > 0)
			{
				for (index = 0; index < LoadByName.Length; index++)
				{
					for (var anotherIndex = 0; anotherIndex < container.Letters.Length; anotherIndex++)
					{
						if (container.Letters[anotherIndex].FoodName.Equals(LoadByName.Get(index)))
						{
							LoadFoodByName(container.Letters[anotherIndex]);
						}
					}
				}
			}
			else
			{
				// The sound folder and bundle match use the app's current language, not GameLang.
				var currentLang = GlobalSingletonBehaviour<AppState>.instance.currentLangStr.ToUpper();

				var isBundleLoaded = false;
				// A bundle counts as this language's if its name contains the upper-cased language
				// string anywhere.
				foreach(var bundle in AssetBundle.GetAllLoadedAssetBundles())
				{
					if(bundle.name.Contains(currentLang))
                    {
						isBundleLoaded = true;
						break;
					}
				}

				// Only loaded items raise count, while index moves on for every letter, skipped or
				// not. With 10 letters, count 5 and 7 excluded, the loop reaches the end after 3
				// loads, logs the error and stops short.
				while (count < loadFoodCount.Value)
				{
					string currentName = null;
					// A letter with no food name ends loading early, even if count is not reached.
					currentName = container.Letters[index].FoodName;
					if (currentName == null)
					{
						break;
					}
					
					// Excluded names fall into this empty branch and are skipped without loading.
					if(exceptionList.Contains(currentName))
					{
					}
					else if (OldNames.Value == true && OldNameCompyer(currentName).Equals(string.Empty))
					{
					}
					else if (CheckFoodNameSound(currentName, currentLang) || !isBundleLoaded)
					{
						LoadFoodByName(container.Letters[index]);
						count++;
					}
					index++;
					if (index >= container.Letters.Length)
					{
						Debug.LogError("С указанными исключениями не удается загрузить желаемое количество еды. Уменьшите список исключений");
						break;
					}
				}
			}

			Finish();
		}


		void LoadFoodByName(Letter currentLetter)
		{
			string foodName = currentLetter.FoodName;
			string originalLetter = currentLetter.LetterName;
			string translitLetter = currentLetter.LetterTranslit;

			// The asset path is the food name under Prefabs/FOOD1 in the "food1" bundle, so
			// FoodName must match the prefab name exactly.
			var prefab = LoadPrefabAsset.LoadPrefabFromBundle(string.Format("Prefabs/FOOD1/{0}", foodName), "food1", false);

			var newItem = GameObject.Instantiate(prefab);
			// For webGL
			foreach (var meshRendererComp in newItem.GetComponentsInChildren<MeshRenderer>(true)) {
				// Reading .material gives each renderer its own material instance before the
				// shader is looked up again by name.
				meshRendererComp.material.shader = Shader.Find(meshRendererComp.material.shader.name);
			}

			// Letter data is attached only when a specific language was chosen.
			if (GameLang.Value != string.Empty)
			{
				FoodLangManager fl = newItem.AddComponent<FoodLangManager>();
				fl.OriginalLetter = originalLetter;
				fl.TranslitLetter = translitLetter;
			}

			currentChild = newItem;

			// The template's root scale is applied to the item before the collider size is
			// measured, so lossyScale below reflects it.
			currentFsmChild = FsmEtalon.Value.transform;
            currentChild.transform.localScale = currentFsmChild.localScale;
			// Every food prefab must have a PolygonCollider2D on its root, because all sizes come
			// from it.
			var collider = newItem.GetComponent<PolygonCollider2D>();
			float xSize = collider.bounds.size.x;
			// Bounds are in world space. Dividing by lossyScale gives the local collider size:
			// bounds 2 wide at lossyScale 0.5 means a local width of 4.
			float x = xSize/ newItem.transform.lossyScale.x;//Нужный размер Колайдера по Х и по У
			float ySize = collider.bounds.size.y;
			float y = ySize/ newItem.transform.lossyScale.y;
			// The polygon's bounds centre in the object's local space, like the size above. It
			// becomes the new collider's centre.
			Vector2 offset = collider.gameObject.transform.InverseTransformPoint(collider.bounds.center);

			if (currentFsmChild.GetComponent<Collider>() != null)
			{
				// The polygon collider takes the template's 3D collider enabled state, so a
				// disabled template collider stays disabled on the copy.
				newItem.GetComponent<PolygonCollider2D>().enabled = currentFsmChild.GetComponent<Collider>().enabled;
			}

			if (loadCollider == colliders.BoxCollider2D)//В случае Boxcollider, кол-мер будет смещен относительно объекта и получится \/
			{
				// Destroy is deferred to the end of the frame, so the polygon collider still
				// exists while the box is added. The 3D branches below remove it at once instead.
				Object.Destroy(collider);
				BoxCollider2D newCollider = newItem.AddComponent<BoxCollider2D>();
				newCollider.size = new Vector2(x,y);
				newCollider.offset = offset;
				if (currentFsmChild.GetComponent<Collider>() != null)
                {
					newItem.GetComponent<BoxCollider2D>().enabled = currentFsmChild.GetComponent<Collider>().enabled;
				}
			}
			else if (loadCollider == colliders.BoxCollider)
			{
				Object.DestroyImmediate(collider);
				BoxCollider newCollider = newItem.AddComponent<BoxCollider>();
				newCollider.size = new Vector3(x, y, 1);
				// Depth is fixed at -30 for every 3D collider made here, whatever the item's own
				// depth.
				newCollider.center = new Vector3(offset.x, offset.y, -30);
				if (currentFsmChild.GetComponent<Collider>() != null)
				{
					newItem.GetComponent<BoxCollider>().enabled = currentFsmChild.GetComponent<Collider>().enabled;
				}
			}
			else if (loadCollider == colliders.CapsuleCollider)
			{
				Object.DestroyImmediate(collider);
				CapsuleCollider newCollider = newItem.AddComponent<CapsuleCollider>();
				// Capsule width is the diameter, so the radius is half the bounds width. Height
				// takes the full bounds height.
				newCollider.radius = x/2;
				newCollider.height = y;
				newCollider.center = new Vector3(offset.x, offset.y, -30);
				if (currentFsmChild.GetComponent<Collider>() != null)
				{
					newItem.GetComponent<CapsuleCollider>().enabled = currentFsmChild.GetComponent<Collider>().enabled;
				}
			}
			else if (loadCollider == colliders.SphereCollider)
			{
				Object.DestroyImmediate(collider);
				SphereCollider newCollider = newItem.AddComponent<SphereCollider>();
				newCollider.radius = x/2;
				newCollider.center = new Vector3(offset.x, offset.y, -30);
				if (currentFsmChild.GetComponent<Collider>() != null)
				{
					newItem.GetComponent<SphereCollider>().enabled = currentFsmChild.GetComponent<Collider>().enabled;
				}
			}

			// Walks three levels in step: the item root, its first child, then that child's first
			// child, copying from the template level at the same depth. Both hierarchies must have
			// at least two nested first children.
			for (int index = 0; index < 3; index++)
			{
				// Reset on each pass, because the largeHierarhy branch later reuses _from and _to
				// for other objects.
				_from = currentFsmChild.gameObject;
				_to = currentChild;
				Copy<Rigidbody>();
				Copy<Rigidbody2D>();
				Copy<MonoBehaviour>();
				if (_from.GetComponent<Animation>() != null)
				{
					Copy<Animation>();
					// Extra clips are added only where the template level has an Animation. Each
					// clip is added under its own name.
					Animation anim = _to.GetComponent<Animation>();
					for (int i = 0; i < Animations.Length; i++)
					{
						Debug.Log("animations: " + Animations.Length + " " + anim.GetClipCount());
						anim.AddClip((AnimationClip)Animations.Get(i), ((AnimationClip)Animations.Get(i)).name);
					}
				}
				// State machines are rebuilt from their templates, not copied field by field.
				// Copy<T> skips PlayMakerFSM for this reason.
				PlayMakerFSM[] FSMs = currentFsmChild.GetComponents<PlayMakerFSM>();
				foreach (PlayMakerFSM fsm in FSMs)
				{
					if (fsm != null)
					{
						fsmTemplate = fsm.FsmTemplate;
						PlayMakerFSM neoFSM = currentChild.gameObject.AddComponent<PlayMakerFSM>();
						neoFSM.FsmName = fsm.FsmName;
						neoFSM.SetFsmTemplate(fsmTemplate);
					}
				}

				{
					Rigidbody2D currentConstaintRigidbody2D = currentChild.GetComponent<Rigidbody2D>();
					if (currentConstaintRigidbody2D != null)
					{
						// Assumes the template has a Rigidbody2D at the same level whenever the
						// copy has one.
						currentConstaintRigidbody2D.bodyType = currentFsmChild.gameObject.GetComponent<Rigidbody2D>().bodyType;
					}

					// Descends only after the first two passes. The third pass stays on the
					// deepest level, which is the level whose box collider may be removed below.
					if (index < 2) currentChild = currentChild.transform.GetChild(0).gameObject;
					if (index < 2) currentFsmChild = currentFsmChild.transform.GetChild(0);

					//ВОТ ЗДЕСЬ ЗАКАНЧИВАЕТСЯ БЛОК С ЦИКЛИЧНЫМ КОПИРОВАНИЕМ

					if (index == 2 && colliderOnHead.Value == true)
					{
						// Removes the BoxCollider on the deepest level, but only when
						// colliderOnHead is set.
						Object.Destroy(_to.GetComponent<BoxCollider>());
					}
				}
			}
			if (largeHierarhy.Value == true)
			{

				//прикрепляем все компоненты к Новому прикрепим
				_from = newItem;
				// Clones the template's parent as a wrapper. Its first child, the template copy,
				// is removed so only the new item is nested inside.
				_to = GameObject.Instantiate(FsmEtalon.Value.transform.parent.gameObject);
				// Runs before the rename below, so newItem.name still ends in
				// "_PERS_CONTROL(Clone)" when that suffix is stripped.
				_to.name = newItem.name.Replace("_PERS_CONTROL(Clone)", string.Empty);
				var templateCopy = _to.transform.GetChild(0).gameObject;
				// Detached before Destroy, which runs at end of frame, so the wrapper has only the
				// new item as a child straight away.
				templateCopy.transform.SetParent(null);
				Object.Destroy(templateCopy);
				_to.transform.parent = _foodParent.Value.transform;
				_to.tag = "Untagged";

				newItem.transform.parent = _to.transform;
				newItem.transform.localPosition = Vector3.zero;

				newItem.SetActive(true);

				//удаляем старый бокс _colleider!!!!!
				Object.Destroy(_to.transform.GetComponent<BoxCollider>());

				{
					// A new collider goes on the wrapper only if the template's parent had a
					// BoxCollider. It copies the one just built on the item.
					if (FsmEtalon.Value.transform.parent.GetComponent<BoxCollider>() != null)//и закрепляем новый бокс_коллайдер
					{
						switch (loadCollider)
						{ 
							case colliders.BoxCollider:
								var boxCollider = _to.AddComponent<BoxCollider>();
								boxCollider.size = _from.GetComponent<BoxCollider>().size;
								boxCollider.center = _from.GetComponent<BoxCollider>().center;
								break;

							case colliders.BoxCollider2D:
								Copy<BoxCollider2D>();
								break;
							case colliders.CapsuleCollider:
								Copy<CapsuleCollider>();
								break;
							case colliders.PolygonCollider2D:
								var polygonCollider= _to.AddComponent<PolygonCollider2D>();
								// Only the first path of the polygon is copied.
								polygonCollider.SetPath(0, _from.GetComponent<PolygonCollider2D>().GetPath(0));
								break;
							case colliders.SphereCollider:
								Copy<SphereCollider>();
								break;
							default: break;
						}
					}
				}
			}
			else
			{
				newItem.transform.parent = _foodParent.Value.transform;
				// The item's active state matches the template's state in the hierarchy.
				newItem.SetActive(FsmEtalon.Value.activeInHierarchy);
			}
			// Restores the prefab name without "(Clone)". OldNameCompyer needs this name, because
			// its keys are plain food names.
			newItem.transform.name = prefab.transform.name;
			if(OldNames.Value==true)
			{
				// This call also sets tag, so the tag used just below belongs to this food.
				newItem.name = OldNameCompyer(newItem.name);
				if (setTag.Value == true)
				{
					// Foods mapped 52–60 do not set tag, so they keep the tag from the previous
					// lookup, or an empty string if there was none.
					newItem.tag = tag;
				}
			}
		}
		
		/// <summary>
		/// Maps a food name to its legacy object name. As a side effect it stores that name's
		/// colour tag in tag. Null or unknown names return an empty string and leave tag unchanged.
		/// </summary>
		string OldNameCompyer(string name)
		{
			if (name == null)
			{
				return string.Empty;
			}
			// Built once on first use and shared by every instance through the static field. The
			// numbers match the bnc numbers noted on the exception lists.
			if (bnc== null)
			{
				bnc = new Dictionary<string, int>(61) {
					{ "BANANA", 0 },//bnc No. #0
					{ "APPLE_YELLOW", 1 },//bnc No. #1
					{ "MELON", 2 },//bnc No. #2
					{ "CORN_YELLOW", 3 },//bnc No. #3
					{ "CHEESE", 4 },//bnc No. #4
					{ "LEMON", 5 },//bnc No. #5
					{ "PEAR", 6 },//bnc No. #6
					{ "EGGPLANT_PURPLE", 7 },//bnc No. #7
					{ "CABBAGE_PURPLE", 8 },//bnc No. #8
					{ "GRAPES_PURPLE", 9 },//bnc No. #9
					{ "BLACKBERRY_PURPLE", 10 },//bnc No. #10
					{ "FIG", 11 },//bnc No. #11
					{ "WATERMELON", 12 },//bnc No. #12
					{ "CUCUMBER", 13 },//bnc No. #13
					{ "CABBAGE_GREEN", 14 },//bnc No. #14
					{ "APPLE_GREEN", 15 },//bnc No. #15
					{ "BROKKOLI", 16 },//bnc No. #16
					{ "PEAS", 17 },//bnc No. #17
					{ "MAFIN", 18 },//bnc No. #18
					{ "COCONUT", 19 },//bnc No. #19
					{ "COOKIE", 20 },//bnc No. #20
					{ "ICECREAM_BROWN", 21 },//bnc No. #21
					{ "CHOCOLATE", 22 },//bnc No. #22
					{ "MUSHROOM_BROWN", 23 },//bnc No. #23
					{ "POTATO", 24 },//bnc No. #24
					{ "WALNUT", 25 },//bnc No. #25
					{ "PLUM_BLUE", 26 },//bnc No. #26
					{ "JELLY_BLUE", 27 },//bnc No. #27
					{ "BLUEBERRY", 28 },//bnc No. #28
					{ "LOLLIPOP", 29 },//bnc No. #29
					{ "GRAPES_BLUE", 30 },//bnc No. #30
					{ "STRAWBERRY", 31 },//bnc No. #31
					{ "TOMATO", 32 },//bnc No. #32
					{ "RADISH_RED", 33 },//bnc No. #33
					{ "CHILIPEPPER", 34 },//bnc No. #34
					{ "POMEGRANATE", 35 },//bnc No. #35
					{ "PUMPKIN", 36 },//bnc No. #36
					{ "BELLPEPPER", 37 },//bnc No. #37
					{ "ONION", 38 },//bnc No. #38
					{ "CARROT", 39 },//bnc No. #39
					{ "ORANGE", 40 },//bnc No. #40
					{ "PERSIMMON", 41 },//bnc No. #41
					{ "YOGURT", 42 },//bnc No. #42
					{ "MUSHROOM_WHITE", 43 },//bnc No. #43
					{ "EGG", 44 },//bnc No. #44
					{ "ICE_CREAM_WHITE", 45 },//bnc No. #45
					{ "GARLIC", 46 },//bnc No. #46
					{ "ZEPHYR", 47 },//bnc No. #47
					{ "CAULIFLOWER", 48 },//bnc No. #48
					{ "DAIKON", 49 },//bnc No. #49
					{ "EGGPLANT_WHITE", 50 },//bnc No. #50
					{ "BLACKBERRY_BLACK", 51 },//bnc No. #51
					{ "CORN_BLACK", 52 },//bnc No. #52
					{ "MULBERRY", 53 },//bnc No. #53
					{ "RADISH_BLACK", 54 },//bnc No. #54
					{ "GRAPES_PINK", 55 },//bnc No. #55
					{ "ICECREAM_PINK", 56 },//bnc No. #56
					{ "JELLY_PINK", 57 },//bnc No. #57
					{ "PLUM_PINK", 58 },//bnc No. #58
					{ "RASPBERRY", 59 },//bnc No. #59
					{ "RADISH_PINK", 60 } //bnc No. #60
				};
			}
			int foodNumber;
			if (bnc.TryGetValue(name, out foodNumber))
			{
				switch (foodNumber)
				{
					case 0:
						tag = "YEL";
						return "BANAN_PERS_CONTROL";
					case 1:
						tag = "YEL";
						return string.Empty;
					case 2:
						tag = "YEL";
						return "MELON_PERS_CONTROL";  //2
					case 3:
						tag = "YEL";
						return "KORN_PERS_CONTROL"; //3
					case 4:
						tag = "YEL";
						return "CHEESE_PERS_CONTROL"; //4
					case 5:
						tag = "YEL";
						return "LEMON_PERS_CONTROL"; //5
					case 6:
						tag = "YEL";
						return "PEAR_PERS_CONTROL"; //6
					case 7:
						tag = "VIO";
						return "SINIY_PERS_CONTROL" ;//7
					case 8:
						tag = "VIO";
						return string.Empty; //8
					case 9:
						tag = "VIO";
						return string.Empty; //9
					case 10:
						tag = "VIO";
						return "BLACKBERRY_PERS_CONTROL"; //10
					case 11:
						tag = "VIO";
						return "FIG_PERS_CONTROL"; //11
					case 12:
						tag = "GRE";
						return "ARBUZ_PERS_CONTROL"; //12
					case 13:
						tag = "GRE";
						return "OGUREC_PERS_CONTROL"; //13
					case 14:
						tag = "GRE";
						return "CABBAGE_PERS_CONTROL"; //14
					case 15:
						tag = "GRE";
						return "APPLE_PERS_CONTROL"; //15
					case 16:
						tag = "GRE";
						return "BROKKOLI_PERS_CONTROL"; //16
					case 17:
						tag = "GRE";
						return "PEA_PERS_CONTROL"	; //17
					case 18:
						tag = "BRO";
						return "MAFIN_PERS_CONTROL"; //18
					case 19:
						tag = "BRO";
						return "COCONUT_PERS_CONTROL"; //19
					case 20:
						tag = "BRO";
						return "CAKE_PERS_CONTROL"; //20
					case 21:
						tag = "BRO";
						return "ICECREAM_PERS_CONTROL"; //21
					case 22:
						tag = "BRO";
						return "CHOCOLATE_PERS_CONTROL"; //22
					case 23:
						tag = "BRO";
						return string.Empty; //23
					case 24:
						tag = "BRO";
						return "POTATO_PERS_CONTROL"; //24
					case 25:
						tag = "BRO";
						return string.Empty; //25
					case 26:
						tag = "BLU";
						return "PLUM_PERS_CONTROL"; //26
					case 27:
						tag = "BLU";
						return "JELLY_PERS_CONTROL"; //27
					case 28:
						tag = "BLU";
						return "BLUEBERRY_PERS_CONTROL"; //28
					case 29:
						tag = "BLU";
						return string.Empty; //29
					case 30:
						tag = "BLU";
						return string.Empty; //30
					case 31:
						tag = "RED";
						return "KLUBNIKA_PERS_CONTROL"; //31
					case 32:
						tag = "RED";
						return string.Empty; //32
					case 33:
						tag = "RED";
						return "REDIS_PERS_CONTROL"; //33
					case 34:
						tag = "RED";
						return "PERCHIK_PERS_CONTROL"; //34
					case 35:
						tag = "RED";
						return "POMEGRANATE_PERS_CONTROL"; //35
					case 36:
						tag = "ORA";
						return "TUKVA_PERS_CONTROL"; //36
					case 37:
						tag = "ORA";
						return "PEPPER_PERS_CONTROL"; //37
					case 38:
						tag = "ORA";
						return "ONION_PERS_CONTROL"; //38
					case 39:
						tag = "ORA";
						return "CARROT_PERS_CONTROL"; //39
					case 40:
						tag = "ORA";
						return "ORANGE_PERS_CONTROL"; //40
					case 41:
						tag = "ORA";
						return "PERSIMMON_PERS_CONTROL"; //41
					case 42:
						tag = "WHI";
						return "YOGURT_PERS_CONTROL"; //42
					case 43:
						tag = "WHI";
						return "SHAMPINYON_PERS_CONTROL"; //43
					case 44:
						tag = "WHI";
						return "EGG_PERS_CONTROL"; //44
					case 45:
						tag = "WHI";
						return "ICECREAM_PERS_CONTROL"; //45
					case 46:
						tag = "WHI";
						return "GARLIC_PERS_CONTROL"; //46
					case 47:
						tag = "WHI";
						return "ZEPHYR_PERS_CONTROL"; //47
					case 48:
						tag = "WHI";
						return string.Empty; //48
					case 49:
						tag = "WHI";
						return string.Empty; //49
					case 50:
						tag = "WHI";
						return string.Empty; //50
					case 51:
						tag = "BLA";
						return string.Empty; //51
					case 52:
						return string.Empty; //52
					case 53:
						return string.Empty; //53
					case 54:
						return string.Empty; //54
					case 55:
						return string.Empty; //55
					case 56:
						return string.Empty; //56
					case 57:
						return string.Empty; //57
					case 58:
						return string.Empty; //58
					case 59:
						return string.Empty; //59
					case 60:
						return string.Empty; //60  radish_pink
					default: break;
				}
			}
			return string.Empty;
		}

        /// <summary>
        /// Copies every component of type T from _from to _to, skipping state machines and
        /// components that read as destroyed.
        /// </summary>
        void Copy<T>() where T : Component
        {
            T[] components = _from.GetComponents<T>();
            if (components.Length > 0)
            {
                for (int index = 0; index < components.Length; index++)
                {
                    if (components[index] != null && (components[index] as PlayMakerFSM) == null)
                    {
                        CopyComponent<T>(components[index], _to);
                    }
                }
            }
        }

        /// <summary>
        /// True only if a clip exists for the prefix of the legacy name before its first
        /// underscore. "BANANA" maps to "BANAN_PERS_CONTROL", so the clip path is lang + "/BANAN".
        /// </summary>
        private bool CheckFoodNameSound(string name, string lang)
        {
            string currentName=null;
			// An empty or unmapped legacy name has no underscore, so IndexOf gives -1, Substring
			// throws, and the food counts as having no sound.
			try
			{
				currentName = OldNameCompyer(name).Substring(0, OldNameCompyer(name).IndexOf('_'));
			}
			catch (Exception)
			{
				return false;
			}
			var audioClip = AN_SoundLoader.GetAudioclip(lang + "/" + currentName);

            if (audioClip != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds a component of the original's exact runtime type. It copies only properties
        /// declared on that type, not inherited ones or plain fields. Properties that fail to read
        /// or write are left at their defaults.
        /// </summary>
        static T CopyComponent<T>(T original, GameObject destination) where T : Component
        {
			System.Type type = original.GetType();
			var copy = destination.AddComponent(type) as T;
			// Copied properties can be restricted with BindingFlags
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly;
			System.Reflection.PropertyInfo[] properties = type.GetProperties(flags);
			foreach (var property in properties)
			{
				try
				{
					property.SetValue(copy, property.GetValue(original, null), null);
				}
				catch (Exception)
				{
				}
			}
			return copy;
		}
	}
}
