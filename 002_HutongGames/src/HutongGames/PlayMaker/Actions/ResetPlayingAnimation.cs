/*
 * A PlayMaker action that handles each listed object's Animation component. It rewinds every clip
 * that is currently playing to its first frame and stops it, then removes matching audio sources
 * from the shared audio controller. Any exception is logged and the action finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FF2_Velverel")]
	public class ResetPlayingAnimation : FsmStateAction
	{
		public FsmOwnerDefault[] gameObject;

		public override void OnEnter()
		{
            try
            {
                for (int i = 0; i < gameObject.Length; i++)
                {
                    GameObject go = Fsm.GetOwnerDefaultTarget(gameObject[i]);

                    ResetAnimation(go);
                }
            }
            catch
            {
                Debug.Log(" ERROR  RZ_ResetPlayingAnimation  ERROR");
                Finish();
            }
            
			Finish();
		}

        public void ResetAnimation(GameObject go)
        {
            if (go)
            {
                Animation animation;
                if ((animation = go.GetComponent<Animation>()) != null)
                {
                    foreach (AnimationState animationState in animation)
                    {
                        string name = animationState.name;
                        if (animation.IsPlaying(name))
                        {
                            // Setting time to zero, enabling the state, sampling and then
                            // disabling it poses the object at frame zero and leaves the state
                            // stopped. Without Sample, the pose would stay where playback left it.
                            animation[name].time = 0f;
                            animation[name].enabled = true;
                            animation.Sample();
                            animation[name].enabled = false;
                            // Audio sources on the AudioController singleton whose clip name
                            // equals the animation state's name are destroyed, so a sound that
                            // shares the clip's name stops with it.
                            AudioSource[] components = Beldero.Utils.MonoBehaviourSingleton<Beldero.Utils.AudioController>.Instance.transform.GetComponents<AudioSource>();
                            for (int i = 0; i < components.Length; i++)
                            {
                                if (components[i].clip.name == name)
                                {
                                    Object.Destroy(components[i]);
                                }
                            }
                        }
                    }
                }
            }
        }
	}
}
