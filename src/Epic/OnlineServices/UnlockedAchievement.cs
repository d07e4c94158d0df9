using System;

namespace Epic.OnlineServices
{
	namespace Achievements
	{

		/// <summary>
		/// Holds information about an unlocked achievement
		/// </summary>
		public struct UnlockedAchievement
		{
			/// <summary>
			/// Unique identifier of an unlocked achievement
			/// </summary>
			public Utf8String AchievementId { get; set; }
			/// <summary>
			/// Time when an achievement has been unlocked
			/// Can be null if achievement has been unlocked but the timestamp is unknown
			/// </summary>
			public DateTimeOffset? UnlockTime { get; set; }

			/// <summary>
			/// Copies both fields from the internal form; UnlockTime stays null when the source has
			/// none.
			/// </summary>
			internal void Set(ref UnlockedAchievementInternal other)
			{
				AchievementId = other.AchievementId;
				UnlockTime = other.UnlockTime;
			}
		}
	}
}
