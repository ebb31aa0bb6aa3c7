/*
 * Static helpers shared by the UI code. They cover a name search through a transform subtree, a
 * compact number format with letter suffixes, a lookup from planet level to base-camp slot in the
 * level-reward table, a floating gain label coroutine and a localised duration formatter.
 */
using UnityEngine;
using System.Collections;

public class PLUtil : MonoBehaviour {

	public static int BuildingMax = 30;
	public static int ArtifactMax = 10;

	public static GameObject GetChild( Transform parent, string name )
	{
		// The search covers inactive children and the parent itself. It returns the first match in
		// GetComponentsInChildren order, so a duplicate name resolves to that one, and no match
		// gives null.
		Transform[] children = parent.GetComponentsInChildren<Transform>(true);
		foreach ( Transform child in children )
		{
			if( child.name.Equals(name) )
				return child.gameObject;
		}

		return null;
	}

	public static string GetABCString( double InDouble )
	{
		int counter = 0;
		// Each division by 1000 moves the suffix one letter on from A. For example, 1234567
		// becomes 1.234567 after two steps and prints "1.234B", while 999 prints "999". Exactly
		// 1000 is not divided and prints with group separators.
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

			// The fraction is cut to three digits, not rounded; the tiny addend keeps float error
			// from cutting 2.340 to 2.339.
			return ((int)InDouble).ToString() + "." + ((int)((InDouble - (int)InDouble) * 1000 + 1e-9)).ToString("000") + postfix;
		}
	}

	public static int GetBaseCampIndex( long PlanetLevel )
	{
		// The loop starts at row 1 and returns the row before the first one whose Level exceeds
		// PlanetLevel. With row levels 1, 10 and 20, level 15 stops at row 2 and returns 1. A
		// level at or past the last row's Level returns the last index.
		for( int i = 1; i < TGLevelrewardTable.Instance.m_LevelRewards.Count ; ++i )
		{
			if( PlanetLevel < TGLevelrewardTable.Instance.m_LevelRewards[i].Level )
				return i - 1;
		}
		return TGLevelrewardTable.Instance.m_LevelRewards.Count - 1;

	}



	/// <summary>
	/// Shows InGain on a label over the planet that shrinks in, rises by InHeight and fades out over
	/// InUpTime, then is destroyed.
	/// </summary>
	public static IEnumerator ShowGainEffect( GameObject InGainPrefab, GameObject InCenterRoot, GameObject InPlanetObject, Camera InCamera, double InGain, float InUpTime, float InHeight )
	{
        GameObject GainObject = GameObject.Instantiate(InGainPrefab) as GameObject;
		GainObject.GetComponent<UILabel>().text = PLUtil.GetABCString(InGain);

        Vector3 BaseCampPos = InPlanetObject.transform.localPosition;
        // The planet's local position is converted to a screen point and then shifted so the
        // screen centre becomes the origin.
        Vector3 BaseCampUIPos = InCamera.WorldToScreenPoint(BaseCampPos) - new Vector3(Screen.width / 2.0f, Screen.height / 2.0f);

        // UI units assume a screen 2048 pixels high. On a screen 1024 pixels high, a 100-pixel
        // offset becomes 200 UI units.
        float Aspect = 2048.0f / Screen.height;
        Vector3 StartPos = BaseCampUIPos*Aspect;

        GainObject.transform.parent = InCenterRoot.transform;
        GainObject.transform.localPosition = StartPos;
        GainObject.transform.localScale = Vector3.one * 2.0f;

        TweenScale tween = TweenScale.Begin(GainObject, 0.3f, Vector3.one);
        tween.ignoreTimeScale = false;
        TweenAlpha gainalpha = TweenAlpha.Begin(GainObject, InUpTime, 0.0f, 0.0f);
        gainalpha.ignoreTimeScale = false;
        TweenPosition post = TweenPosition.Begin(GainObject, InUpTime, StartPos + new Vector3(0, InHeight, 0));
        post.ignoreTimeScale = false;

        // The label is destroyed once InUpTime has passed, when the alpha and position tweens end.
        yield return new WaitForSeconds(InUpTime);
        Destroy(GainObject);
    }

	public static string FormatTimeSpan(System.TimeSpan span)
	{
		// Only units from the largest nonzero one down are shown, each followed by its localised
		// unit word. One hour and five seconds prints hours, 0 minutes and 5 seconds, and a span
		// under one minute prints only seconds.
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
