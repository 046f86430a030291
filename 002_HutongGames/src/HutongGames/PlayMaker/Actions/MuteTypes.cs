/*
 * Five categories numbered 0 to 4, with FoodName first.
 */
namespace HutongGames.PlayMaker.Actions
{
	public enum MuteTypes
	{
		FoodName,
		PersName,
		SizeName,
		Purity,
		ColorName
	}
}
