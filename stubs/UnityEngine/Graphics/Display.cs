// Stand-in for the Unity engine's Cursor and QualitySettings: display settings kept as values.
namespace UnityEngine
{
	public enum CursorLockMode
	{
		None,
		Locked,
		Confined,
	}

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
