// The maker's licence check: asks Google Play licensing whether this install is licensed and reports the answer once,
// when it comes, to the callback (Licensed, NotLicensed, or Unknown when the server could not be reached).
using System;
using GooglePlayLicensing;

namespace Beldero.ToolKit
{
	public static class LicenseChecker
	{
		public enum CheckResult
		{
			Unknown,
			Licensed,
			NotLicensed
		}

		public class CheckEventArgs : EventArgs
		{
			public CheckEventArgs(CheckResult result, string error)
			{
				Result = result;
				Error = error;
			}

			public CheckResult Result { get; private set; }

			/// <summary>
			/// Why the install was not found licensed; empty when it was.
			/// </summary>
			public string Error { get; private set; }
		}

		public static void Initialize(string publicKey, EventHandler<CheckEventArgs> callback)
		{
			LicensingService.CheckAccess(publicKey, response =>
			{
				CheckEventArgs args;
				switch (response)
				{
					case LicensingService.LICENSED:
						args = new CheckEventArgs(CheckResult.Licensed, string.Empty);
						break;
					case LicensingService.NOT_LICENSED:
						args = new CheckEventArgs(CheckResult.NotLicensed, "NOT_LICENSED");
						break;
					default:
						args = new CheckEventArgs(CheckResult.Unknown, "response " + response);
						break;
				}
				if (callback != null)
				{
					callback(null, args);
				}
			});
		}
	}
}
