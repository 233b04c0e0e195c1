/*
 * Loads the localization table, line-height offset and font substitutions in Awake, based on the
 * platform locale. Only the exact locale "ja" takes the Japanese path. Any other value loads the
 * English table and clears each listed font's replacement, so fonts never keep a Japanese swap.
 */
using UnityEngine;

public class LanguageSelector : MonoBehaviour {
	public TextAsset en;
	public TextAsset jp;
	
	public float jpLineHeightOffset;
	
	[System.Serializable]
	public class FontReplacement {
		public UIFont enFont;
		public UIFont jpReplacement;
	}
	
	public FontReplacement[] fontReplacements;
	
	private void Awake() {
		string locale = PlatformTools.Instance.GetLocale();
		if(locale == "ja") {
			NGUIText.globalLineHeightOffset = jpLineHeightOffset;
			Localization.Load(jp);
			
			for(int i=0;i<fontReplacements.Length;i++) {
				fontReplacements[i].enFont.replacement = fontReplacements[i].jpReplacement;
			}
		} else {
			Localization.Load(en);
			
			// Remove the replacements we just added on JP
			for(int i=0;i<fontReplacements.Length;i++) {
				fontReplacements[i].enFont.replacement = null;
			}
		}
	}
	
	void Start () {
		string locale = PlatformTools.Instance.GetLocale();
		if(locale == "ja") {
			for(int i=0;i<fontReplacements.Length;i++) {
				fontReplacements[i].jpReplacement.bmFont.baseOffset = fontReplacements[i].jpReplacement.bmFont.baseOffset;
			}	
		}
	}
}
