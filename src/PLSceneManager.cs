/*
 * A manager that survives scene loads. At start it reads the sound and notice toggles from
 * PlayerPrefs and hands the sound ones to the audio manager. It records the current scene from the
 * loaded level index and maps a score to a rank tier. It forwards the Escape key to whichever of
 * the login, main or battle UIs exists.
 */
using UnityEngine;

public class PLSceneManager : MonoBehaviour 
{
	public enum PLScene
	{
		Login,
		Main,
		Battle
	}

	public enum NetState
	{
		Amazon,
		Local,
		BS
	}

	
	[System.NonSerialized][HideInInspector]public PLScene CurrentScene;
	public NetState ConnectServer = NetState.Amazon;


	protected static System.WeakReference s_Instance = new System.WeakReference(null);
	public static PLSceneManager Instance 
	{
		get
		{
			return (PLSceneManager)s_Instance.Target;
		}
	}

	/// <summary>
	/// RatingString and RatingScore are indexed by RankRating values, so all three must keep the
	/// same order and seven entries. RatingScore holds each tier's minimum score.
	/// </summary>
	[System.NonSerialized][HideInInspector]public string[] RatingString = { "Bronze", "Silver", "Gold", "Platinum", "Diamond", "Challenge", "Master" };
	[System.NonSerialized][HideInInspector]public int[] RatingScore = { 0, 1150, 1450, 1750, 1950, 2150, 2350 };
	
	[System.NonSerialized][HideInInspector]public bool EffectSound = true;
	[System.NonSerialized][HideInInspector]public bool BGMSound = true;
	[System.NonSerialized][HideInInspector]public bool Notice = true;

	void Awake() 
	{
		s_Instance.Target = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		// A missing key defaults to 1, so each option starts on, and any stored value other than 1
		// counts as off.
		EffectSound = (PlayerPrefs.GetInt( "EffectSound", 1 ) == 1 );
		BGMSound = (PlayerPrefs.GetInt( "BGMSound", 1 ) == 1 );
		Notice = (PlayerPrefs.GetInt( "Notice", 1 ) == 1 );

		PLAudioManager.Instance.PlayBGM( Instance.BGMSound );
		PLAudioManager.Instance.PlayEffectSound( Instance.EffectSound );
	}

	void OnLevelWasLoaded( int Level )
	{
		// The cast assumes build indices 0, 1 and 2 are the Login, Main and Battle scenes, in that
		// order.
		CurrentScene = (PLScene)Level;

	}

	public enum RankRating
	{
		Bronze,
		Silver,		
		Gold,
		Platinum,
		Diamond,
		Challenger,
		Master,
	}

	/// <summary>
	/// Thresholds are checked from the highest down, and the first one reached wins. For example,
	/// 1500 fails Master at 2350 down to Platinum at 1750 and returns Gold at 1450. Any score below
	/// 1150, including a negative one, gives Bronze.
	/// </summary>
	public RankRating GetRank( int InScore )
	{
		if( InScore >= RatingScore[( int)RankRating.Master] )
		{
			return RankRating.Master;
		}
		else if( InScore >= RatingScore[( int)RankRating.Challenger] )
		{
			return RankRating.Challenger;
		}
		else if( InScore >= RatingScore[( int)RankRating.Diamond] )
		{
			return RankRating.Diamond;
		}
		else if( InScore >= RatingScore[( int)RankRating.Platinum] )
		{
			return RankRating.Platinum;
		}
		else if( InScore >= RatingScore[( int)RankRating.Gold] )
		{
			return RankRating.Gold;
		}
		else if( InScore >= RatingScore[( int)RankRating.Silver] )
		{
			return RankRating.Silver;
		}
		return RankRating.Bronze;
	}





	// Update is called once per frame
	void Update () 
	{
		//BACK KEY
		if ( Input.GetKeyDown(KeyCode.Escape) )
		{
			// Every UI instance that exists gets the call, so more than one can respond to the
			// same key press.
			if(  PLLoginUI.Instance != null )
			{
				PLLoginUI.Instance.Escape();
			}
			if(  PLMainUI.Instance != null )
			{
				PLMainUI.Instance.Escape();
			}
			if(  PLBattleUI.Instance != null )
			{
				PLBattleUI.Instance.Escape();
			}
		}
	}
}
