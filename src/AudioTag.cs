/*
 * Names the game's sound effects and music tracks; None is -1, so each list's first real entry is
 * 0.
 */
using UnityEngine;

public class AudioTag{

	public enum AudioTagEffect{
		None		=	-1,
		Button,
		ButtonSmall,
		EngineStart,
		PopUp,
		HitItem,
		Coin,
		Star1,
		Star2,
		Star3,
		HighScore,
		LapChange,
		SlideBurst,
		Failed,
		Rewind,
		LevelUnlock,
		Tool,
		Impact,
		Oil,
		Selection
	}

	public enum AudioTagMusic{
		None		=	-1,
		MenuMusic,
		IngameMusic
	}

}
