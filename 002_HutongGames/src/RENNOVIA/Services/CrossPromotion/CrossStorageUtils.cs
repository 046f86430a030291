// The maker's storage names for cross-promotion analytics and bundle markers: which file storage (azure or ovh) serves
// the cross promotion now, which one a response URL came from, and a short reason for a failed response.
using System;
using System.Net;
using OVH.StorageServices;
using Azure.StorageServices;
using RENNOVIA.FileStorage;

namespace RENNOVIA.Services.CrossPromotion
{
	public static class CrossStorageUtils
	{
		public const string azureStorage = "azure";
		public const string ovhStorage = "ovh";
		public const string unknownStorage = "unknown";

		/// <summary>
		/// The storage that cross-promotion loads go to (app settings, saved override or remote settings, as Client
		/// chose).
		/// </summary>
		public static string GetCurrentStorageType()
		{
			var service = Client.StorageServiceForCrossPromo;
			if (service is BlobService)
			{
				return azureStorage;
			}
			if (service is OVH.StorageServices.StorageService)
			{
				return ovhStorage;
			}
			return unknownStorage;
		}

		/// <summary>
		/// The storage whose address the URL starts with; never empty, since an empty storage stands for the cache.
		/// </summary>
		public static string GetStorageTypeFromUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return unknownStorage;
			}
			if (StartsWith(url, Client.azureClient.Url))
			{
				return azureStorage;
			}
			if (StartsWith(url, Client.ovhClient.Url))
			{
				return ovhStorage;
			}
			return unknownStorage;
		}

		/// <summary>
		/// "http404" for an answer with an error status; the transport's message (or "noResponse") when no answer came.
		/// </summary>
		public static string ParseErrorFromServerResponce(HttpStatusCode statusCode, string errorMessage)
		{
			int code = (int)statusCode;
			if (code > 0)
			{
				return "http" + code;
			}
			return string.IsNullOrEmpty(errorMessage) ? "noResponse" : errorMessage;
		}

		private static bool StartsWith(string url, string baseUrl)
		{
			return !string.IsNullOrEmpty(baseUrl) && url.StartsWith(baseUrl.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
		}
	}
}
