/*
 * Turns a remaining duration into localized countdown text. The full form shows the two largest
 * units that apply, and the short form shows only the largest. Unit labels come from
 * SmartLocalization by key, so each language supplies its own suffixes.
 */
using System;
using UnityEngine;

public class TimeFormatter : MonoBehaviour {

    public static string GetFormattedTime(int seconds)
    {
        // Second counts above 59 are allowed, because TimeSpan spreads them into larger units:
        // 3725 becomes 1 hour, 2 minutes, 5 seconds.
        return GetFormattedTime(new TimeSpan(0, 0, seconds));
    }

    public static string GetFormattedTime(TimeSpan timeLeft)
    {
        if (timeLeft.TotalDays >= 1)
        {
            // Smaller units are cut off, not rounded. 90061 seconds is 1 day 1 hour 1 minute 1
            // second, and yields 01 plus the days label, then 01 plus the hours label.
            return String.Format ("{0:00}{1} {2:00}{3}", timeLeft.Days, SmartLocalization.LanguageManager.Instance.GetTextValue ("util_TimeDays"), timeLeft.Hours, SmartLocalization.LanguageManager.Instance.GetTextValue ("util_TimeHours"));
        }
        if (timeLeft.TotalHours >= 1){
            return String.Format ("{0:00}{1} {2:00}{3}", timeLeft.Hours, SmartLocalization.LanguageManager.Instance.GetTextValue ("util_TimeHours"), timeLeft.Minutes, SmartLocalization.LanguageManager.Instance.GetTextValue ("util_TimeMinutes"));
        }
        
        return String.Format ("{0:00}{1} {2:00}{3}", timeLeft.Minutes, SmartLocalization.LanguageManager.Instance.GetTextValue ("util_TimeMinutes"), timeLeft.Seconds, SmartLocalization.LanguageManager.Instance.GetTextValue ("util_TimeSeconds"));
    }

    public static string GetShortFormattedTime(int seconds)
    {
        return GetShortFormattedTime(new TimeSpan(0, 0, seconds));
    }

    public static string GetShortFormattedTime(TimeSpan timeLeft)
    {
        if (timeLeft.TotalDays >= 1)
        {
            return String.Format ("{0}{1}", timeLeft.Days, SmartLocalization.LanguageManager.Instance.GetTextValue ("util_TimeDays"));
        }
        // Only one unit is shown, so 3725 seconds gives 1 plus the hours label.
        if (timeLeft.TotalHours >= 1){
            return String.Format ("{0}{1}", timeLeft.Hours, SmartLocalization.LanguageManager.Instance.GetTextValue ("util_TimeHours"));
        }

        if (timeLeft.TotalMinutes >= 1){
            return String.Format ("{0}{1}", timeLeft.Minutes, SmartLocalization.LanguageManager.Instance.GetTextValue ("util_TimeMinutes"));
        }
        
        return String.Format ("{0}{1}", timeLeft.Seconds, SmartLocalization.LanguageManager.Instance.GetTextValue ("util_TimeSeconds"));
    }
}
