/*
 * Foods run from Banana at 0 to Cauliflower at 46. Values follow declaration order, so inserting a
 * member shifts every later value.
 */
using FunnyFoods;

namespace FunnyFoods
{
	public enum GameElements
	{
		Banana,
		Apple,
		Melon,
		Corn,
		Cheese,
		Lemon,
		Pear,
		Grapes,
		Eggplante,
		Cabbage,
		Blackberry,
		Fig,
		Watermelon,
		Cucumber,
		Broccoli,
		Peas,
		Mafin,
		Coconut,
		Cookie,
		Ice_cream,
		Chocolate,
		Potato,
		Plum,
		Jelly,
		Blueberry,
		Lollipop,
		Strawberry,
		Tomato,
		Radish,
		Bell_pepper,
		Chili_pepper,
		Pomegranate,
		Pumpkin,
		Onion,
		Persimmon,
		Yogurt,
		Mushroom,
		Egg,
		Garlic,
		Zephyr,
		Orange,
		Carrot,
		Raspberry,
		Mulberry,
		Daikon,
		Walnut,
		Cauliflower,
		/// <summary>
		/// Upper-case items start here, from BOAT at 47 to TRAPEZE at 61.
		/// </summary>
		BOAT,
		TRUCK,
		PAN,
		STAR,
		RECTANGLE,
		DIAMOND,
		SQUARE,
		OVAL,
		CIRCLE,
		TRIANGLE,
		SEMICIRCLE,
		HEART,
		HEXAGON,
		PENTAGON,
		TRAPEZE
	}
}
