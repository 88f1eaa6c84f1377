/*
 * Lets any key string fetch its translation from the language manager.
 */
using UnityEngine;

public static class StringExtensions
{
    public static string Localize(this string key)
    {
        return SmartLocalization.LanguageManager.Instance.GetTextValue(key);
    }
}
