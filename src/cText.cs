/*
 * Loads a tab-separated string table from Resources and serves per-language translations, fonts
 * and colours to UI text. Awake loads the asset and Start turns each line into a tag mapped to its
 * language strings; Translate, and through it GetLanguageString, read that map, so they work only
 * after Start has run. Column and font indexes both come from the current cOptions language minus
 * one, because the tag value occupies enum slot zero.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class cText : MonoBehaviour {
	public enum eLanguage{
		tag,
		english,
		french,
		italian,
		german,
		spanish,
		japanese,
		korean,
		traditionalChinese,
		simplifiedChinese
	}
	public static cText Instance;
	//-------------------------
	public TextAsset csvFile;
	/// <summary>
	/// Maps the first column of each table line to the remaining columns, which are ordered like
	/// eLanguage from english onward.
	/// </summary>
	private Dictionary<string, string[]> mTagToLanguageStrings;
	public Font[] mFont;
	public TMP_FontAsset[] mTMPFont;
	public bool mbValidString;
	public Color mDefaultTextColour;
	//-------------------------

	public void Awake(){
		Instance = this;
		csvFile = Resources.Load<TextAsset>("GQC Text - Sheet1");
	}
	// Use this for initialization
	public void Start () {
		mTagToLanguageStrings = new Dictionary<string, string[]>();
		string[] lLines = csvFile.text.Split('\n');
		foreach(string line in lLines){
			string[] lEntry = line.Split('\t');
			// The first column is the tag, so a line with N columns yields N-1 language strings;
			// an empty line yields an empty key with no strings.
			string[] lStrings = new string[lEntry.Length - 1];
			for(int i = 1; i < lEntry.Length; i++){
				// Escaped \n sequences in a cell become real line breaks.
				lStrings[i - 1] = lEntry[i].Trim().Replace("\\n", "\n");
			}

			// Add throws on a repeated key, so every tag in the table must be unique.
			mTagToLanguageStrings.Add(lEntry[0], lStrings);
		}
	}
	//-------------------------
	public void SetString(TextMeshProUGUI zText, string zString, bool zbForceEnglish = false){
		if(!zbForceEnglish){
			// With zbForceEnglish the component keeps whatever font it already has.
			zText.font = mTMPFont[(int) cOptions.Instance.mLanguage - 1];
		}
		zText.SetText(zString);
	}
	//-------------------------
	public void SetString(Text zText, string zString){
		HyphenationJpn lHyphenJpn = zText.GetComponent<HyphenationJpn>();
		// For Japanese and Chinese text a HyphenationJpn component, when present, receives the
		// string instead of the text being set directly.
		if(cOptions.Instance.mLanguage == eLanguage.japanese || 
		   cOptions.Instance.mLanguage == eLanguage.simplifiedChinese || 
		   cOptions.Instance.mLanguage == eLanguage.traditionalChinese
		   ){
			if(lHyphenJpn != null){
				lHyphenJpn.GetText(zString);
			}
			else{
				zText.text = string.Copy(zString);
			}
		}
		else{			
			zText.text = string.Copy(zString);
		}
		zText.font = mFont[(int) cOptions.Instance.mLanguage - 1];
	}
	//-------------------------
	public void SetString(ref string zText, string zString){
		zText = string.Copy(zString);
	}
	//-------------------------
	public string Translate(string zTag){
		string[] lStringArray;

		// A missing tag clears mbValidString and returns a marked placeholder containing the tag,
		// which callers can check through the flag.
		if(!mTagToLanguageStrings.TryGetValue(zTag, out lStringArray)){
			mbValidString = false;
			Debug.Log("Couldn't find string '" + zTag + " in " + cOptions.Instance.mLanguage.ToString() + " (" + (int) cOptions.Instance.mLanguage + ")");
			return "*SNF :" + zTag + "*";
		}
		//Else
		mbValidString = true;
		// English is column 0, French column 1, and so on.
		return lStringArray[(int) cOptions.Instance.mLanguage - 1];
	}
	//-------------------------
	public void SetTextColour(TextMeshProUGUI zText, Color zColour){
		zText.color = zColour;
	}
	//-------------------------
	public void SetTextColour(Text zText, Color zColour, bool zbBlackOutline = false){
		zText.color = zColour;
		Outline lOutline = zText.GetComponent<Outline>();
		if(lOutline != null){
			if(zbBlackOutline){
				lOutline.effectColor = Color.black;
			}
			else{
				// A white colour, for example, gets a mid-grey outline of (0.5, 0.5, 0.5).
				lOutline.effectColor = Color.Lerp(zColour, Color.black, 0.5f);	//[BALANCE] Doesn't increase contrast by much with colours closer to 0.5 grey
			}
		}
	}
	//-------------------------
	public void ResetTextColour(Text zText){
		zText.color = mDefaultTextColour;
		Outline lOutline = zText.GetComponent<Outline>();
		if(lOutline != null){
			lOutline.effectColor = Color.black;
		}
	}
	//-------------------------
	public string GetElementStringLookup(cGlyph.eType zType){
		// Returns table tags for Translate rather than display text; any other type gives an empty
		// string.
		switch(zType){
		case cGlyph.eType.sun:		return "glyphSun";
		case cGlyph.eType.air:		return "glyphAir";
		case cGlyph.eType.water:	return "glyphWater";
		case cGlyph.eType.arcane:	return "glyphArcane";
		case cGlyph.eType.moon:		return "glyphMoon";
		case cGlyph.eType.earth:	return "glyphEarth";
		case cGlyph.eType.fire:		return "glyphFire";
		case cGlyph.eType.primal:	return "glyphPrimal";
		default: 					return string.Empty;
		}
	}
	//-------------------------
	public string GetAttributeStringLookup(cPlayer.eAttribute zAttribute){
		switch(zAttribute){
		case cPlayer.eAttribute.health:		return "statHealth";
		case cPlayer.eAttribute.luck:		return "statLuck";
		case cPlayer.eAttribute.chain:		return "statChains";
		case cPlayer.eAttribute.reversal:	return "statReversals";
		default:							return string.Empty;
		}
	}
	//-------------------------
	public string GetLanguageString(){
		string lResult = string.Empty;
		// Language names are themselves translated, so each name appears in the current language;
		// the tag value falls to the default and returns an empty string.
		switch(cOptions.Instance.mLanguage){
		case eLanguage.english:
			lResult = Instance.Translate("langEnglish");
			break;
		case eLanguage.french:
			lResult = Instance.Translate("langFrench");
			break;
		case eLanguage.italian:
			lResult = Instance.Translate("langItalian");
			break;
		case eLanguage.german:
			lResult = Instance.Translate("langGerman");
			break;
		case eLanguage.spanish:
			lResult = Instance.Translate("langSpanish");
			break;
		case eLanguage.japanese:
			lResult = Instance.Translate("langJapanese");
			break;
		case eLanguage.korean:
			lResult = Instance.Translate("langKorean");
			break;
		case eLanguage.traditionalChinese:
			lResult = Instance.Translate("langTraditionalChinese");
			break;
		case eLanguage.simplifiedChinese:
			lResult = Instance.Translate("langSimplifiedChinese");
			break;
		default:
			break;
		}
		return lResult;
	}
}
