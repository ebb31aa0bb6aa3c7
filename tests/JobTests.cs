/*
 * Plays the whole game from a fresh boot the way a player would. Game.Boot starts it on a device
 * string from Game.NewDevice, and Game.Run feeds it text commands (click, type, send, key, wait,
 * drag). Game.Until then polls until the login, scene change or spawned object being waited for
 * has happened, and only then do the asserts run. Server requests and printed sound or store lines
 * are checked as text collected by Game.Capture. Boot and NewPlayer return the path of a
 * preferences file, and booting a new device with that path acts as a restart with saved data.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// One test a job, run the way the Player runs it.
/// </summary>
public class JobTests
{
	/// <summary>
	/// A device that never made a player has no saved accounts, so after the guest login the grid
	/// holds exactly one child: the row for making a new player.
	/// </summary>
	[Fact]
	public void GuestLoginOnANewDeviceListsOnlyTheNewRow()
	{
		Game.Boot(Game.NewDevice());
		Game.Run("click Guest_Login");
		Game.Until(() => Game.Find("UserList") != null);

		Transform grid = Game.Find("Grid").transform;
		Assert.Equal(1, grid.childCount);
		Assert.Equal("SpriteNew(Clone)", grid.GetChild(0).name);
	}

	[Fact]
	public void CreatingAPlayerSendsNothingWithoutANameThenLogsInAndLoadsMain()
	{
		string prefs = Game.Boot(Game.NewDevice());
		Game.Run("click Guest_Login");
		Game.Until(() => Game.Find("SpriteNew(Clone)") != null);
		Game.Run("click SpriteNew(Clone)");
		// Capture collects everything that OnLogin and the next 0.3 s print. With the name field
		// still empty, no /create request may appear and the scene must stay Login.
		string sent = Game.Capture(() => Game.Run("send PLLoginUI OnLogin", "wait 0.3"));
		Assert.DoesNotContain("/create", sent);
		Assert.Equal("Login", Game.Scene);

		// Typing a name into SpriteName before the same OnLogin now creates the player, logs in
		// and loads Main.
		Game.Run("type SpriteName Alice", "send PLLoginUI OnLogin");
		Game.Until(() => Game.Scene == "Main" && PLData.Instance.IsLogin);
		Assert.Equal("Alice", PLData.Instance.UserName);
		// The auth key granted at login must be written into the preferences file whose path Boot
		// returned; ASavedLoginLogsInAtTheNextStart relies on that file.
		Assert.Contains(PLData.Instance.AuthKey, File.ReadAllText(prefs));
	}

	[Fact]
	public void ASecondPlayerOnTheSameDeviceJoinsTheListAndEachRowLogsInItsOwnAccount()
	{
		string device = Game.NewDevice();
		// Both players are made on the same device string before the boot, so that device's guest
		// list should hold both.
		Game.NewPlayer("First", device);
		Game.NewPlayer("Second", device);

		Game.Boot(device);
		Game.Run("click Guest_Login");
		Game.Until(() => Game.Find("SpriteNew(Clone)") != null);
		// Rows are the MyLogin_List clones, and each name is read from the label on its Name
		// child. The expected order is the order in which the players were created.
		string[] names = Engine.Objects.Where(go => go.name == "MyLogin_List(Clone)").Select(go => PLUtil.GetChild(go.transform, "Name").GetComponent<UILabel>().text).ToArray();
		Assert.Equal(new[] { "First", "Second" }, names);

		// The trailing 2 addresses the second row of that name, and the login that follows must
		// then be Second's account.
		Game.Run("click MyLogin_List(Clone) 2");
		Game.Until(() => Game.Scene == "Main" && PLData.Instance.IsLogin);
		Assert.Equal("Second", PLData.Instance.UserName);
	}

	[Fact]
	public void ASavedLoginLogsInAtTheNextStart()
	{
		string prefs = Game.NewPlayer("Saved");
		// A new device given the saved preferences logs in with no clicks, so the stored key alone
		// is enough.
		Game.Boot(Game.NewDevice(), prefs);
		Game.Until(() => Game.Scene == "Main" && PLData.Instance.IsLogin);
		Assert.Equal("Saved", PLData.Instance.UserName);

		// A saved key that the server rejects brings up the login panel, and a new player can be made.
		File.WriteAllText(prefs, "AuthKey\tgone\nSID\tgone\n");
		Game.Boot(Game.NewDevice(), prefs);
		Game.Until(() => Game.Find("Guest_Login") != null);
		// Yes_Window first closes the message box raised by the rejected key; only then is the
		// guest login clicked, leading to a fresh player named Anew.
		Game.Run("click Yes_Window", "click Guest_Login");
		Game.Until(() => Game.Find("SpriteNew(Clone)") != null);
		Game.Run("click SpriteNew(Clone)", "type SpriteName Anew", "send PLLoginUI OnLogin");
		Game.Until(() => Game.Scene == "Main" && PLData.Instance.IsLogin);
		Assert.Equal("Anew", PLData.Instance.UserName);
	}

	[Fact]
	public void FacebookLoginReachesTheAccountListForItsOwnUserId()
	{
		string device = Game.NewDevice();
		Game.Boot(device);
		string sent = Game.Capture(() =>
		{
			Game.Run("click Facebook_Login");
			Game.Until(() => Game.Find("SpriteNew(Clone)") != null);
		});
		// On a fresh device the checkuser request carries an empty authkey and sid, type=1 for
		// Facebook, and an id made of fb- and the device string.
		Assert.Contains("/checkuser authkey= sid= type=1 id=fb-" + device, sent);
	}

	[Fact]
	public void GoogleLoginPostsTheLevelToTheLeaderboardAndUnlocksAnAchievementOnce()
	{
		string device = Game.NewDevice();
		Game.Boot(device);
		string sent = Game.Capture(() =>
		{
			Game.Run("click Google_Login");
			Game.Until(() => Game.Find("SpriteNew(Clone)") != null);
		});
		// Google logins send type=2 and an id made of g- and the device string.
		Assert.Contains("type=2 id=g-" + device, sent);

		Game.Run("click SpriteNew(Clone)", "type SpriteName Gina", "send PLLoginUI OnLogin");
		Game.Until(() => Game.Scene == "Main" && PLData.Instance.IsLogin);
		// ShowLeaderboard prints the user id followed by the level, which is 1 for a player just
		// made.
		Assert.Contains("g-" + device + " 1", Game.Capture(() => Game.Run("send PLGPGSManager ShowLeaderboard")));

		// The first call for achievement 2 posts achievement_camp_2. The second call must instead
		// reach the branch that compares against AchievementState.UNLOCK.
		Assert.Contains("postAchievement achievement_camp_2 / True", Game.Capture(() => Game.Run("send PLGPGSManager ProgessiveAchievement 2")));
		Assert.Contains("== AchievementState.UNLOCK", Game.Capture(() => Game.Run("send PLGPGSManager ProgessiveAchievement 2")));
	}

	[Fact]
	public void BackAndEscapeLeaveTheLoginSubScreensThenEscapeAsksToQuit()
	{
		Game.Boot(Game.NewDevice());
		Game.Run("click Guest_Login");
		Game.Until(() => Game.Find("SpriteNew(Clone)") != null);
		// BackButton returns to LoginRoot and must leave the Grid under PLLoginUI with no rows.
		Game.Run("click BackButton");
		Assert.NotNull(Game.Find("LoginRoot"));
		Assert.Equal(0, PLUtil.GetChild(PLLoginUI.Instance.transform, "Grid").transform.childCount);

		Game.Run("click Guest_Login");
		Game.Until(() => Game.Find("SpriteNew(Clone)") != null);
		// Escape on the create screen backs out to LoginRoot instead of asking to quit; only an
		// escape on LoginRoot itself opens the quit question.
		Game.Run("click SpriteNew(Clone)", "key escape");
		Assert.Null(Game.Find("CreateRoot"));
		Assert.NotNull(Game.Find("LoginRoot"));

		Game.Run("key escape");
		Assert.Equal("Quit the game?", Game.Label("Question_Text"));
		Game.Run("click Yes_Window");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void EscapeInMainAndBattleAsksToQuitOnceAndYesQuits()
	{
		// NewPlayer leaves the game logged in on Main. There, escape must open exactly one MsgBox,
		// and No must close it.
		Game.NewPlayer("Quitter");
		Game.Run("key escape");
		Assert.Single(Engine.Objects, go => go.name == "MsgBox(Clone)");
		Game.Run("click No_Window");
		Assert.Null(Game.Find("MsgBox(Clone)"));

		// A second account gives the battle search someone to find. Escape in Battle must also
		// open a single box, and Yes must set Engine.QuitRequested.
		Game.NewPlayer("Quitter's target");
		Game.Run("send PLMainUI OnBattle");
		Game.Until(() => Game.Scene == "Battle");
		Game.Run("key escape");
		Assert.Single(Engine.Objects, go => go.name == "MsgBox(Clone)");
		Game.Run("click Yes_Window");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void ATapGainsTheHandValueWithBothTapBonusesAndPulsesTheShownCampBackToItsOwnSize()
	{
		Game.NewPlayer("Tapper");
		// Planet level 3 with RefreshPowerPlant, artifact slot 2 at level 1 and magic-shop item 1
		// set up the two tap bonuses; one Host.Frame runs before the tap is measured.
		PLData.Instance.PlanetLevel = 3;
		PLObjectMain.Instance.RefreshPowerPlant();
		PLArtifact.Instance.ArtifactLevel[2] = 1;
		PLMagicShop.Instance.CheckAdd(1);
		Host.Frame();

		double before = PLData.Instance.PlanetRes;
		Game.Find("UIRoot").SendMessage("OnClick");
		// Level 3 taps for 40, the artifact adds half of it and the magic-shop item as much again.
		Assert.Equal(40.0 * 2.5, PLData.Instance.PlanetRes - before);
		// LabelGain shows that gain as 100, and a TouchEffect clone is spawned for the tap.
		Assert.Equal("100", Game.Label("LabelGain(Clone)"));
		Assert.NotNull(Game.Find("TouchEffect(Clone)"));

		Game.Run("wait 0.4");
		// After 0.4 s the pulse is over, and the level-3 camp Elec_01 must be back at its own
		// scale of 1.25, compared to three decimals.
		Assert.Equal(1.25f, Game.Find("Elec_01").transform.localScale.x, 3);
	}

	[Fact]
	public void BuildingsGainEveryTickWithBothTimeBonusesAndTheTickSound()
	{
		Game.NewPlayer("Builder");
		// Building slot 1 at level 2, artifact slot 3 at level 2 and magic-shop item 2 supply the
		// plant output and the two time bonuses.
		PLBuilding.Instance.BuildingLevel[1] = 2;
		PLArtifact.Instance.ArtifactLevel[3] = 2;
		PLMagicShop.Instance.CheckAdd(2);
		Host.Frame();

		double before = PLData.Instance.PlanetRes;
		// Waiting only for the first change measures exactly one tick, and the output captured
		// during that wait must include the tick sound.
		string output = Game.Capture(() => Game.Until(() => PLData.Instance.PlanetRes != before));
		// 30 from the plant, as much again from the artifact and from the magic-shop item.
		Assert.Equal(90.0, PLData.Instance.PlanetRes - before);
		Assert.Contains("[sound] Cube_Sec", output);
	}

	[Fact]
	public void SoundsStopPrintingWhenTheSavedSettingsTurnThemOff()
	{
		string prefs = Game.NewPlayer("Listener");
		// With sounds on, 1.2 s of waiting must print at least one Cube_Sec tick sound.
		Assert.Contains("[sound] Cube_Sec", Game.Capture(() => Game.Run("wait 1.2")));

		// EffectSound 0 is saved before rebooting with the same preferences path, so the setting
		// read at start must silence every [sound] line.
		PlayerPrefs.SetInt("EffectSound", 0);
		PlayerPrefs.Save();
		Game.Boot(Game.NewDevice(), prefs);
		Game.Until(() => Game.Scene == "Main" && PLData.Instance.IsLogin);
		Assert.DoesNotContain("[sound]", Game.Capture(() => Game.Run("wait 1.2")));
	}

	[Fact]
	public void TheMainBattleButtonOpensABattleWonByClickingThenNextSearchSpendsABattle()
	{
		Game.NewPlayer("Defender");
		Game.NewPlayer("Attacker");
		Game.Run("send PLMainUI OnBattle");
		Game.Until(() => Game.Scene == "Battle");
		Host.Frame();
		// The enemy's name is read from the EnemyNameBar. It must belong to another account: not
		// the attacker and not empty.
		string enemy = PLUtil.GetChild(Game.Find("EnemyNameBar").transform, "Name").GetComponent<UILabel>().text;
		Assert.NotEqual("Attacker", enemy);
		Assert.NotEqual(string.Empty, enemy);

		Game.Run("click Attack_Button");
		// The countdown label shows 1 and then clears; the clicking below starts only after that.
		Game.Until(() => Game.Label("LabelBattleCount") == "1");
		Game.Until(() => Game.Label("LabelBattleCount") == "");
		// Each pass clicks once and reports whether the enemy HP fill has reached zero, so Until
		// keeps clicking until the enemy falls.
		Game.Until(() =>
		{
			Game.Run("click UIRoot");
			return Game.Find("EnemyHP").GetComponent<UISprite>().fillAmount <= 0;
		});
		Game.Until(() => Game.Find("Result_Window") != null);
		Assert.Equal("Planet_PvP_Win", Game.Find("Win_Lose").GetComponent<UISprite>().spriteName);
		// A win shows Planet_PvP_Win and 20 PvP points, and it raises the win count to 1.
		Assert.Equal("PvP points +20", Game.Label("Label (1)"));
		Assert.Equal(1, PLData.Instance.Win);

		// Search_Button must load a new PLBattleUI, and finding the next target spends exactly one
		// server battle count.
		int battles = PLData.Instance.ServerBattleCount;
		PLBattleUI first = PLBattleUI.Instance;
		Game.Run("click Search_Button");
		Game.Until(() => PLBattleUI.Instance != first && PLBattleUI.Instance != null);
		Assert.Equal(battles - 1, PLData.Instance.ServerBattleCount);
	}

	[Fact]
	public void AutoAttackPaysItsPriceWinsByItselfAndMainGoesHome()
	{
		Game.NewPlayer("Auto target");
		Game.NewPlayer("Auto attacker");
		Game.Run("send PLMainUI OnBattle");
		Game.Until(() => Game.Scene == "Battle");

		Game.Run("click AutoAttack_Button");
		Game.Until(() => Game.Find("Result_Window") != null);
		// The arithmetic expects a new player to hold 10 crystals, so auto attack must leave 10
		// minus AutoPrice.
		Assert.Equal(10 - TGPlanetconstTable.Instance.MainConsts.Battle.AutoPrice, PLData.Instance.PlanetCristal);
		Assert.Equal("Planet_PvP_Win", Game.Find("Win_Lose").GetComponent<UISprite>().spriteName);

		Game.Run("click Main_Button");
		Game.Until(() => Game.Scene == "Main");

		// A battle whose end the server turns down also goes home.
		Game.Run("send PLMainUI OnBattle");
		Game.Until(() => Game.Scene == "Battle");
		// Id 999999 names a target the server does not have, so the end of this battle is refused.
		// The raised timeScale shortens the timed battle.
		PLData.Instance.BattleTarget = "{\"id\":999999,\"level\":1,\"name\":\"Gone\"}";
		Time.timeScale = 20.0f;
		Game.Run("click Attack_Button");
		Game.Until(() => Game.Scene == "Main");
	}

	[Fact]
	public void ResearchPaysForAnotherTargetDragTurnsThePlanetAndCancelGoesHome()
	{
		Game.NewPlayer("Research target");
		Game.NewPlayer("Researcher");
		Game.Run("send PLMainUI OnBattle");
		Game.Until(() => Game.Scene == "Battle");
		int battles = PLData.Instance.ServerBattleCount;

		PLBattleUI first = PLBattleUI.Instance;
		Game.Run("click Research_Button");
		Game.Until(() => PLBattleUI.Instance != first && PLBattleUI.Instance != null);
		// Research spends ResearchPrice crystals for a new PLBattleUI but leaves the server battle
		// count unchanged.
		Assert.Equal(10 - TGPlanetconstTable.Instance.MainConsts.Battle.ResearchPrice, PLData.Instance.PlanetCristal);
		Assert.Equal(battles, PLData.Instance.ServerBattleCount);

		Game.Run("drag UIRoot 100 0");
		// A 100-pixel drag must turn the planet to a yaw of 330 degrees, compared to two decimals.
		// eulerAngles adds 360 to negative angles, so a turn of -30 also reads as 330.
		Assert.Equal(330.0f, PLBattleMain.Instance.PlanetObject.transform.localRotation.eulerAngles.y, 2);

		// CancelButton leaves the battle and goes back to Main.
		Game.Run("click CancelButton");
		Game.Until(() => Game.Scene == "Main");
	}

	[Fact]
	public void SharingOnFacebookEndsInARewardPopUp()
	{
		Game.NewPlayer("Sharer");
		Game.Run("send PLFacebook ShareLInk");
		Game.Until(() => Game.Find("Reward_Window(Clone)") != null);
		// The reward adds 10 to a new player's 10 crystals: 10 + 10 = 20.
		Assert.Equal("+10", Game.Label("Cristal_Text"));
		Assert.Equal(20, PLData.Instance.PlanetCristal);
	}

	[Fact]
	public void APurchaseIsDeclinedUnlessTheTestPaysForIt()
	{
		Game.NewPlayer("Buyer");
		// With no payment armed, the store declines and the decline text appears in the question
		// box; Yes closes it.
		Game.Run("send PLInAppPurchaser BuyProductID crystal_pouch");
		Assert.Equal("PaymentDeclined", Game.Label("Question_Text"));
		Game.Run("click Yes_Window");

		// PayNext makes the next purchase succeed with receipt-1, and that receipt must reach the
		// server in the /buyitem request.
		StandInStore.PayNext("receipt-1");
		string sent = Game.Capture(() =>
		{
			Game.Run("send PLInAppPurchaser BuyProductID crystal_pouch");
			Game.Until(() => Game.Find("Reward_Window(Clone)") != null);
		});
		Assert.Contains("/buyitem", sent);
		Assert.Contains("receipt=receipt-1", sent);
		Assert.Equal("+100", Game.Label("Cristal_Text"));
		// The pouch gives 100 crystals on top of 10, making 110. The store's last confirmation
		// must carry the pouch's product id.
		Assert.Equal(110, PLData.Instance.PlanetCristal);
		Assert.Equal("crystal_pouch", StandInStore.Confirmed.Last().definition.id);
	}

	[Fact]
	public void APaidMagicItemComesBackAtTheNextLoginAndTapsByItself()
	{
		string prefs = Game.NewPlayer("Tapper");
		StandInStore.PayNext("receipt-2");
		Game.Run("send PLInAppPurchaser BuyProductID auto_tapper");
		// The wait ends once StandInStore has confirmed an auto_tapper purchase as its latest.
		Game.Until(() => StandInStore.Confirmed.Count > 0 && StandInStore.Confirmed.Last().definition.id == "auto_tapper");

		Game.Boot(Game.NewDevice(), prefs);
		Game.Until(() => Game.Scene == "Main" && PLData.Instance.IsLogin);
		// RemainTime is a deadline on the realtimeSinceStartup clock, so subtracting the clock
		// gives the time left. After the reboot that must be 25 to 30 s.
		float remain = PLMagicShop.Instance.GetRunningItem(3).RemainTime - Time.realtimeSinceStartup;
		Assert.InRange(remain, 25, 30);
		// The item restored at login must switch auto-clicking on with no new purchase.
		Assert.True(PLMagicShop.Instance.IsAutoClick());
		double before = PLData.Instance.PlanetRes;
		Game.Run("wait 1");
		// Buildings alone add about one tap's worth a second.
		Assert.True(PLData.Instance.PlanetRes - before > 50);
	}

	[Fact]
	public void TheWeeklyRewardEndsInTheDoneMessage()
	{
		Game.NewPlayer("Weekly");
		Game.Run("send PLAdminUI GetWeeklyReward");
		Game.Until(() => Game.Find("Question_Text") != null);
		// The done message is the game's Korean text, matched exactly.
		Assert.Equal("보상 받기 완료", Game.Label("Question_Text"));
	}

	[Fact]
	public void AfterTheAutoSaveTimeTheServerHasTheResourceTheTapsAdded()
	{
		string prefs = Game.NewPlayer("Saver");
		// AutoSaveTime is lowered to 1 so that an automatic /saveuser request must come within the
		// 1.5 s wait.
		TGPlanetconstTable.Instance.MainConsts.Base.AutoSaveTime = 1;
		Game.Run("click UIRoot", "click UIRoot", "click UIRoot");
		double tapped = PLData.Instance.PlanetRes;
		Assert.Contains("/saveuser", Game.Capture(() => Game.Run("wait 1.5")));

		Game.Boot(Game.NewDevice(), prefs);
		Game.Until(() => PLData.Instance.IsLogin);
		// The check is at least, not equal, because buildings may add more between the save and
		// the reload.
		Assert.True(PLData.Instance.PlanetRes >= tapped);
	}
}
