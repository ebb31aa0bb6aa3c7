/*
 * Handles a planet tap. While logged in, it adds the tap gain to the planet resource. Then, if the
 * planet scene object exists, it pulses the base camp, spawns a touch effect at the tap position
 * and shows the gain through the main UI.
 */
using UnityEngine;
using System.Collections;

public class PLTouching : MonoBehaviour  {

	GameObject TouchEffectPrefab;

	protected static System.WeakReference s_Instance = new System.WeakReference(null);
	public static PLTouching Instance 
	{
		get
		{
			return (PLTouching)s_Instance.Target;
		}
	}

	// Use this for initialization
	void Awake () 
	{
		s_Instance.Target = this;
		TouchEffectPrefab = Resources.Load("Effects/TouchEffect") as GameObject;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( !PLData.Instance.IsLogin )
			return;
	}
	
	public void ProcessTouchEvent( Vector3 InPos )
	{
		if( !PLData.Instance.IsLogin )
			return;
		//터치 적용 계산.		
		double calcedTouch = PLData.Instance.HandTouch + PLData.Instance.HandTouch * PLArtifact.Instance.GetTapBonus()  + PLData.Instance.HandTouch * PLMagicShop.Instance.GetTapBonus();
		// The resource is added before the scene check, so taps still count when PLObjectMain is
		// absent.
		PLData.Instance.PlanetRes += calcedTouch;


		if( PLObjectMain.Instance == null )
			return;

		//보여야할 항목이 보여지도록 한다.
		PLObjectMain.Instance.PlayBaseCamp();
		StartCoroutine( ShotEffect( InPos ) );
		
		//터치 획득 표시
		PLMainUI.Instance.CreateGainEffect( calcedTouch );
	}

	IEnumerator ShotEffect( Vector3 InPos )
	{
		GameObject NewEffect = (GameObject)Instantiate( TouchEffectPrefab );
		NewEffect.transform.localPosition = InPos;
		NewEffect.transform.localScale = Vector3.one;
		// The effect waits one frame before its position tween starts. It then moves toward local
		// position zero over one second in scaled time.
		yield return new WaitForEndOfFrame();

		TweenPosition.Begin(NewEffect, 1, Vector3.zero).ignoreTimeScale = false;
	}
}
