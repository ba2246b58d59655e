/*
 * Extension methods that fill Unity UI Text and Image from LocalizationManager. SetTag hands a tag
 * to an attached LocalizedText component, which renders the text itself. SetLocalizedTextForTag
 * writes the looked-up string straight into the Text, optionally after placeholder substitution.
 * The GameObject overloads forward to the Text overloads only when the object has a Text
 * component; otherwise they do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
 
	public static class LocalizationExtention 
	{
		/// <summary>
		/// Does nothing when the Text has no LocalizedText component.
		/// </summary>
		public static void SetTag(this Text txt, string localizedTag)
		{
 	 		if(txt.GetComponent<LocalizedText>() != null)
 	 		{
 	 			LocalizedText localisedText = txt.GetComponent<LocalizedText>();
 				localisedText.txtTag = localizedTag;
 				localisedText.SetLocalizedText();
 			}
 		}
 		
     		public static void SetTag(this GameObject textObject, string localizedTag)
     		{
     			if(textObject.GetComponent<Text>() != null)
     			{
     				SetTag(textObject.GetComponent<Text>(), localizedTag);
     			}
 		}	
     		
 		public static void SetLocalizedTextForTag(this Text txt, string tag)
 		{ 			
 		 	txt.text = Singleton<LocalizationManager>.Instance.GetLocalizedTextForTag(tag);
 		}
 		
 		public static void SetLocalizedTextForTag(this GameObject textObject, string tag)
 		{ 			
 		 	if(textObject.GetComponent<Text>() != null)
 		 	{
 		 		SetLocalizedTextForTag(textObject.GetComponent<Text>(), tag);
 		 	}
 		}
		
     		/// <summary>
     		/// Replacements run in list order, each on the previous result, and replace every
     		/// occurrence. For example, "Get {n} coins" with the pair {n} to "5" becomes "Get 5
     		/// coins".
     		/// </summary>
     		public static void SetLocalizedTextForTag(this Text txt, string tag, List<SpecialTagReplacer> specialTagsToReplace)
     		{
     			string replacedString = Singleton<LocalizationManager>.Instance.GetLocalizedTextForTag(tag);
 
     			foreach(SpecialTagReplacer replacePair in specialTagsToReplace)
     			{
     				replacedString = replacedString.Replace(replacePair.specialTag, replacePair.replaceValue);
     			}
 
     			txt.text = replacedString;
     		}				
     		
 		public static void SetLocalizedTextForTag(this GameObject textObject, string tag, List<SpecialTagReplacer> specialTagsToReplace)
 		{ 			
 		 	if(textObject.GetComponent<Text>() != null)
 		 	{
 		 		SetLocalizedTextForTag(textObject.GetComponent<Text>(), tag, specialTagsToReplace);
 		 	}
 		} 	
		
     		/// <summary>
     		/// Keeps the current sprite when the lookup returns null.
     		/// </summary>
     		public static void SetLocalizedImageForTag(this Image image, string tag)
     		{ 			
     			Sprite localizedImage = Singleton<LocalizationManager>.Instance.GetLocalizedImageForTag(tag);
 
     			if(localizedImage != null)
     			{
     				image.sprite = localizedImage;
     			}
     		}
 		
 		 	
 		/// <summary>
 		/// Sets the raw string with no localization lookup.
 		/// </summary>
 		public static void SetText(this Text txt, string thisText)
 		{
 	 	 	txt.text = thisText;
 		}   		
 	}
