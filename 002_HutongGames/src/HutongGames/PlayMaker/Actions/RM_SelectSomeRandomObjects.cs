/*
 * Copies a random selection of distinct entries from gameObjects into storeGameObjects, one per
 * slot, then finishes. Nothing is written when either array is null or empty, or when there are
 * more slots than sources.
 */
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
			// Default editor sizes: four sources and two slots.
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
							List<int> indices = new List<int>();
							// Draws random indices and keeps only those not already taken, until
							// there is one per slot. For example, 2 slots from 4 sources yield 2
							// different indices.
							do
							{
								bool isNew = true;
								int index = UnityEngine.Random.Range(0, this.gameObjects.Length);
								for (int i = 0; i < indices.Count; i++)
								{
									if (indices[i] == index)
									{
										isNew = false;
									}
								}
								if (isNew)
								{
									indices.Add(index);
								}
							}
							while (indices.Count < this.storeGameObjects.Length);
							for (int j = 0; j < this.storeGameObjects.Length; j++)
							{
								// Slot j gets the j-th distinct index drawn.
								this.storeGameObjects[j].Value = this.gameObjects[indices[j]].Value;
							}
							base.Finish();
						}
					}
				}
			}
		}
	}
}
