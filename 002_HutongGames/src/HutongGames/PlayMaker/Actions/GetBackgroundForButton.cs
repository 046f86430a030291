/*
 * Finds the background object paired with a level button by mirroring the button's position into
 * another branch of the hierarchy. The result goes into FSMBackground. The two branches must have
 * identical child ordering.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("V.V.V")]
    public class GetBackgroundForButton : FsmStateAction
    {
        public FsmGameObject FSMLevelButton;
        public FsmGameObject FSMBackground;

        public override void OnEnter()
        {
            // When the field is not assigned, the global FSM variable "Total/LevelButton" is used
            // instead.
            if (FSMLevelButton == null)
            {
                FSMLevelButton = FsmVariables.GlobalVariables.GetFsmGameObject("Total/LevelButton");
            }

            if (FSMLevelButton == null)
            {
                throw new Exception("Level button not initialized");
            }
            

            // Climbs from the button's parent up three levels, then takes child 1 and then child
            // 0. For example, a button at sibling index 1 in a group at sibling index 3 resolves
            // to realParent.GetChild(3).GetChild(1).
            Transform realParent = LevelButtonParent().parent.parent.parent.GetChild(1).GetChild(0);
            Transform right = realParent.GetChild(LevelButtonParent().GetSiblingIndex());
            Transform child = right.GetChild(LevelButton().GetSiblingIndex());

            FSMBackground.Value = child.gameObject;
            Finish();
        }

        private Transform LevelButtonParent()
        {
            return LevelButton().parent;
        }

        private Transform LevelButton()
        {
            return FSMLevelButton.Value.transform;
        }
    }
}
