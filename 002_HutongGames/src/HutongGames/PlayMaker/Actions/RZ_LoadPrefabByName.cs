using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Loads a prefab from a bundle and stores either the asset itself or a renamed clone of it;
	/// always finishes, leaving storeResult untouched when loading fails.
	/// </summary>
	public class RZ_LoadPrefabByName : FsmStateAction
	{
		public override void OnEnter()
		{
			GameObject gameObject = LoadPrefabAsset.LoadPrefabFromBundle(this.prefabName.Value, this.assetName.Value, false);
			if (gameObject != null)
			{
				if (this.isInstantiate.Value)
				{
					this.storeResult.Value = UnityEngine.Object.Instantiate<GameObject>(gameObject);
					// Keeps the asset's name so lookups by name don't see the "(Clone)" suffix.
					this.storeResult.Value.name = gameObject.name;
					MeshRenderer[] componentsInChildren = this.storeResult.Value.GetComponentsInChildren<MeshRenderer>(true);
					foreach (MeshRenderer meshRenderer in componentsInChildren)
					{
						// Re-looks up each renderer's shader by name so the instance binds to a
						// shader from the running build; if none is found the original shader is
						// kept and only a log line follows.
						Shader shader = Shader.Find(meshRenderer.material.shader.name);
						if (shader == null)
						{
							Debug.Log(meshRenderer.gameObject.name + " meshName " + meshRenderer.material.shader.name);
						}
						else
						{
							meshRenderer.material.shader = shader;
						}
					}
				}
				else
				{
					this.storeResult.Value = gameObject;
				}
			}
			base.Finish();
		}

		public FsmString assetName = string.Empty;

		public FsmString prefabName;

		public FsmGameObject storeResult;

		public FsmBool isInstantiate;
	}
}
