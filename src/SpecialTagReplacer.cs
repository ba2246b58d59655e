/*
 * One placeholder substitution for LocalizationExtention.SetLocalizedTextForTag: every occurrence
 * of specialTag in the localized text is replaced by replaceValue.
 */
using System;

	[Serializable]
	public class SpecialTagReplacer
	{
		public string specialTag;
		public string replaceValue;
	}
