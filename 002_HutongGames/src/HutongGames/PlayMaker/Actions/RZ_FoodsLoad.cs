/*
 * A PlayMaker action that moves randomly drawn food holders from one parent to another and builds
 * each one's model from the prefab in Resources/Prefabs/FOOD1 that carries the holder's name. A
 * draw is repeated until the holder's SexTagger element is found in the current language's food
 * table, which falls back to ru. With noRepeatColor set, a draw is also repeated while the
 * holder's tag already occurs in the collected tags and some remaining holder's tag does not. The
 * prefab model's mesh and material go onto the holder's innermost head, and its other parts are
 * cloned under that head.
 */
using FunnyFoods;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RZ_FoodsLoad : FsmStateAction
	{
		public FsmOwnerDefault NamesParent;
		public FsmInt NamesCount;
		public FsmOwnerDefault GameObjectsParent;
		public FsmBool noRepeatColor;
		private GameObject newGO;
		/// <summary>
		/// Holds the tags of the foods taken so far, joined into one string. The Contains check
		/// also counts a tag that is part of an earlier tag as repeated.
		/// </summary>
		private string foodColor = string.Empty;
		private GameObject _namesParent;
		private GameObject _gameObjectsParent;
		private GameObject foodPrefab;
		private Transform tempGO;
		private Transform ContainerFood;
		private bool isHaveSexTagger;
		private int childCount;
		/// <summary>
		/// Maps each GameElements value to a Sex for the current language. GetFood stops drawing
		/// only after a lookup in this map succeeds.
		/// </summary>
		private Dictionary<GameElements, Sex> dict;
		private Sex sex;
		public override void OnEnter()
		{
			// A count of zero or less loads nothing.
			if (this.NamesCount.Value <= 0)
			{
				Finish();
				return;
			}

			this._namesParent = base.Fsm.GetOwnerDefaultTarget(this.NamesParent);
			this._gameObjectsParent = base.Fsm.GetOwnerDefaultTarget(this.GameObjectsParent);
			// The language code is lowercased before the lookup, and when no table is found, the
			// ru table is used instead.
			dict = LanguageData.instance.GetFoodSex(GlobalSingletonBehaviour<AppState>.instance.currentLangStr.ToLower());
			if (dict == null)
				dict = LanguageData.instance.GetFoodSex("ru");
			if (this._namesParent == null || this._gameObjectsParent == null)
			{
				Finish();
				return;
			}
			// At least NamesCount candidates must exist before any draw starts.
			if (this._namesParent.transform.childCount < this.NamesCount.Value)
			{
				Finish();
				return;
			}
			this.DoGetRandomChildren();
			Finish();
		}

		private void DoGetRandomChildren()
		{
			// Each pass draws one food, assembles it and moves it under the new parent.
			for (int i = 0; i < this.NamesCount.Value; i++)
			{
				this.DoGetRandomChild();
			}
		}

		void SetFoodName(GameObject food, GameElements ge)
		{
			// Writes the element into the food's SexTagger and records whether dict has an entry
			// for it. An object without a SexTagger leaves the flag as it was.
			if (food && dict != null && food.GetComponent<SexTagger>())
			{
				food.GetComponent<SexTagger>().thisGameElement = ge;
				isHaveSexTagger = dict.TryGetValue(food.GetComponent<SexTagger>().thisGameElement, out sex);
			}
		}

		private void DoGetRandomChild()
		{
			if (noRepeatColor.Value)
			{
				do
				{
					GetFood();
				}
				while (foodColor.Contains(ContainerFood.gameObject.tag) && HasUnusedTag());
				foodColor += ContainerFood.gameObject.tag;
			}
			else
			{
				GetFood();
			}

			// The holder's scale is set to one while the model is assembled, then restored before
			// the holder moves under the new parent.
			Vector3 goScale = ContainerFood.localScale;
			ContainerFood.localScale = Vector3.one;

			foodPrefab = Resources.Load("Prefabs/FOOD1/" + ContainerFood.name) as GameObject;
			ContainerFood.name = foodPrefab.name;
			if (foodPrefab == null)
			{
				return;
			}
			Transform holder;
            //если "голова" НЕ имеет как дочернего объекта другую "голову")
			if (ContainerFood.GetChild(0).GetChild(0).gameObject.name == "GOLOVA")
			{
				holder = ContainerFood.GetChild(0);
			}
            //иначе, если есть вложенность в несколько голов (как в случае с мясом на макаронах)
			else
			{
				holder = ContainerFood.GetChild(0).GetChild(0);
			}

			holder.name = foodPrefab.transform.GetChild(0).gameObject.name;
			foodPrefab = foodPrefab.transform.GetChild(0).gameObject;
			// The prefab's first child holds the model. That child's own first child supplies the
			// shared mesh and material, which are added as new components on the holder's first
			// child.
			Material material = foodPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;
			Mesh mesh = foodPrefab.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh;

			MeshRenderer meshRenderer = holder.GetChild(0).gameObject.AddComponent<MeshRenderer>();

			meshRenderer.material = material;

			MeshFilter meshFilter = holder.GetChild(0).gameObject.AddComponent<MeshFilter>();
			meshFilter.mesh = mesh;


			// Children from index 1 onward are cloned under the holder with the prefab's local
			// position, local scale and name. Index 0 is the mesh source already used above.
			for (int j = 1; j < foodPrefab.transform.childCount; j++)
			{
				string name = foodPrefab.transform.GetChild(j).name;
				newGO = UnityEngine.Object.Instantiate(foodPrefab.transform.GetChild(j).gameObject);

				newGO.transform.parent = holder;
				newGO.transform.localScale = foodPrefab.transform.GetChild(j).transform.localScale;
				newGO.transform.localPosition = foodPrefab.transform.GetChild(j).transform.localPosition;
				newGO.name = name;

			}

			ContainerFood.localScale = goScale;
			ContainerFood.parent = this._gameObjectsParent.transform;
		}

		private bool HasUnusedTag()
		{
			for (int k = 0; k < _namesParent.transform.childCount; k++)
			{
				if (!foodColor.Contains(_namesParent.transform.GetChild(k).gameObject.tag))
					return true;
			}
			return false;
		}

		void GetFood()
		{
			childCount = _namesParent.transform.childCount;
			// The outer loop draws a new candidate and loads its prefab each pass, until the last
			// lookup in SetFoodName succeeds.
			do
			{
				isHaveSexTagger = false;
				tempGO = ContainerFood = this._namesParent.transform.GetChild(UnityEngine.Random.Range(0, childCount));

				foodPrefab = Resources.Load("Prefabs/FOOD1/" + ContainerFood.name) as GameObject;

				// Walks down the chain of first children, tagging each level with the element from
				// the prefab's first grandchild, until it reaches a node with no children.
				do
				{
					if (tempGO.gameObject)
					{
						SetFoodName(tempGO.gameObject, foodPrefab.transform.GetChild(0).GetChild(0).gameObject.GetComponent<SexTagger>().thisGameElement);
						//если у "головы" есть дочерний объект, в ыхходим на "голову" ниже и проверяем на наличие тегера
						if (tempGO.childCount > 0)
						{
							tempGO = tempGO.GetChild(0);
							SetFoodName(tempGO.gameObject, foodPrefab.transform.GetChild(0).GetChild(0).gameObject.GetComponent<SexTagger>().thisGameElement);
						}
                    }
                    //повторяем той момента, пока не дойдем до последней головы и проверим, есть ли на ней тэггер
                } while (tempGO.childCount > 0);
			}
			while (!isHaveSexTagger);
		}
	}
}
