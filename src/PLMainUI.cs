using UnityEngine;
using System;
using LitJson;
using UnityEngine.SceneManagement;

/// <summary>
/// The Main scene's UI root: taps on the background, the gain labels, the rewards of bought items,
/// the battle button and the Escape key.
/// </summary>
public class PLMainUI : MonoBehaviour
{
	protected static WeakReference s_Instance = new WeakReference(null);

	private GameObject CenterRoot;			// Gain labels spawn in this
	private GameObject GainPrefab;
	public float UpTime = 1.0f;				// GainUp 에 걸리는 시간
	public float Height = 100.0f;			// GainUp 올라가는 높이

	void Awake()
	{
		s_Instance.Target = this;

		CenterRoot = PLUtil.GetChild(PLUtil.GetChild(transform, "PanelCenter").transform, "Widget");
		GainPrefab = Resources.Load("Effects/LabelGain") as GameObject;
	}

	// NGUI sends OnClick when the background is tapped.
	void OnClick()
	{
		PLTouching.Instance.ProcessTouchEvent(Input.mousePosition);
	}

	public void CreateGainEffect(double InGain)
	{
		StartCoroutine(PLUtil.ShowGainEffect(GainPrefab, CenterRoot, PLObjectMain.Instance.PlanetObject, PLObjectMain.Instance.MainCamera, InGain, UpTime, Height));
	}

	/// <summary>
	/// Takes the crystals and stars of the reply's userData and shows what was gained.
	/// </summary>
	public void OnResponseBuyItem(bool Success, JsonData Recv)
	{
		if (!Success)
			return;

		JsonData UserData = JsonMapper.ToObject((string)Recv["userData"]);
		long AddCristal = (long)UserData["stone"] - PLData.Instance.PlanetCristal;
		long AddStar = (long)UserData["star"] - PLData.Instance.PlanetStar;

		PLData.Instance.PlanetCristal = (long)UserData["stone"];
		PLData.Instance.PlanetStar = (long)UserData["star"];

		PLRewardManager.Instance.Show((int)AddCristal, (int)AddStar, 0);
	}

	// The battle button: searches a target and opens the Battle scene against it.
	public void OnBattle()
	{
		TGWWW.Instance.RequestHttp(new TGPacketSearchTarget(), OnResponseSearchTarget, true);
	}

	void OnResponseSearchTarget(bool Success, JsonData Recv)
	{
		if (!Success)
			return;

		JsonData UserData = JsonMapper.ToObject((string)Recv["userData"]);
		PLData.Instance.PlanetCristal = (int)UserData["stone"];
		PLData.Instance.ServerBattleCount = (int)UserData["battle"];
		PLData.Instance.BattleUpdateTime = DateTime.Parse((string)UserData["update_time"]);

		PLData.Instance.BattleTarget = (string)Recv["target"];
		PLData.Instance.BattleTargetBuilding = (string)Recv["targetBuilding"];
		PLData.Instance.BattleTargetArtifact = (string)Recv["targetArtifact"];

		SceneManager.LoadScene("Battle");
	}

	public void Escape()
	{
		PLMsgBoxManager.Instance.Show(Localization.Get("UI_Quit"), PLMsgBox.MsgBoxType.OKCancel, QuitOK, null);
	}

	private void QuitOK()
	{
		Application.Quit();
	}

	public static PLMainUI Instance
	{
		get { return (PLMainUI)s_Instance.Target; }
	}
}
