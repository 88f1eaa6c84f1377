/*
 * Arabic text support: ArabicFix reshapes strings only under the Arabic locale, ArabicFixForce
 * always does, and both return null or empty strings unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class RTLMultilineTextFixer : MonoBehaviour {
	[SerializeField] private bool CustomRTLLineSpacing;
	[SerializeField] private float RTLLineSpacing = -1;


	public void Awake() {
		Text text = GetComponent<Text>();

		// ArabicSupport.ArabicFixer.Fix не поддерживает переносы строк.
		// Поэтому мы позволяем юнити самому автоматически осуществлять переносы строк в слое Canvas.

		if (GameData.Instance.IsArabicLocale) {
			// Negative spacing makes Unity stack wrapped lines upward, reversing their order for
			// right-to-left text; spacing 1.2 becomes -1.2 unless a custom value is set.
			if (CustomRTLLineSpacing)
				text.lineSpacing = RTLLineSpacing;
			else
				text.lineSpacing = -Mathf.Abs(text.lineSpacing);
		}
	}
}

public static class TextExtensions {
	public static string ArabicFix(this string text) {
		if (GameData.Instance.IsArabicLocale && !string.IsNullOrEmpty(text))
			return ArabicSupport.ArabicFixer.Fix(text);
		return text;
	}

	public static string ArabicFixForce(this string text) {
		if (!string.IsNullOrEmpty(text))
			return ArabicSupport.ArabicFixer.Fix(text);
		return text;
	}
}
