/*
 * A PlayMaker action that sets every listed int and float variable to zero, every string variable
 * to empty and every GameObject variable to null, then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class ResetGlobalVariables : FsmStateAction
	{
		/// <summary>
		/// Each element refers to a variable chosen in the editor, so writing Value changes that
		/// variable for everything that reads it.
		/// </summary>
		public FsmInt[] intVariable;

		public FsmFloat[] floatVariable;

		public FsmString[] stringVariable;

		public FsmGameObject[] gameobjectVariable;

		public override void OnEnter()
		{
            // Each array must be non-null, and an empty array simply skips its loop.
            if (intVariable.Length > 0)
            {
                foreach(FsmInt InVar in intVariable)
                    InVar.Value = 0;
            }
            
            if (floatVariable.Length>0)
            {
                foreach (FsmFloat flVar in floatVariable)
                    flVar.Value = 0;
            }

            if (stringVariable.Length>0)
            {
                foreach (FsmString strVar in stringVariable)
                    strVar.Value = string.Empty;
            }

            if (gameobjectVariable.Length > 0)
            {
                foreach (FsmGameObject goVar in gameobjectVariable)
                    goVar.Value = null;
            }
            Finish();
		}
	}
}
