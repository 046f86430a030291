/*
 * Fades the material colour of a target object, or with isRecursive its whole hierarchy, from
 * FromColor or the object's own colour to ToColor over time seconds. OnEnter resets the counters
 * and reads the start colour. The first OnUpdate only counts renderers; later updates advance a
 * shared clock and lerp each material. When the fade ends, the action finishes and sends
 * finishEvent.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Velverel/FunnyFoods2+")]
    public class SetColor : FsmStateAction
    {
        public FsmOwnerDefault GO;
        public bool FromSelfColor;
        public bool isRecursive;
        public FsmColor FromColor;
        public FsmColor ToColor;
        public FsmFloat time;
        private float fromR;
        private float fromG;
        private float fromB;
        private float fromA;

        private float currentTime;
        private float R;
        private float G;
        private float B;
        private float A;

        private float lerpTime;

        private Material material;
        private Renderer renderer;

		public FsmEvent finishEvent;
		
		private GameObject gameObject;
		/// <summary>
		/// Renderers with a material, counted on the first update; the duration is scaled by this
		/// count because each such renderer advances currentTime.
		/// </summary>
		private int childCount;
		private int updateCount;

		/// <summary>
		/// The start-colour walk covers all children even without isRecursive. Each renderer with
		/// "_Color" overwrites this value, so the last one found in depth-first order wins; if none
		/// is found, it stays transparent black.
		/// </summary>
		private Color startColor;


		public override void OnEnter()
		{
			currentTime = lerpTime = 0f;
			childCount = updateCount = 0;
			startColor = Vector4.zero;
			
			gameObject = Fsm.GetOwnerDefaultTarget(GO);
			
			RecursiveGetStartColor(gameObject);
			
			if (FromSelfColor)
			{
				fromR = startColor.r;
				fromG = startColor.g;
				fromB = startColor.b;
				fromA = startColor.a;
			}
			else
			{
				fromR = FromColor.Value.r;
				fromG = FromColor.Value.g;
				fromB = FromColor.Value.b;
				fromA = FromColor.Value.a;
			}
		}

		public override void OnUpdate()
		{
			updateCount++;

			if (isRecursive)
			{
				RecursiveSetColorByTime(gameObject);
			}
			else
			{
				SetColorByTime(gameObject);
			}
		}

		void RecursiveSetColorByTime(GameObject go)
		{
			SetColorByTime(go);

			for (var i = 0; i < go.transform.childCount; i++)
			{
				RecursiveSetColorByTime(go.transform.GetChild(i).gameObject);
			}
		}

		void GetStartColor(GameObject go)
		{
			renderer = go.GetComponent<Renderer>();

			if (renderer && renderer.GetComponent<Renderer>().material &&
			    renderer.GetComponent<Renderer>().material.HasProperty("_Color"))
			{
				startColor = renderer.GetComponent<Renderer>().material.color;
			}
		}

		void RecursiveGetStartColor(GameObject go)
		{
			GetStartColor(go);

			for (var i = 0; i < go.transform.childCount; i++)
			{
				RecursiveGetStartColor(go.transform.GetChild(i).gameObject);
			}
		}

		void SetColorByTime(GameObject go)
        {
            renderer = go.GetComponent<Renderer>();

            if (renderer)
            {
                // Renderer.material gives this renderer its own material instance, so other
                // objects using the original material are not recoloured.
                material = renderer.material;

                if (material)
                {
                    // The first update only counts renderers and leaves colours untouched for that
                    // frame.
                    if (updateCount == 1)
                    {
                        childCount++;
                    }
                    else
                    {
                        // On Android and iPhone, materials without "_Color" get a
                        // platform-specific shader; on other platforms they keep their shader.
                        if (!material.HasProperty("_Color"))
                        {
                            if (Application.platform == RuntimePlatform.Android)
                            {
                                material.shader = Shader.Find("BelderoUber/RGB+A/TC/Color: Silhouette Alpha");
                            }
                            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                            {
                                material.shader = Shader.Find("BelderoUber/RGBA/TC/Color: Silhouette Alpha");
                            }
                        }

                        if (!FromSelfColor)
                        {
                            material.color = new Color(fromR, fromG, fromB, fromA);
                        }

                        currentTime += Time.deltaTime;
                        // With time 2, four renderers and 0.05 s frames, each frame adds 0.2 to
                        // currentTime and 0.025 to lerpTime, so the fade reaches 1 after 40
                        // frames, or 2 s. A time of 0 gives an infinite value that Mathf.Lerp
                        // clamps, so the fade ends at once.
                        lerpTime = currentTime / (time.Value * childCount);

                        R = Mathf.Lerp(fromR, ToColor.Value.r, lerpTime);
                        G = Mathf.Lerp(fromG, ToColor.Value.g, lerpTime);
                        B = Mathf.Lerp(fromB, ToColor.Value.b, lerpTime);
                        A = Mathf.Lerp(fromA, ToColor.Value.a, lerpTime);

                        material.color = new Color(R, G, B, A);

                        // Renderers later in the same walk still get their colour, but Finished
                        // stops them from finishing again.
                        if (lerpTime >= 1 && !Finished)
                        {
	                        CustomFinish ();
                        }
                    }
                }
            }
		}

	    
	    private void CustomFinish()
	    {
		    Finish();
		
		    if (finishEvent != null)
		    {
			    Fsm.Event(finishEvent);
		    }
	    }
    }
}
