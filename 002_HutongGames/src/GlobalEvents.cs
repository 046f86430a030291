// The maker's global Messenger event names: the same strings that ZalteRex.EventTypes.AMEvents holds under other names.
using ZalteRex.EventTypes;

public static class GlobalEvents
{
	public const string mg_iapActionComplete = AMEvents.iapActionComplete;

	public const string mg_iapUICommand = AMEvents.iapUICommand;

	public const string mg_adChangeStateAppLink = AMEvents.adChangeStateAppLink;
}
