/*
 * Regional variants are the base value times 100 plus an index: es 5 gives esMX 501.
 */
using System;

[Serializable]
public enum CyreDorUILang
{
	none,
	en,
	ru,
	ja,
	fr,
	es,
	it,
	pt,
	de,
	zh,
	ko,
	tr,
	uk,
	hi,
	id,
	ms,
	enGB = 101,
	enAU,
	esMX = 501,
	ptBR = 701,
	deAT = 801,
	zhTW = 901,
	msMY = 1501, NONE = -1, unknown = -2, Global_common = 99
}
