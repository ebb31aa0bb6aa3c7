using UnityEngine;

public class PLUtil : MonoBehaviour {

	public static int BuildingMax = 30;
	public static int ArtifactMax = 10;

	/// <summary>
	/// Searches all children, inactive ones too, depth first, and returns the first name match or
	/// null.
	/// </summary>
	public static GameObject GetChild( Transform parent, string name )
	{
		Transform[] children = parent.GetComponentsInChildren<Transform>(true);
		foreach ( Transform child in children )
		{
			if( child.name.Equals(name) )
				return child.gameObject;
		}

		return null;
	}

	/// <summary>
	/// Each factor of 1000 moves one letter along: 1,500 becomes "1.500A", 2,340,000 becomes
	/// "2.340B", and 1000 or less shows with no letter.
	/// </summary>
	public static string GetABCString( double InDouble )
	{
		int counter = 0;
		while( InDouble > 1000.0 )
		{
			InDouble /= 1000.0;
			counter++;
		}
		if( counter == 0 )
		{
			return InDouble.ToString("n0");
		}
		else
		{
			int start = (int)'A';
			char postfix = (char)(start + counter - 1);

			// The fraction is cut to three digits, not rounded.
			return ((int)InDouble).ToString() + "." + ((int)((InDouble - (int)InDouble) * 1000)).ToString("000") + postfix;
		}
	}

	/// <summary>
	/// Returns the last reward row whose Level is at or below PlanetLevel, using row 0 when below
	/// row 1, and the last row past the end. Rows must be sorted by Level.
	/// </summary>
	public static int GetBaseCampIndex( long PlanetLevel )
	{
		for( int i = 1; i < TGLevelrewardTable.Instance.m_LevelRewards.Count ; ++i )
		{
			if( PlanetLevel < TGLevelrewardTable.Instance.m_LevelRewards[i].Level )
				return i - 1;
		}
		return TGLevelrewardTable.Instance.m_LevelRewards.Count - 1;

	}



	public static string FormatTimeSpan(System.TimeSpan span)
	{
		// Only the largest nonzero unit and the ones after it are shown: 2 hours 5 seconds shows
		// as hours, minutes and seconds.
		if (span.Days > 0)
			return span.Days.ToString() + Localization.Get( "UI_Day" ) + " " + span.Hours.ToString() + Localization.Get( "UI_Hour" ) + " " + span.Minutes.ToString() + Localization.Get( "UI_Min" ) + " " + span.Seconds.ToString() + Localization.Get( "UI_Sec" );
		else if (span.Hours > 0)
			return span.Hours.ToString() + Localization.Get( "UI_Hour" ) + " " + span.Minutes.ToString() + Localization.Get( "UI_Min" ) + " " + span.Seconds.ToString() + Localization.Get( "UI_Sec" );
		else if (span.Minutes > 0)
			return span.Minutes.ToString() + Localization.Get( "UI_Min" ) + " " + span.Seconds.ToString() + Localization.Get( "UI_Sec" );
		else
			return span.Seconds.ToString() + Localization.Get( "UI_Sec" );
	}

}
