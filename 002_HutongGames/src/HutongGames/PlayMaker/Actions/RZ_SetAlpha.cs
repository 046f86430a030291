/*
 * Sets the alpha of the material colour on a target's MeshRenderer, and on all its descendants by
 * default. The value is first clamped to 0–1, and with everyFrame it is reapplied each frame
 * through the cached transform.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FF2_Tomas")]
	public class RZ_SetAlpha : FsmStateAction
	{
		private void SetAlpha(Transform trans)
		{
			MeshRenderer meshRenderer = trans.GetComponent<MeshRenderer>();
			if (meshRenderer != null)
			{
				// Without a _Color property the colour cannot be written, so one fallback shader
				// is tried, then a second if the first still lacks the property.
				if (!meshRenderer.material.HasProperty("_Color"))
				{
					meshRenderer.material.shader = Shader.Find("Unlit/AlphaSelfIllumWithFade");
				}
				if (!meshRenderer.material.HasProperty("_Color"))
				{
					meshRenderer.material.shader = Shader.Find("BelderoUber/RGB+A/TC/Blend: Alpha");
				}
				// Reading .material gives this renderer its own material instance, so other
				// renderers sharing the material keep their colour.
				Color color = meshRenderer.material.color;
				color.a = this.alpha.Value;
				meshRenderer.material.color = color;
			}
		}

		private void RecursiveSetAlpha(Transform trans)
		{
			this.SetAlpha(trans);
			for (int i = 0; i < trans.childCount; i++)
			{
				this.SetAlpha(trans.GetChild(i));
				this.RecursiveSetAlpha(trans.GetChild(i));
			}
		}

		public override void OnEnter()
		{
			this.tr = base.Fsm.GetOwnerDefaultTarget(this.owner).transform;
			// Clamping writes back into the variable: 1.4 becomes 1 and stays 1 for later frames.
			if (this.alpha.Value > 1f)
			{
				this.alpha.Value = 1f;
			}
			if (this.alpha.Value < 0f)
			{
				this.alpha.Value = 0f;
			}
			if (this.isRecursive.Value)
			{
				this.RecursiveSetAlpha(this.tr);
			}
			else
			{
				this.SetAlpha(this.tr);
			}
			if (!this.everyFrame.Value)
			{
				base.Finish();
			}
		}

		public override void OnUpdate()
		{
			if (this.isRecursive.Value)
			{
				this.RecursiveSetAlpha(this.tr);
				return;
			}
			this.SetAlpha(this.tr);
		}

		public FsmOwnerDefault owner;

		public FsmFloat alpha;

		public FsmBool everyFrame;

		public FsmBool isRecursive = true;

		private Transform tr;
	}
}
