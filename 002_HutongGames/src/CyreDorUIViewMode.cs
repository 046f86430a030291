/*
 * Each view has one bit, from 1 to 0x4000, so views combine: InfoView | HelpView is 3. No member
 * but None is 0.
 */
using System;

[Serializable]
[Flags]
public enum CyreDorUIViewMode
{
	None = 0,
	InfoView = 1,
	HelpView = 2,
	SettingsView = 4,
	CrossPromotionView = 8,
	ParentalGateView = 0x10,
	BuyFullVersionView = 0x20,
	FadingView = 0x40,
	ReviewView = 0x80,
	InfoWithInAppView = 0x100,
	InAppView = 0x200,
	InAppActionView = 0x400,
	SceneObjectView = 0x800,
	PlayMakerView = 0x1000,
	DummyView = 0x2000,
	AppLinksView = 0x4000
}
