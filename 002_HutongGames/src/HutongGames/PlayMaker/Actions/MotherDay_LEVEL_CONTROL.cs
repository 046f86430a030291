/*
 * A PlayMaker action that copies level settings into global PlayMaker variables. It writes the
 * TortMaterial and ZavitkiMaterial choices as the text of their enum names, and it writes the
 * IngrAlgoritm number as it stands.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class MotherDay_LEVEL_CONTROL : FsmStateAction
	{
		public MotherDay_LEVEL_CONTROL.CakeMaterial TortMaterial;
		public MotherDay_LEVEL_CONTROL.CakeMaterial ZavitkiMaterial;
		public FsmInt IngrAlgoritm;

		public override void OnEnter()
		{
			// Each case writes the same text as the enum member's name, so readers of these
			// globals compare against VANILLA, POMADKA or CHOCOLATE.
			switch (this.TortMaterial)
			{
			case MotherDay_LEVEL_CONTROL.CakeMaterial.VANILLA:
				FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_TortColor").Value = "VANILLA";
				break;
			case MotherDay_LEVEL_CONTROL.CakeMaterial.POMADKA:
				FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_TortColor").Value = "POMADKA";
				break;
			case MotherDay_LEVEL_CONTROL.CakeMaterial.CHOCOLATE:
				FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_TortColor").Value = "CHOCOLATE";
				break;
			}
			switch (this.ZavitkiMaterial)
			{
			case MotherDay_LEVEL_CONTROL.CakeMaterial.VANILLA:
				FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_ZavitkiColor").Value = "VANILLA";
				break;
			case MotherDay_LEVEL_CONTROL.CakeMaterial.POMADKA:
				FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_ZavitkiColor").Value = "POMADKA";
				break;
			case MotherDay_LEVEL_CONTROL.CakeMaterial.CHOCOLATE:
				FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_ZavitkiColor").Value = "CHOCOLATE";
				break;
			}
			FsmVariables.GlobalVariables.GetFsmInt("Velverel_motherDay_IngrAlgoritm").Value = this.IngrAlgoritm.Value;
		}

		/// <summary>
		/// Unity serializes the chosen member as its position: VANILLA is 0, POMADKA is 1 and
		/// CHOCOLATE is 2. Reordering the members changes what saved actions select.
		/// </summary>
		public enum CakeMaterial
		{
			VANILLA,
			POMADKA,
			CHOCOLATE
		}
	}
}
