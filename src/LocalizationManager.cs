/*
 * Loads translated strings from an XML text resource and answers lookups by text ID. The shared
 * instance comes from i, created on first use. init must run before GetText, because init creates
 * the per-language table that initStrings fills and GetText reads; init also turns a language name
 * into the code used for lookups.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using System.Security;

public class LocalizationManager {
	public static LocalizationManager instance = null;

	public static LocalizationManager i {
		get {
			if (LocalizationManager.instance == null) {
				LocalizationManager.instance = new LocalizationManager ();
			}
			return LocalizationManager.instance;
		}
	}

	private string[] languages = new string[] {
		"ch","en","de","es","fr","it","pt"
	};

	private Dictionary<string, string> unityLanguages = new Dictionary<string, string>();

	private Dictionary<string, Dictionary<string, string>> localizedContent;
	private string _currentLanguage = "ch";

	public LocalizationManager()
	{
		unityLanguages.Add("Chinese","ch");
		unityLanguages.Add("English","en");
		unityLanguages.Add("German","de");
		unityLanguages.Add("Spanish","es");
		unityLanguages.Add("French","fr");
		unityLanguages.Add("Italian","it");
		unityLanguages.Add("Portuguese","pt");
	}

	/// <summary>
	/// An unknown language or ID gives an empty string rather than an exception.
	/// </summary>
	public string GetText(string ID)
	{
		try{
			return localizedContent[_currentLanguage][ID];
		}catch(KeyNotFoundException) {
			return string.Empty;
		}
	}

	public string GetText(string language, string ID)
	{
		try{
			return localizedContent[language][ID];
		}catch(KeyNotFoundException) {
			return string.Empty;
		}
	}

	public void initStrings()
	{

		XmlSerializer deserializer = new XmlSerializer (typeof(XMLLocalizedStringContainer));

		TextAsset text = Resources.Load("localized_texts/text") as TextAsset;
		Stream stream = new MemoryStream (System.Text.Encoding.UTF8.GetBytes(text.text));

		XmlDocument document = new XmlDocument();
		document.XmlResolver = null;
		document.Load(stream);

		XmlNode node = document.SelectSingleNode("stringresources").SelectSingleNode("strings");
		stream.Close();

		for (int i = 0; i < languages.Length; i++) {
			Dictionary<string, string> strings = new Dictionary<string, string> ();

			string lang = languages [i];
			foreach (XmlNode n in node.ChildNodes) {
				// An entry lacking this language's element still gets its ID, mapped to a fixed
				// placeholder, so every language holds the same set of IDs.
				if (n.SelectSingleNode (lang)!=null) {
					string val = n.SelectSingleNode (lang).InnerText;

					// A repeated id throws on Add and stops loading partway.
					strings.Add (n.Attributes ["id"].Value , val);
				} else {

					strings.Add (n.Attributes ["id"].Value , "空");

				}
			}	
			// Add also throws if the language is already present, which is why init makes a new
			// table before each call.
			localizedContent.Add (lang, strings);

		}
	}

	/// <summary>
	/// Reads the Java default locale's language name in English and parses it as a SystemLanguage;
	/// if the Java calls throw it returns Application.systemLanguage, and a name with no matching
	/// enum member gives Unknown.
	/// </summary>
	public static SystemLanguage GetApplicationSystemLanguage()
	{
		string language = "Chinese";
		try {
			AndroidJavaObject localeClass = new AndroidJavaClass("java/util/Locale");
			AndroidJavaObject localeObject = localeClass.CallStatic<AndroidJavaObject>("getDefault");
			AndroidJavaObject usLocaleObject = localeClass.GetStatic<AndroidJavaObject>("US");
			language = localeObject.Call<string>("getDisplayLanguage", usLocaleObject);
		} catch(Exception) {
			return Application.systemLanguage;
		}

		try {
			return (SystemLanguage)Enum.Parse(typeof(SystemLanguage), language);
		} catch(Exception) {
			return SystemLanguage.Unknown;
		}
	}

	/// <summary>
	/// Takes a language name, not a code: "German" gives "de", an empty argument becomes "Chinese",
	/// and an unlisted name such as "en" falls back to "ch".
	/// </summary>
	public void init(string currentLanguage = "")
	{
		if (currentLanguage == string.Empty) {
			currentLanguage = "Chinese";
		}
		localizedContent = new Dictionary<string, Dictionary<string,string>>();

		initStrings ();

		string language = string.Empty;
		if (unityLanguages.TryGetValue (currentLanguage, out language)) {
			this._currentLanguage = language;

		} else {
			this._currentLanguage = "ch";
		}
	}

}
