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
			bool flag = this.gameObjects == null;
			if (!flag)
			{
				bool flag2 = this.gameObjects.Length == 0;
				if (!flag2)
				{
					bool flag3 = this.storeGameObjects == null;
					if (!flag3)
					{
						bool flag4 = this.storeGameObjects.Length == 0;
						if (!flag4)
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
									bool flag6 = list[i] == num;
									if (flag6)
									{
										flag5 = false;
									}
								}
								bool flag7 = flag5;
								if (flag7)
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
