/*
 * Option structs naming the users for an achievement query, and the user plus achievement IDs to
 * unlock.
 */
namespace Epic.OnlineServices
{
	namespace Achievements
	{

		public struct QueryPlayerAchievementsOptions
		{
			public ProductUserId TargetUserId { get; set; }
			public ProductUserId LocalUserId { get; set; }
		}
		public struct UnlockAchievementsOptions
		{
			public ProductUserId UserId { get; set; }
			public Utf8String[] AchievementIds { get; set; }
		}
	}
}
