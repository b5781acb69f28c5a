/*
 * Converts dates to and from the fixed text form year-month-day hours:minutes:seconds, and
 * measures the gap between two dates.
 */
using UnityEngine;
using System;

public class DateUtils
{

    public static DateTime stringToDate(string dateStr)
    {
        return DateTime.ParseExact(dateStr, "yyyy-MM-dd HH:mm:ss", null);
    }

    public static string dateToString(DateTime date)
    {
        return date.ToString("yyyy-MM-dd HH:mm:ss");
    }

    public static int differenceInSeconds(DateTime date1, DateTime date2)
    {
        // The result is positive when date1 is later, and the fraction is truncated toward zero.
        return (int)(date1 - date2).TotalSeconds;
    }

}
