/*
 * The project's localization service behind LocalizationExtention: texts and localized sprites by
 * tag, both read from the I2 terms of the current language. Being in the global namespace it hides
 * I2.Loc.LocalizationManager in files that import I2.Loc, so it also passes GetTranslation on to it.
 */
using UnityEngine;

	public class LocalizationManager : Singleton<LocalizationManager>
	{
		/// <summary>
		/// Same as I2.Loc.LocalizationManager.GetTranslation, for callers that name it unqualified.
		/// </summary>
		public static string GetTranslation(string term)
		{
			return I2.Loc.LocalizationManager.GetTranslation(term);
		}

		public string GetLocalizedTextForTag(string tag)
		{
			return I2.Loc.LocalizationManager.GetTranslation(tag);
		}

		/// <summary>
		/// The sprite named by the tag's translation, or null when the tag is empty or no such
		/// sprite exists.
		/// </summary>
		public Sprite GetLocalizedImageForTag(string tag)
		{
			string spriteName = I2.Loc.LocalizationManager.GetTranslation(tag);
			if (string.IsNullOrEmpty(spriteName))
			{
				return null;
			}
			return Resources.Load<Sprite>(spriteName);
		}
	}
