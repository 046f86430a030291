/// <summary>
/// Six entries numbered by position, from Bulgarian at 0 to Ukrainian at 5.
/// </summary>
public enum OrthoboxCountriesNames
{
	Bulgarian,
	Belarusian,
	Greek,
	SerboCroatian,
	Russian,
	Ukrainian
}
