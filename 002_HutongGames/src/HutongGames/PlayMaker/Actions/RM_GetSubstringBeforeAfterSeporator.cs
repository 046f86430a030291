/*
 * Splits a string at the first occurrence of a separator and stores either the part before it or
 * the part after it, then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RM_GetSubstringBeforeAfterSeporator : FsmStateAction
    {
        public FsmString inputStr;

        public FsmString outputStr;

        public FsmString seporator;

        public FsmBool before;

        public RM_GetSubstringBeforeAfterSeporator()
        {
            inputStr = new FsmString
            {
                UseVariable = true
            };
            outputStr = new FsmString
            {
                UseVariable = true
            };
            seporator = new FsmString();
            before = new FsmBool();
        }

        public override void OnEnter()
        {
            // With separator "_", "a_b_c" gives "a" when before is true and "b_c" otherwise, and
            // input without the separator is copied unchanged. An empty separator matches at index
            // 0, so it gives "" for before and the whole string for after.
            if (inputStr.Value.Contains(seporator.Value))
            {
                int sepIndex = inputStr.Value.IndexOf(seporator.Value, 0);
                if (before.Value)
                {
                    outputStr.Value = inputStr.Value.Substring(0, sepIndex);
                }
                else
                {
                    outputStr.Value = inputStr.Value.Substring(sepIndex + seporator.Value.Length);
                }
            }
            else
            {
                outputStr.Value = inputStr.Value;
            }

            base.Finish();
        }
    }
}
