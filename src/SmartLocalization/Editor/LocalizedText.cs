using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
	/// <summary>
	/// Localized text.
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class LocalizedText : MonoBehaviour
	{
		/// <summary>
		/// Cached text object.
		/// </summary>
		private Text textObject;
		
		/// <summary>
		/// Key of the text to be localized.
		/// </summary>
		public string localizedKey = "INSERT_KEY_HERE";
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start() 
		{
			// Cached first, because OnChangeLanguage writes to it just below.
			textObject = gameObject.GetComponent<Text>();
			
			// Register the event
			LanguageManager languageManager = LanguageManager.Instance;
			// Paired with the removal in OnDestroy so the manager stops calling this text once it
			// is destroyed.
			languageManager.OnChangeLanguage += OnChangeLanguage;

			// Use the OnChangeLanguage event handler - as soon as this object is initialized it will get a string value
			OnChangeLanguage(languageManager);
		}

		/// <summary>
		/// Checks HasInstance first, since the manager may be destroyed before this text.
		/// </summary>
		void OnDestroy()
		{
			// Check if the LanguageManager has already been destroyed
			if (LanguageManager.HasInstance)
			{
				// Unregister the event
				LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
			}
		}
		
		/// <summary>
		/// Raises the change language event.
		/// </summary>
		void OnChangeLanguage(LanguageManager languageManager)
		{
			// Runs once at Start and again on every language change.
			textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
		}
	}
}
