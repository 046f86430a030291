/*
 * Stores the name of the owner's renderer material, without the " (Instance)" suffix, and
 * finishes.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    public class RZ_GetGOMaterialName : FsmStateAction
    {
        public override void OnEnter()
        {
            this.Name.Value = base.Fsm.GetOwnerDefaultTarget(this.GameObject).GetComponent<Renderer>().material.name;
            if (this.Name.Value.Contains(" (Instance)"))
            {
                // The last 11 characters, the length of " (Instance)", are cut off. For example,
                // "Red (Instance)" becomes "Red".
                this.Name.Value = this.Name.Value.Substring(0, this.Name.Value.Length - 11);
            }
            base.Finish();
        }
        public FsmOwnerDefault GameObject;
        public FsmString Name;
    }
}
