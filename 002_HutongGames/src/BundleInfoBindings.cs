// The maker's bindings to the installed app bundle's info: its product (display) name and its identifier.
using UnityEngine;

public static class BundleInfoBindings
{
	public static string bundleProductName { get { return Application.productName; } }
	public static string bundleIdentifier { get { return Application.identifier; } }
}
