/*
 * Copies the configured animation name into Store and finishes. No Animation component is queried,
 * so the result is only the name that was set.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_Animation")]
    [Tooltip("Not Work With -1 Speed!!!")]
    public class GetAnimClipName : FsmStateAction
    {
        [Tooltip("Game Object to play the animation on.")]
        [RequiredField]
        public FsmOwnerDefault gameObject;
        [Tooltip("The name of the animation to play.")]
        [UIHint(UIHint.Animation)]
        public FsmString animName;
        public FsmString Store;

        public override void OnEnter()
        {
            Store.Value = animName.Value;
            Finish();
        }
    }
}
