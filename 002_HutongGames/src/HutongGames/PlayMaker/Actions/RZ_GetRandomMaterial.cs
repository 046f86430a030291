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
		/// With noRepeat, a pick is retried while its name is a substring of all earlier names
		/// joined; after 500 tries the last pick is used anyway.
		/// </summary>
		public override void OnEnter()
		{
			if (noRepeat.Value == false)
			{
				resultMaterial.Value = materials[UnityEngine.Random.Range (0, materials.Length)].Value;
				// Names are joined with no separator, so "Red" also blocks "Re" and "ed".
				temp += resultMaterial.Value.name;
			}
			else
			{
				do
				{
					resultMaterial.Value = materials[UnityEngine.Random.Range (0, materials.Length)].Value;
					index++;
				}
				while(temp.Contains (resultMaterial.Value.name) && index < 500);
				temp += resultMaterial.Value.name;
				// Resets the attempt counter for the next entry.
				index = 0;
			}
			Finish ();
		}
				
	}
}
