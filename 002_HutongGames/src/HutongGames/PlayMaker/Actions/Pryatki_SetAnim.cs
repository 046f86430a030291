/*
 * Chooses one of four animation names from two flags and stores it. With boolBottom set, index 0
 * or 1 is picked at random and the coin toss is written back into boolRight. Otherwise boolRight
 * picks 2, and neither flag picks 3.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_GameObject")]
	public class Pryatki_SetAnim:FsmStateAction
	{
		public FsmString[] anims;
		public FsmBool boolBottom;
		public FsmBool boolRight;
        public FsmString storeAnimName;
        private int animIndex;

		public override void OnEnter()
		{
            SetAnim();
            Finish();
        }
        public void SetAnim() {
            if (boolBottom.Value)
            {
                // Random.value above 0.5 sets right and gives index 0; otherwise the index is 1.
                // The anims array therefore needs at least four entries.
                boolRight.Value = Random.value > 0.5f;
                if (boolRight.Value)
                {
                    animIndex = 0;
                }
                else
                {
                    animIndex = 1;
                }
            }
            else if (boolRight.Value)
            {
                animIndex = 2;
            }
            else
            {
                animIndex = 3;
            }

            storeAnimName.Value = anims[animIndex].Value;
        }
    }
}
