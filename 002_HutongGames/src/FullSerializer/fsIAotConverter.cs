/*
 * Exposes a converter's model type and version info, both read-only.
 */
using System;

namespace FullSerializer
{
	public interface fsIAotConverter
	{
		Type ModelType
		{
			get;
		}

		fsAotVersionInfo VersionInfo
		{
			get;
		}
	}
}
