/*
 * Reports whether a position is clear of every child of two parents. storeValue becomes false if
 * any child lies within distance on the x–y plane, and true otherwise.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_Vector3")]
    [Tooltip("change to corr")]
    public class CheckPosForPikabooGO : FsmStateAction
    {
        public FsmVector3 posToTest;
        public FsmGameObject Parent1;
        public FsmGameObject Parent2;
        public FsmFloat distance;
        public FsmBool storeValue;
        Vector3 thisPos, otherPos;
        bool good = true;

        public override void OnEnter()
        {
            storeValue.Value = true;
            good = true;
            GameObject p1 = Parent1.Value;
            GameObject p2 = Parent2.Value;
            int count1 = p1.transform.childCount;
            int count2 = p2.transform.childCount;

            // Both parents must be assigned; a parent with no children adds no constraint.
            if (count1 > 0)
            {
                for (int i = 0; i < count1; i++)
                {
                    if (CheckDistance(posToTest.Value - p1.transform.GetChild(i).position))
                    {
                        good = false;
                    }
                }
            }
            if (count2 > 0)
            {
                for (int i = 0; i < count2; i++)
                {
                    if (CheckDistance(posToTest.Value - p2.transform.GetChild(i).position))
                    {
                        good = false;
                    }
                }
            }
            storeValue.Value = good;

            Finish();
        }

        public bool CheckDistance(Vector3 V1)
        {
            // z is ignored, so a child at (3,4,10) is 5 away from a test point at the origin; the
            // test is strict, so a child at exactly distance counts as clear.
            float dis = Mathf.Sqrt(V1.x * V1.x + V1.y * V1.y);
            return (dis < distance.Value);
        }
    }
}
