/*
 * Azure is 0, so an unset storage choice means Azure.
 */
using System;

namespace RENNOVIA.FileStorage
{
	[Serializable]
	public enum CyreDorStorageServices
	{
		Azure,
		OVH
	}
}
