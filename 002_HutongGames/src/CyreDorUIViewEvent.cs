/*
 * Values differ from declaration order: CancelCreateUIView follows BeforeCreateUIView 5 as 6.
 */
using System;

[Serializable]
public enum CyreDorUIViewEvent
{
	None = 0,
	LangUI = 1,
	BeforeCreateUIView = 5,
	CancelCreateUIView,
	CreateUIView = 2,
	ShowUIView,
	CloseUIView = 4,
	AfterCloseUIView = 7
}
