/*
 * Holds the UI palette: standardColors, edited as name–color pairs, is copied into a dictionary on
 * Awake, and GetColor looks names up there. Callers such as ColorSelector therefore depend on
 * Awake having run first. When two entries share a name the later one wins, and debugColorOverride
 * replaces every lookup with one fixed color.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class ColorSwatch : Singleton<ColorSwatch> {
	
	/// <summary>
	/// Unity stores enum fields as integers, so a name inserted before existing ones would shift
	/// what previously saved fields refer to.
	/// </summary>
	public enum ColorName {
		// Level Select
		ObjectiveStarCompleted,
		ObjectiveStarIncomplete,
		ObjectiveStarLocked,
		LevelSelectTitle,
		LevelSelectDescription,
		
		// Armory
		ArmoryTitle,
		ArmoryDescription,
		
		// Random Dialog
		DialogBackground,
		DialogText,
		DialogButtonText,
		DialogButtonBackground,
		DialogSelectedButtonBackground,
		DialogTitle,
		DialogTitleBackground,
		DialogInnerButtonBackground,
		DialogInnerButtonBackgroundSelected,
		DialogInnerButtonText,

		// Achievements
		AchievementsBackground,

		LevelSelectBackground,

		// Money overall
		MoneyNumbers,

		// Play Button
		PlayButtonBackgroundSelected,

		// Reuslts
		ResultsBonusPayout,
		ResultsBonusText,

		TournamentLives,

		DialogInsetText,

		LevelSelectDescriptionAlt,

		// Tournament Practice
		TournamnetNumbers,
		TournamentText,

		// Raven Address
		RavenTitle,
		RavenAddress,
		RavenOther,

		ResultsBonusPayoutFailed,
		ResultsBonusTextFailed
		
	}
	
	[System.Serializable]
	public class ColorMap {
		public ColorName colorName;
		public Color color;
	}
	
	public ColorMap[] standardColors;
	private Dictionary<ColorName, Color> map = new Dictionary<ColorName, Color>();
	
	public bool debugColorOverride = false;
	
	void Awake() {
		MapColors();
	}
	
	public Color GetColor(ColorName colorName) {
		// Throws KeyNotFoundException for a name with no entry in standardColors, even when
		// debugColorOverride is on.
		Color c = map[colorName];
		if(debugColorOverride) {
			c = new Color(1, 0.5f, 1, 1);
		}
		return c;
	}
	
	private void MapColors() {
		map.Clear();
		for(int i=0; i<standardColors.Length; i++) {
			map[standardColors[i].colorName] = standardColors[i].color;
		}
		
	}
	
}
