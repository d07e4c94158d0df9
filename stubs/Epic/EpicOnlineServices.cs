// Stand-in for the Epic Online Services SDK: the types the SDK's files under src/Epic refer to, no members beyond those.
using System;

namespace Epic.OnlineServices
{
	public enum Result
	{
		Success = 0,
	}

	public sealed class Utf8String
	{
	}

	public sealed class ProductUserId
	{
	}
}

namespace Epic.OnlineServices.Platform
{
	public struct AndroidInitializeOptionsInternal
	{
	}
}

namespace Epic.OnlineServices.Achievements
{
	public struct UnlockedAchievementInternal
	{
		public Utf8String AchievementId { get; set; }
		public DateTimeOffset? UnlockTime { get; set; }
	}
}
