/// <summary>
/// Values follow declaration order from en 0, unlike the CyreDorUILang numbers.
/// </summary>
public enum ReadyLanguages
{
	en,
	ru,
	zh,
	tr,
	es,
	de,
	fr,
	it,
	pt,
	zh_tw,
	msMY,
	hi,
	id
}
