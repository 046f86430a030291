using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_SelectSomeRandomObjects : FsmStateAction
	{
		public FsmGameObject[] gameObjects;
		[RequiredField]
		public FsmGameObject[] storeGameObjects;

		public override void Reset()
		{
			this.gameObjects = new FsmGameObject[4];
			this.storeGameObjects = new FsmGameObject[2];
		}

		public override void OnEnter()
		{
			this.DoSelectRandomGameObject();
			base.Finish();
		}

		private void DoSelectRandomGameObject()
		{
			if (this.gameObjects != null)
			{
				if (this.gameObjects.Length != 0)
				{
					if (this.storeGameObjects != null)
					{
						if (this.storeGameObjects.Length != 0)
						{
							if (this.storeGameObjects.Length > this.gameObjects.Length)
							{
								return;
							}
							List<int> list = new List<int>();
							do
							{
								bool flag5 = true;
								int num = UnityEngine.Random.Range(0, this.gameObjects.Length);
								for (int i = 0; i < list.Count; i++)
								{
									if (list[i] == num)
									{
										flag5 = false;
									}
								}
								if (flag5)
								{
									list.Add(num);
								}
							}
							while (list.Count < this.storeGameObjects.Length);
							for (int j = 0; j < this.storeGameObjects.Length; j++)
							{
								this.storeGameObjects[j].Value = this.gameObjects[list[j]].Value;
							}
							base.Finish();
						}
					}
				}
			}
		}
	}
}
