using System.Diagnostics;

/// <summary>
/// Debug helpers: a named stopwatch whose steps are logged, and plain log lines.
/// </summary>
public static class Dbug
{
	private static string timerName = "";
	private static Stopwatch timer = new Stopwatch();

	public static void TimerInit(string name)
	{
		timerName = name;
		timer.Restart();
	}

	public static void CurrentTimerStatus(string step)
	{
		UnityEngine.Debug.Log("Timer " + timerName + " step " + step + ": " + timer.ElapsedMilliseconds + " ms");
	}

	public static void Log(string text)
	{
		UnityEngine.Debug.Log(text);
	}
}
