using System;
using System.Globalization;

/// <summary>
/// The forms in which dates are kept in PlayerPrefs and sent to analytics.
/// </summary>
public static class DateTimeUtil
{
	public static string DateTimeToStringPlayerPrefs(DateTime dateTime)
	{
		return dateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
	}

	public static string HourToStringPlayerPrefs(DateTime dateTime)
	{
		return dateTime.ToString("HH", CultureInfo.InvariantCulture);
	}

	public static string WeekDayToStringPlayerPrefs(DateTime dateTime)
	{
		return dateTime.DayOfWeek.ToString();
	}
}
