/*
 * Drives the planet scene objects. It finds the nine base-camp children Elec_00 to Elec_08 and one
 * child per building table row. It shows only the camp for the current planet level and only the
 * buildings whose level is above zero, and animates them with NGUI tweens. Other code calls
 * PlayBaseCamp on taps, RefreshBuildings and RefreshPowerPlant after data changes, and the rotate
 * and camera methods to move the view. Instance points to the last object whose Awake ran.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PLObjectMain : MonoBehaviour {

	public const int BaseCampMax = 9;

	protected static System.WeakReference s_Instance = new System.WeakReference(null);
	public static PLObjectMain Instance 
	{
		get
		{
			return (PLObjectMain)s_Instance.Target;
		}
	}

	/// <summary>
	/// Always returns the first camp slot, not the one active for the current level.
	/// </summary>
	public GameObject BaseCampObj
	{
		get
		{
			return BaseCamp[0];
		}
	}



	/// <summary>
	/// BaseCampScale keeps each camp's scale from Awake, so the tap pulse can grow from it and
	/// return to it.
	/// </summary>
	private GameObject[] BaseCamp = new GameObject[BaseCampMax] ;
	private  Vector3[] BaseCampScale = new Vector3[BaseCampMax] ;

	public GameObject PlanetObject;
	Quaternion OriginalPlanetRot;


	/// <summary>
	/// Entries follow the building table order, so index i matches BuildingLevel[i] and table row
	/// i. If no child has a row's Icon name, GetChild adds null for that row.
	/// </summary>
	List<GameObject> PlanetObjectList = new List<GameObject>();

	public Camera MainCamera;

	public GameObject GetBuildingObject( int InIndex )
	{
		return PlanetObjectList[ InIndex ];
	}

	void Awake() 
	{
		s_Instance.Target = this;

		for(int i = 0; i < PLObjectMain.BaseCampMax; ++i)
		{
			// GetChild also searches inactive objects, so hiding the camps here does not stop
			// later lookups.
			BaseCamp[i] = PLUtil.GetChild( this.transform, "Elec_" + i.ToString("00") );
			BaseCampScale[i] = BaseCamp[i].transform.localScale;
			BaseCamp[i].SetActive( false );
		}

		for(int i = 0; i < TGBuildingsTable.Instance.m_BuildingTables.Count ; ++i)
		{
			PlanetObjectList.Add(  PLUtil.GetChild( this.transform, TGBuildingsTable.Instance.m_BuildingTables[i].Icon ) );
		}
	}

	// Use this for initialization
	void Start () 
	{
		for(int i = 0; i < TGBuildingsTable.Instance.m_BuildingTables.Count ; ++i)
		{
			int BuildingLevel = PLBuilding.Instance.BuildingLevel[i];
			if(  BuildingLevel > 0 )
			{
				GetBuildingObject( i ).SetActive( true );
			}
			else
			{
				GetBuildingObject( i ).SetActive( false );
			}
		}		
		
		// GetBaseCampIndex turns the planet level into a level-reward row index, which is used as
		// the camp slot. A result of 9 or more would be out of range for BaseCamp.
		BaseCamp[PLUtil.GetBaseCampIndex( PLData.Instance.PlanetLevel )].SetActive( true );

		// The rotation is captured in Start, so OnRotateOriginal returns the planet to the pose it
		// had when the scene started.
		OriginalPlanetRot = PlanetObject.transform.localRotation;
	}

	public void OnRotateOriginal( )
	{
		Quaternion RotFrom = PlanetObject.transform.localRotation;
		Quaternion RotTo = OriginalPlanetRot;
		StartCoroutine( RotPlanet( RotFrom, RotTo, 0.5f ) );
	}
	
	IEnumerator RotPlanet( Quaternion InFrom, Quaternion InEnd, float InTime )
	{
		float AccumTime = 0.0f;
		// The lerp factor runs from 0 toward 1; for a 0.5 s turn, Speed is 2. The last step sets
		// the target itself.
		float Speed = 1.0f / InTime;

		while( AccumTime < InTime )
		{
			// For a 0.5 s turn at AccumTime 0.25, the factor is 0.5, halfway between the two
			// rotations.
			PlanetObject.transform.localRotation = Quaternion.Lerp( InFrom, InEnd, AccumTime * Speed );
			yield return new WaitForEndOfFrame();

			AccumTime += Time.deltaTime;
		}
		PlanetObject.transform.localRotation = InEnd;
	}

	public void PlayBaseCamp()
	{
		// Starting and stopping by name lets a new tap cancel a running pulse before restarting
		// it, so pulses never stack.
		StopCoroutine( "BaseCampClick" );
		StartCoroutine( "BaseCampClick" );
	}

	IEnumerator PopupBuilding( int InIndex )
	{
		GameObject BuildingObject = GetBuildingObject( InIndex );
		// The building starts at zero scale and heads for 1.5 over 0.2 s. After 0.1 s it is
		// retargeted to 1, with both tweens shaped by PopupCurve.
		BuildingObject.transform.localScale = Vector3.zero;
		TweenScale.Begin( BuildingObject , 0.2f, new Vector3( 1.5f, 1.5f, 1.5f ) ).animationCurve = PLData.Instance.PopupCurve;
		yield return new WaitForSeconds( 0.1f );
		TweenScale.Begin( BuildingObject , 0.2f, Vector3.one ).animationCurve = PLData.Instance.PopupCurve;
	}

	public void RefreshPowerPlant()
	{
		// Camps are reset only when the camp for the current level is inactive, which happens once
		// the level moves into another reward row.
		if( !BaseCamp[PLUtil.GetBaseCampIndex( PLData.Instance.PlanetLevel )].activeSelf )
		{
			for(int i = 0; i < PLObjectMain.BaseCampMax; ++i)
			{
				BaseCamp[i].SetActive( false );
			}
			BaseCamp[PLUtil.GetBaseCampIndex( PLData.Instance.PlanetLevel )].SetActive( true );
		}

	}

	public void RefreshBuildings()
	{
		for(int i = 0; i < TGBuildingsTable.Instance.m_BuildingTables.Count ; ++i)
		{
			int BuildingLevel = PLBuilding.Instance.BuildingLevel[i];
			if(  BuildingLevel > 0 )
			{
				// Only a building going from hidden to shown pops up; buildings already visible
				// stay as they are.
				if( GetBuildingObject(i).activeSelf == false ) //켜지는 경우
				{
					StartCoroutine( PopupBuilding( i ) );
				}
				GetBuildingObject( i ).SetActive( true );
			}
			else
			{
				GetBuildingObject( i ).SetActive( false );
			}
		}
	}

	IEnumerator BaseCampClick()
	{
	
		// The active camp grows to 1.1 times its own saved scale, then shrinks back to it.
		TweenScale.Begin(  BaseCamp[PLUtil.GetBaseCampIndex( PLData.Instance.PlanetLevel )] , 0.1f, BaseCampScale[PLUtil.GetBaseCampIndex( PLData.Instance.PlanetLevel )] * 1.1f ).animationCurve = PLData.Instance.PopupCurve;
		yield return new WaitForSeconds( 0.1f );
		TweenScale.Begin(  BaseCamp[PLUtil.GetBaseCampIndex( PLData.Instance.PlanetLevel )] , 0.1f, BaseCampScale[PLUtil.GetBaseCampIndex( PLData.Instance.PlanetLevel )] ).animationCurve = PLData.Instance.PopupCurve;

	}




	public void DownCamera()
	{
		// Both camera methods tween the main camera to a fixed position over 0.5 s. The coroutine
		// ends at once because TweenPosition runs the move itself.
		StartCoroutine( MoveCamera( new Vector3(0.0f, -2.5f, -12.5f) ) );
	}

	public void BackupCamera()
	{
		StartCoroutine( MoveCamera( new Vector3(0.0f, 0f, -10.0f) ) );
	}

	IEnumerator MoveCamera( Vector3 InPos )
	{
		TweenPosition.Begin( MainCamera.gameObject , 0.5f, InPos );
		yield break;
	}
}
