using System;

/// <summary>
/// Date and clock helpers for the daily deals and the timed levels.
/// </summary>
public static class CustomTime
{
	/// <summary>
	/// lastDay is a stored DateTime.Today.ToString(). "Never" (nothing stored yet) does not parse,
	/// so it counts as a new day.
	/// </summary>
	public static bool NewDay(string lastDay)
	{
		DateTime day;
		if(!DateTime.TryParse(lastDay, out day))
			return true;

		return DateTime.Today > day.Date;
	}

	/// <summary>
	/// Minutes and two-digit seconds, e.g. 90 gives "1:30".
	/// </summary>
	public static string ConvertSecondsToTime(int seconds)
	{
		return (seconds / 60).ToString() + ":" + (seconds % 60).ToString("00");
	}
}
