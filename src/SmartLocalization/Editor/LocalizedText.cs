/*
 * Keeps a UI Text label showing the translation of localizedKey in the current language. On Start
 * it caches the Text component, subscribes to the language manager's change event and applies the
 * current language at once. Each later change rewrites the label. OnDestroy unsubscribes only
 * while a manager instance still exists, so no handler is left behind when the component goes
 * away.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
	/// <summary>
	/// Attach this to all gameobjects to have text automatically localized on language change.
	/// </summary>
	[RequireComponent(typeof(UnityEngine.UI.Text))]
	public class LocalizedText : MonoBehaviour
	{
		/// <summary>
		/// The key which will be used to lookup localized text.
		/// </summary>
		public string localizedKey = "INSERT_KEY_HERE";
		
		// Cached textObject reference
		private Text textObject;
		
		// Called at Start event, will register event for language change. (OnChangeLanguage)
		private void Start()
		{
			// Cache textObject
			textObject = GetComponent<Text>();
			
			// The Text is cached above before subscribing, because the manual OnChangeLanguage
			// call below writes to it straight away.
			LanguageManager languageManager = LanguageManager.Instance;
			
			// Register to the language change event.
			languageManager.OnChangeLanguage += OnChangeLanguage;
			
			// Call the language change manually
			OnChangeLanguage( languageManager );
		}
		
		// Called when gameobject is destroyed ( also when component is removed )
		private void OnDestroy()
		{
			// Check if singleton has been removed.
			if( LanguageManager.HasInstance )
			{
				// Unsubscribe from language change event.
				LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
			}
		}
		
		// Called when language has changed, updated text to localized text!
		private void OnChangeLanguage(LanguageManager languageManager)
		{
			// Update text with localized value
			textObject.text = LanguageManager.Instance.GetTextValue( localizedKey );
		}
		
	}
}
