/*
 * Marks a Text with a localization tag; SetLocalizedText writes the tag's text for the current
 * language into the Text on the same object (LocalizationExtention.SetTag sets the tag and calls it).
 */
using UnityEngine;
using UnityEngine.UI;

	public class LocalizedText : MonoBehaviour
	{
		public string txtTag;

		public void SetLocalizedText()
		{
			Text txt = GetComponent<Text>();
			if (txt != null)
			{
				txt.text = Singleton<LocalizationManager>.Instance.GetLocalizedTextForTag(txtTag);
			}
		}
	}
