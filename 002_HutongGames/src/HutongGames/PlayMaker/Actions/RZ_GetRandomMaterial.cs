using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets material randomly from an array of Materials.")]
	public class RZ_GetRandomMaterial : ComponentAction<Renderer>
	{
		public FsmMaterial[] materials;
		public FsmMaterial resultMaterial;
		public FsmBool noRepeat;

		private int index;
		private string temp = string.Empty;

		/// <summary>
		/// With noRepeat, a pick is retried while its name matches an earlier picked name;
		/// after 500 tries the last pick is used anyway.
		/// </summary>
		public override void OnEnter()
		{
			if (noRepeat.Value == false)
			{
				resultMaterial.Value = materials[UnityEngine.Random.Range (0, materials.Length)].Value;
				// Each name is wrapped in separators so only whole names match.
				temp += "\0" + resultMaterial.Value.name + "\0";
			}
			else
			{
				do
				{
					resultMaterial.Value = materials[UnityEngine.Random.Range (0, materials.Length)].Value;
					index++;
				}
				while(temp.Contains ("\0" + resultMaterial.Value.name + "\0") && index < 500);
				temp += "\0" + resultMaterial.Value.name + "\0";
				// Resets the attempt counter for the next entry.
				index = 0;
			}
			Finish ();
		}
				
	}
}
