/*
 * Days of the week with DayOfWeek's numbers, Sunday 0 to Saturday 6, plus Allday, which takes 7.
 */
using System;

namespace ElriBex.Proself.SyncTool.Settings
{
	/// <summary>
	/// 曜日（DayOfWeek と同じ値）と毎日
	/// </summary>
	public enum Week
	{
		Sunday = DayOfWeek.Sunday,
		Monday = DayOfWeek.Monday,
		Tuesday = DayOfWeek.Tuesday,
		Wednesday = DayOfWeek.Wednesday,
		Thursday = DayOfWeek.Thursday,
		Friday = DayOfWeek.Friday,
		Saturday = DayOfWeek.Saturday,
		Allday
	}
}
