/*
 * Storage resource kind; container is 0, so an unset value means container.
 */
using Azure;
using Azure.StorageServices;

namespace Azure.StorageServices
{
	public enum ResType
	{
		container,
		blob
	}

}
