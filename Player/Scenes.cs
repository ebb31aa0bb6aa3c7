/*
 * Builds the login, main and battle scene hierarchies in code: Make names each object, optionally
 * parents it and adds the listed components in order, and Hidden deactivates a finished subtree in
 * place. ServerURL and Tables must be set before BuildLogin copies them into the managers, and
 * MakePlanet reads TGBuildingsTable.Instance, so that table must be loaded before BuildMain or
 * BuildBattle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's three scenes, built the way the editor would have saved them: only the objects and
/// components that the scripts look up or that the inspector references, under the names the
/// scripts use. Inspector fields are set here, before Awake runs.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Copied into TGWWW.LocalURL when BuildLogin runs, so changing it afterwards does not reach
	/// the managers already built.
	/// </summary>
	public static string ServerURL;
	public static List<TGTableBase> Tables;

	/// <summary>
	/// A null InParent leaves the object at the scene root; components are added in the order they
	/// are listed.
	/// </summary>
	static GameObject Make(string InName, GameObject InParent, params Type[] InComponents)
	{
		GameObject go = new GameObject(InName);
		if (InParent != null)
			go.transform.parent = InParent.transform;
		foreach (Type type in InComponents)
			go.AddComponent(type);
		return go;
	}

	static GameObject Hidden(GameObject InObject)
	{
		// Children keep their own active flag but count as inactive in the hierarchy while this
		// object is off, so one SetActive(true) on it brings back the whole subtree.
		InObject.SetActive(false);
		return InObject;
	}

	public static void BuildLogin()
	{
		// The managers live across scenes: PLSceneManager keeps this object.
		GameObject managers = Make("Managers", null, typeof(TGTableValidator), typeof(PLSceneManager), typeof(PLAudioManager),
			typeof(PLData), typeof(PLArtifact), typeof(PLBuilding), typeof(PLMagicShop), typeof(PLAutoTouching), typeof(PLTouching),
			typeof(TGWWW), typeof(PLMsgBoxManager), typeof(PLRewardManager), typeof(PLLoading), typeof(PLGPGSManager),
			typeof(PLInAppPurchaser), typeof(PLFacebook), typeof(PLMail), typeof(PLLocalization));
		managers.GetComponent<TGTableValidator>().Tables = Tables;
		managers.GetComponent<PLSceneManager>().ConnectServer = PLSceneManager.NetState.Local;
		managers.GetComponent<TGWWW>().LocalURL = ServerURL;
		Make("LoginMain", null, typeof(PLLoginMain));

		GameObject ui = Make("UIRoot", null, typeof(UIRoot), typeof(PLLoginUI));
		Make("PanelCenter", ui);
		// LoginRoot, UserList and CreateRoot all start inactive, so PanelCenter is the only child
		// of UIRoot that is active when the scene opens.
		GameObject login = Hidden(Make("LoginRoot", ui));
		Make("Facebook_Login", login, typeof(UIButton));
		Make("Google_Login", login, typeof(UIButton));
		Make("Guest_Login", login, typeof(UIButton));
		GameObject list = Hidden(Make("UserList", ui));
		Make("BackButton", list, typeof(UIButton));
		Make("Grid", list, typeof(UIGrid));
		// MyLogin_List, holding a Level and a Name label, starts inactive and sits beside Grid
		// under UserList rather than inside Grid.
		GameObject row = Hidden(Make("MyLogin_List", list));
		Make("Level", row, typeof(UILabel));
		Make("Name", row, typeof(UILabel));
		Hidden(Make("SpriteNew", list));
		GameObject create = Hidden(Make("CreateRoot", ui));
		Make("BackButton", create, typeof(UIButton));
		Make("SpriteName", create, typeof(UIInput));
	}

	public static void BuildMain()
	{
		Make("GameMain", null, typeof(PLGameMain));
		Make("LabelGetWeeklyReward", Make("AdminUI", null, typeof(PLAdminUI)), typeof(UIButton));
		Make("Widget", Make("PanelCenter", Make("UIRoot", null, typeof(UIRoot), typeof(PLMainUI))));

		// PLObjectMain is the component on the planet object itself, so PlanetObject is that same
		// object and MainCamera is the camera made on the next line.
		PLObjectMain planet = MakePlanet(typeof(PLObjectMain)).GetComponent<PLObjectMain>();
		planet.PlanetObject = planet.gameObject;
		planet.MainCamera = MakeCamera();
	}

	public static void BuildBattle()
	{
		GameObject ui = Make("UIRoot", null, typeof(UIRoot), typeof(PLBattleUI));
		Make("Widget", Make("PanelCenter", ui));
		Make("FadeUp", ui, typeof(UITexture)).transform.localPosition = new Vector3(0.0f, 512.0f);
		Make("FadeDown", ui, typeof(UITexture)).transform.localPosition = new Vector3(0.0f, -512.0f);
		Make("LabelBattleCount", ui, typeof(UILabel));
		foreach (string bar in new[] { "MyNameBar", "EnemyNameBar" })
		{
			GameObject group = Make(bar, ui);
			foreach (string label in new[] { "Level", "Name", "Label" })
				Make(label, group, typeof(UILabel));
		}
		Make("MyHP", ui, typeof(UISprite));
		Make("EnemyHP", ui, typeof(UISprite));
		Make("NumCristal", ui, typeof(UILabel));
		Make("CancelButton", ui, typeof(UIButton));

		GameObject bottom = Make("PanelBottom", ui);
		Make("Attack_Button", bottom, typeof(UIButton));
		Make("AutoAttack_Button", bottom, typeof(UIButton));
		Make("Research_Button", bottom, typeof(UIButton));

		GameObject result = Hidden(Make("Result_Window", ui, typeof(Animator)));
		Make("Win_Lose", result, typeof(UISprite));
		Make("RankMark", result, typeof(UISprite));
		foreach (string label in new[] { "LabelRank", "LabelAddStar", "LabelAddResource", "Label (1)", "RankText", "RankPoint" })
			Make(label, result, typeof(UILabel));
		Make("NewRecord_Mark", result);
		Make("Label", Make("Search_Button", result, typeof(UIButton)), typeof(UILabel));
		Make("Main_Button", result, typeof(UIButton));

		PLBattleMain planet = MakePlanet(typeof(PLBattleMain)).GetComponent<PLBattleMain>();
		planet.PlanetObject = planet.gameObject;
		planet.MainCamera = MakeCamera();
	}

	// The planet: base camps Elec_00..Elec_08, each of its own size, and one object for each
	// building Icon in the table.
	static GameObject MakePlanet(Type InPlanetScript)
	{
		GameObject planet = Make("Planet", null, InPlanetScript);
		// The count comes from PLObjectMain even when the script is PLBattleMain; scale is 1 +
		// 0.25 × i, so Elec_00 is 1.0, and Elec_04, whose name is padded by "00" from 4, is 2.0.
		for (int i = 0; i < PLObjectMain.BaseCampMax; ++i)
			Make("Elec_" + i.ToString("00"), planet).transform.localScale = Vector3.one * (1.0f + 0.25f * i);
		// One child per table row, named by its Icon; rows that share an Icon give sibling objects
		// with the same name.
		foreach (TGBuildingsTable.BuildingTable building in TGBuildingsTable.Instance.m_BuildingTables)
			Make(building.Icon, planet);
		return planet;
	}

	static Camera MakeCamera()
	{
		GameObject camera = Make("Main Camera", null, typeof(Camera), typeof(PLCameraShake));
		// At z = -10 the camera, which looks along +z by default, faces the planet at the origin
		// from 10 units away.
		camera.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
		return camera.GetComponent<Camera>();
	}
}
