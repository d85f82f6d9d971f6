public class Formatter
{
	// A number of seconds in a format made of dd, hh, mm and ss (two digits each): the largest unit in the format holds
	// the whole of its part, e.g. 90061 s is "01" as "dd", "25:01:01" as "hh:mm:ss".
	public static string TimeToDate(int seconds, string format)
	{
		int days = seconds / 86400;
		int hours = seconds / 3600;
		int minutes = seconds / 60;
		int secs = seconds % 60;
		if (format.Contains("dd"))
		{
			hours = hours % 24;
		}
		if (format.Contains("hh") || format.Contains("dd"))
		{
			minutes = minutes % 60;
		}
		return format.Replace("dd", TwoDigits(days)).Replace("hh", TwoDigits(hours)).Replace("mm", TwoDigits(minutes)).Replace("ss", TwoDigits(secs));
	}

	private static string TwoDigits(int n)
	{
		return n < 10 ? "0" + n : n.ToString();
	}
}
