/*
 * Fades the alpha of MeshRenderer materials on the listed objects, and optionally on all their
 * descendants, toward 1 (appare) or 0 (dissappare) over about timeToFinish seconds. OnUpdate walks
 * every target each frame. While updateCount is 1 it only counts the renderers whose material has
 * a _Color property. On later updates it advances a shared timer and writes the new alpha into
 * each of those materials. When the fade reaches its end, the action finishes and sends
 * finishEvent.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Velverel/FunnyFoods2+")]
	public class AppareDissappareGO : FsmStateAction
	{
		public FsmOwnerDefault[] objs;
		public FsmFloat timeToFinish;
		public FsmBool appare;
		public FsmBool dissappare;
		public FsmBool recursive;
		public FsmEvent finishEvent;
		/// <summary>
		/// Shared timer that grows by Time.deltaTime once for every counted renderer visited in a
		/// frame, not once per frame.
		/// </summary>
		private float i;
		/// <summary>
		/// Alpha derived from i; clamped to 0 when fading out.
		/// </summary>
		private float currentI;
		/// <summary>
		/// Renderers counted during the first update. Dividing by this count makes the fade length
		/// independent of how many renderers advance the timer: with 4 renderers and timeToFinish
		/// 2, i grows by 4·dt per frame against a divisor of 8, so alpha goes from 0 to 1 in 2
		/// seconds.
		/// </summary>
		private int childCount;
		private int updateCount;
		private GameObject child;

		public override void OnEnter()
		{
			this.i = 0f;
			this.currentI = 0f;
			// Exactly one of appare and dissappare is expected. Otherwise an error is logged and
			// execution continues: both branches run if both are set, and none runs if neither is.
			if ((this.appare.Value && this.dissappare.Value) || (!this.appare.Value && !this.dissappare.Value))
			{
				Debug.LogError("Ты уже как-то определись!");
			}
		}

		public override void OnUpdate()
		{
			this.updateCount++;
			for (int i = 0; i < this.objs.Length; i++)
			{
				if (this.recursive.Value)
				{
					this.RecursiveSetAlpha(base.Fsm.GetOwnerDefaultTarget(this.objs[i]));
				}
				else
				{
					this.SetAlpha(base.Fsm.GetOwnerDefaultTarget(this.objs[i]));
				}
			}
		}

		public void RecursiveSetAlpha(GameObject gameObj)
		{
			this.SetAlpha(gameObj);
			for (int i = 0; i < gameObj.transform.childCount; i++)
			{
				GameObject gameObjOfTransform = gameObj.transform.GetChild(i).gameObject;
				this.RecursiveSetAlpha(gameObjOfTransform);
			}
		}

		private void SetAlpha(GameObject GameObj)
		{
			Renderer meshRenderer = GameObj.GetComponent<MeshRenderer>();
			if (meshRenderer != null && meshRenderer.material.HasProperty("_Color"))
			{
				// The first update is a counting pass only, and no alpha is written.
				if (this.updateCount == 1)
				{
					this.childCount++;
				}
				else
				{
					Material material = GameObj.GetComponent<Renderer>().material;
					if (this.dissappare.Value)
					{
						this.i += Time.deltaTime;
						// Example: timeToFinish 1, one renderer, i 0.25 gives alpha 0.75.
						this.currentI = 1f - this.i / (this.timeToFinish.Value * (float)this.childCount);
						if (this.currentI < 0f)
						{
							this.currentI = 0f;
						}
						// The !Finished guard stops later renderers in the same frame from
						// finishing again and resending finishEvent.
						if (this.currentI <= 0f && !base.Finished)
						{
							material.color = new Color(material.color.r, material.color.g, material.color.b, 0f);
							base.Finish();
							if (this.finishEvent != null)
							{
								base.Fsm.Event(this.finishEvent);
							}
						}
						Color color = GameObj.GetComponent<Renderer>().material.color;
						color.a = this.currentI;
						GameObj.GetComponent<Renderer>().material.color = color;
					}
					if (this.appare.Value)
					{
						this.i += Time.deltaTime;
						this.currentI = this.i / (this.timeToFinish.Value * (float)this.childCount);
						if (this.currentI >= 1f && !base.Finished)
						{
							material.color = new Color(material.color.r, material.color.g, material.color.b, 1f);
							base.Finish();
							if (this.finishEvent != null)
							{
								base.Fsm.Event(this.finishEvent);
							}
						}
						Color color = GameObj.GetComponent<Renderer>().material.color;
						color.a = this.currentI;
						GameObj.GetComponent<Renderer>().material.color = color;
					}
				}
			}
		}
	}
}
