/*
 * Declares the native entry point that initializes the online services SDK with Android options.
 */
namespace Epic.OnlineServices
{
	public static class AndroidBindings
	{
		[System.Runtime.InteropServices.DllImport("EOSSDK-Win64-Shipping")]
		internal static extern Result EOS_Initialize(ref Epic.OnlineServices.Platform.AndroidInitializeOptionsInternal options);
	}
}
