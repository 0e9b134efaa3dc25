// Stand-in for the analytics helper: prints each event it would send, and sends nothing.
using System;

public static class GoogleAnalyticsHelper
{
	static string account = "", domain = "";

	public static void Settings(string accountId, string domainName)
	{
		account = accountId;
		domain = domainName;
	}

	public static void LogEvent(string studio, string gameName, string category, string action, int value)
	{
		Console.WriteLine("analytics " + account + " " + domain + ": " + studio + "/" + gameName + " " + category + " " + action + " " + value);
	}
}
