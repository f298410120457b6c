/*
 * Loads a list of integers from a JSON resource and maps each calendar day to one of them, cycling
 * through the list from a fixed start day. Load must run before the other methods, and each call
 * appends the values again.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class CardDistributionSelector
{
    private const string PATH_FILE = "Excel2Json/card_library_Tablib Dataset";
    private static bool isLoaded = false;
    private static List<int> sData = new List<int>();

    private static System.DateTime sStartDate;

    public static void Load()
    {
        isLoaded = true;
        TextAsset file = Resources.Load<TextAsset>(PATH_FILE);
        var jsonData = JSON.Parse(file.text)["array"].AsArray;
        for (int i = 0; i < jsonData.Count; i++) {
            // Each element needs a "value" field that int.Parse accepts, otherwise it throws.
            sData.Add(int.Parse(jsonData[i]["value"]));
        }
        CardDistributionSelector.sStartDate = new System.DateTime(2017, 8, 1);
        Resources.UnloadAsset(file);
    }

    /// <summary>
    /// Get the card distribution value of the specific date. Start date:2017-08-01 
    /// </summary>
    /// <param name="time">Time of the date.</param>
    /// <returns>Card distribution</returns>
    public static int GetDistributionValue(System.DateTime time)
    {
        int offset = GetIntervalDays(time);
        // The C# % operator keeps the dividend's sign, so days before the start give negative
        // remainders; e.g. -1 with 10 entries becomes -1 and is then corrected to 9.
        int index = offset % sData.Count;

        // Modular arithmetic, index should between 0 and sData.Count.
        if (index < 0) {
            index += sData.Count;
        }

        return sData[index];
    }

    public static int GetIntervalDays(System.DateTime date)
    {
        // The time of day is dropped, so any moment on the same date gives the same count.
        date = new System.DateTime(date.Year, date.Month, date.Day);
        return (date - sStartDate).Days;
    }

    public static int GetCapacity()
    {
        return sData.Count;
    }

    public static int GetGameNumber(int index)
    {
        return sData[index];
    }
}
