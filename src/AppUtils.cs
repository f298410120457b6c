/*
 * Sends messages and statistics events to the host by calling static methods of a Java class
 * through AndroidJavaClass, making a new class handle on each call. The Upload101 helpers forward
 * to Upload101 with a count of 1 and realtime false. Upload101WithTab first turns its int tab into
 * text.
 */
using UnityEngine;

/// <summary>
/// The app version and the calls into the host app: messages and statistics.
/// </summary>
public class AppUtils
{
	public const string VERSION_NAME = "3.2.0";
	public const int VERSION_CODE = 320;

	private const string HOST_CLASS = "com.tellera.card.AppHost";

	public static void SendHostMessage(int what, int arg1, int arg2, string extra = null)
	{
		new AndroidJavaClass(HOST_CLASS).CallStatic("sendMessage", what, arg1, arg2, extra);
	}

	public static void Upload101(string action, string entrance, string tab, int count, bool realtime)
	{
		new AndroidJavaClass(HOST_CLASS).CallStatic("upload101", action, entrance, tab, count, realtime);
	}

	public static void Upload101WithEntrance(string action, string entrance, string tab)
	{
		Upload101(action, entrance, tab, 1, false);
	}

	public static void Upload101WithTab(string action, string entrance, int tab)
	{
		// Concatenating with string.Empty turns the int into its decimal text, so a tab of 3 is
		// sent as "3".
		Upload101(action, entrance, tab + string.Empty, 1, false);
	}

	public static void UACTrackEvent(string name, int value)
	{
		new AndroidJavaClass(HOST_CLASS).CallStatic("uacTrackEvent", name, value);
	}
}
