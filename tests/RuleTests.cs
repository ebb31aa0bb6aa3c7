/*
 * Checks the rules and fallbacks the jobs rest on. These cover rank tiers, number and time
 * formatting, parsing of the game's XML tables, and the bonuses and prices from artifacts,
 * buildings and magic-shop items. They also cover battle-count regeneration, message-box buttons
 * and error keys, battle power and damage, and the answers TGWWW gives for replies, server errors
 * and failed connections. Most tests boot a fresh device so the singletons and tables are loaded,
 * while the table tests build new tables through Populate. The culture and Engine.ResourcesPath
 * are put back in finally blocks, so a failing assertion cannot leave them changed for later
 * tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests
{
	/// <summary>
	/// For every tier after Bronze, its threshold in RatingScore must map to that tier and one
	/// point less to the tier below; a score of 0 is Bronze.
	/// </summary>
	[Fact]
	public void GetRankStartsEachTierAtItsScore()
	{
		Game.Boot(Game.NewDevice());
		PLSceneManager manager = PLSceneManager.Instance;
		Assert.Equal(PLSceneManager.RankRating.Bronze, manager.GetRank(0));
		for (int i = 1; i < manager.RatingScore.Length; ++i)
		{
			Assert.Equal((PLSceneManager.RankRating)i, manager.GetRank(manager.RatingScore[i]));
			Assert.Equal((PLSceneManager.RankRating)(i - 1), manager.GetRank(manager.RatingScore[i] - 1));
		}
	}

	[Fact]
	public void GetABCStringMovesALetterEachThousandAndCutsTheFraction()
	{
		// 1000 still prints whole, with grouping. Larger values are divided by 1000 per letter and
		// cut, not rounded, to three decimals. So 1500 gives 1.500A, 2340000 gives 2.340B, and
		// 1999.9999 gives 1.999A rather than 2.000A.
		Assert.Equal("1,000", PLUtil.GetABCString(1000));
		Assert.Equal("1.500A", PLUtil.GetABCString(1500));
		Assert.Equal("2.340B", PLUtil.GetABCString(2340000));
		Assert.Equal("1.999A", PLUtil.GetABCString(1999.9999));
	}

	[Fact]
	public void FormatTimeSpanShowsTheLargestUnitAndAllAfterIt()
	{
		// Host.Send calls the method by name with text arguments; 1.02:03:04 is TimeSpan text for
		// 1 day, 2 h, 3 min and 4 s.
		Assert.Equal("1d 2h 3m 4s", Host.Send("PLUtil", "FormatTimeSpan", new[] { "1.02:03:04" }));
		// Zero units after the largest unit are kept (2h 0m 5s), but leading zero units are
		// dropped, and a zero span still shows 0s.
		Assert.Equal("2h 0m 5s", PLUtil.FormatTimeSpan(new TimeSpan(2, 0, 5)));
		Assert.Equal("3m 4s", PLUtil.FormatTimeSpan(new TimeSpan(0, 3, 4)));
		Assert.Equal("0s", PLUtil.FormatTimeSpan(TimeSpan.Zero));
	}

	[Fact]
	public void GetBaseCampIndexTakesTheLastRewardRowReached()
	{
		Game.Boot(Game.NewDevice());
		// Levels 1 and 2 stay on row 0 and level 3 reaches row 1. From level 9 up, the index stays
		// at 4, the last row.
		Assert.Equal(0, PLUtil.GetBaseCampIndex(1));
		Assert.Equal(0, PLUtil.GetBaseCampIndex(2));
		Assert.Equal(1, PLUtil.GetBaseCampIndex(3));
		Assert.Equal(4, PLUtil.GetBaseCampIndex(9));
		Assert.Equal(4, PLUtil.GetBaseCampIndex(100));
	}

	[Fact]
	public void TheGamesTablesParseAndFindEachRowByIndex()
	{
		Game.Boot(Game.NewDevice());
		// The row fetched through Host.Send comes back as JSON text, so one comparison checks
		// every field of shop 1002.
		Assert.Equal("{\"Goodss\":[{\"Type\":\"Stone\",\"Quantity\":10}],\"Desc\":\"Thanks for sharing\",\"Icon\":\"Shop_Facebook\",\"Index\":1002,\"Magic\":-1,\"Name\":\"Share Reward\",\"Price\":{\"Type\":\"Free\",\"Quantity\":0},\"StoreID\":\"\"}",
			Host.Send("TGShopTable", "GetShop", new[] { "1002" }));
		Assert.Equal(Enums.ArtifactEffect.PvPAttackPlus, TGArtifactTable.Instance.GetArtifact(6).Effect);
		Assert.Equal(10, TGBasecampTable.Instance.GetBaseTable(1).Levelups.Count);
		Assert.Equal("Building_Factory", TGBuildingsTable.Instance.GetBuildingTable(3).Icon);
		Assert.Equal("achievement_camp_5", TGLevelrewardTable.Instance.GetLevelReward(5).Google);
		Assert.Equal(Enums.EngineeringEffect.TimeSpeed, TGMagicshopTable.Instance.GetMagicShop(4).Effect);
		Assert.Equal(3, TGPvprewardTable.Instance.GetPvPReward(3).RewardStar);
		Assert.Equal(20, TGPlanetconstTable.Instance.MainConsts.Base.AutoSaveTime);

		// The tables write decimals with a dot, whatever the device's culture.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			Assert.Equal(0.1f, Populate<TGArtifactTable>().GetArtifact(1).Levelups[0].EffectValue);
			Assert.Equal(0.99f, Populate<TGShopTable>().m_Shops[0].Price.Quantity);
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void TablesFallBackAsTheirCommentsSay()
	{
		// A temporary resources folder gets one malformed XML file per table. Throughout, an
		// unparsable number must read as 0 and a missing one as -1, except where an assertion says
		// otherwise.
		string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "Table"));
		Dictionary<string, string> files = new Dictionary<string, string>
		{
			{ "artifact", "<T><Artifact Index=\"x\"><Effect>Unknown</Effect><Levelup><EffectValue>bad</EffectValue><Price><Type>Gems</Type><Value>3</Value></Price></Levelup></Artifact><Artifact /></T>" },
			{ "shop", "<T><Shop Index=\"7\"><Goods><Type>gold</Type><Quantity>5</Quantity></Goods><Goods><Type>Star</Type></Goods><Price><Type>Stone</Type><Quantity>1</Quantity></Price><Price><Type>Typo</Type><Quantity>2</Quantity></Price></Shop><Shop Index=\"7\" Name=\"Later\" /></T>" },
			{ "magicshop", "<T><MagicShop Index=\"1\" Show=\"TRUE\"><Effect>Nope</Effect></MagicShop><MagicShop Index=\"2\" Show=\"yes\"><EffectValue>x</EffectValue></MagicShop></T>" },
			{ "planetconst", "<T><Consts><HandPower>5</HandPower></Consts><Consts><HandPower>x</HandPower><Battle><Max>3</Max></Battle></Consts></T>" },
			{ "basecamp", "<T><BaseTable Index=\"1\"><IndexRef></IndexRef><Levelup><Price>5</Price></Levelup></BaseTable></T>" },
			{ "buildings", "<T><BuildingTable Index=\"x\" Icon=\"I\" /></T>" },
			{ "levelreward", "<T><LevelReward Index=\"1\"><Reward>x</Reward></LevelReward></T>" },
			{ "pvpreward", "<T><PvPReward Index=\"1\"><Level>x</Level></PvPReward></T>" },
		};
		foreach (KeyValuePair<string, string> file in files)
			File.WriteAllText(Path.Combine(dir, "Table", file.Key + ".xml"), file.Value);

		string resources = Engine.ResourcesPath;
		Engine.ResourcesPath = dir;
		try
		{
			TGArtifactTable artifacts = Populate<TGArtifactTable>();
			// Index x cannot be parsed, so it gives 0, and the empty Artifact has no Index, so it
			// gives -1. An unknown Effect falls back to BasecampUpgradeMinus and an unknown price
			// type to Free.
			Assert.Equal(0, artifacts.m_Artifacts[0].Index);
			Assert.Equal(-1, artifacts.m_Artifacts[1].Index);
			Assert.Equal(Enums.ArtifactEffect.BasecampUpgradeMinus, artifacts.m_Artifacts[0].Effect);
			Assert.Equal(0.0f, artifacts.m_Artifacts[0].Levelups[0].EffectValue);
			Assert.Equal(Enums.ShopPriceType.Free, artifacts.m_Artifacts[0].Levelups[0].Price.Type);

			TGShopTable shops = Populate<TGShopTable>();
			// Two rows share Index 7, and GetShop(7) must return the first one, which has no Name.
			// The Type gold must parse as Gold, and a Goods with no Quantity gets -1. Of the two
			// Price elements the later one is kept, so Typo falls back to Free with quantity 2.
			TGShopTable.Shop shop = shops.GetShop(7);
			Assert.Equal(string.Empty, shop.Name);
			Assert.Equal(Enums.ShopGoodsType.Gold, shop.Goodss[0].Type);
			Assert.Equal(-1, shop.Goodss[1].Quantity);
			Assert.Equal(Enums.ShopPriceType.Free, shop.Price.Type);
			Assert.Equal(2.0f, shop.Price.Quantity);

			TGMagicshopTable magic = Populate<TGMagicshopTable>();
			// Show accepts TRUE but not yes, and the effect Nope falls back to TapGainMultiply. A
			// missing EffectValue gives -1, while x gives 0.
			Assert.True(magic.GetMagicShop(1).Show);
			Assert.Equal(Enums.EngineeringEffect.TapGainMultiply, magic.GetMagicShop(1).Effect);
			Assert.Equal(-1, magic.GetMagicShop(1).EffectValue);
			Assert.False(magic.GetMagicShop(2).Show);
			Assert.Equal(0, magic.GetMagicShop(2).EffectValue);

			TGPlanetconstTable consts = Populate<TGPlanetconstTable>();
			// Of the two Consts elements the later one is kept. Its HandPower x gives 0 and its
			// Battle.Max is 3, while the absent Update and AdsTime give -1.
			Assert.Equal(0, consts.MainConsts.HandPower);
			Assert.Equal(3, consts.MainConsts.Battle.Max);
			Assert.Equal(-1, consts.MainConsts.Battle.Update);
			Assert.Equal(-1, consts.MainConsts.AdsTime);

			// An empty IndexRef gives -1 and a missing Product gives an empty string. The lines
			// reading through Instance expect the table Populate just made to be the one Instance
			// returns.
			Assert.Equal(-1, Populate<TGBasecampTable>().m_BaseTables[0].IndexRefs[0]);
			Assert.Equal(string.Empty, TGBasecampTable.Instance.m_BaseTables[0].Levelups[0].Product);
			Assert.Equal(0, Populate<TGBuildingsTable>().m_BuildingTables[0].Index);
			Assert.Equal(-1, Populate<TGLevelrewardTable>().GetLevelReward(1).Level);
			Assert.Equal(0, TGLevelrewardTable.Instance.GetLevelReward(1).Reward);
			Assert.Equal(0, Populate<TGPvprewardTable>().GetPvPReward(1).Level);
			Assert.Equal(-1, TGPvprewardTable.Instance.GetPvPReward(1).RewardStar);

			// A missing asset empties a list table but keeps the constants loaded before.
			Directory.Delete(Path.Combine(dir, "Table"), true);
			Engine.ResourcesPath = Path.Combine(dir, "none");
			// The same table objects are loaded again, now with no asset to read.
			shops.PopulateDataTable();
			Assert.Empty(shops.m_Shops);
			consts.PopulateDataTable();
			Assert.Equal(3, consts.MainConsts.Battle.Max);
		}
		finally
		{
			Engine.ResourcesPath = resources;
		}
	}

	/// <summary>
	/// Each call makes a new table and loads it from the current Engine.ResourcesPath. It calls
	/// ResetDictionary only after that, before the caller's Get lookups.
	/// </summary>
	static T Populate<T>() where T : TGTableBase, new()
	{
		T table = ScriptableObject.CreateInstance<T>();
		table.PopulateDataTable();
		table.ResetDictionary();
		return table;
	}

	[Fact]
	public void ArtifactsAndBuildingsSetBonusesAndPrices()
	{
		Game.Boot(Game.NewDevice());
		PLArtifact artifact = PLArtifact.Instance;
		PLBuilding building = PLBuilding.Instance;
		// With no artifact levels set, the tap bonus is 0 and the base-camp price for (0, 5) is
		// 1600.
		Assert.Equal(0.0f, artifact.GetTapBonus());
		Assert.Equal(1600.0, building.GetBaseCampPrice(0, 5));

		// Artifact levels arrive as JSON keys a1 to a10; five of them are levelled here.
		artifact.SetArtifact(JsonMapper.ToObject("{\"a1\":1,\"a2\":2,\"a3\":2,\"a4\":1,\"a5\":0,\"a6\":2,\"a7\":0,\"a8\":0,\"a9\":0,\"a10\":0}"));
		Assert.Equal(0.1f, artifact.GetDiscountBaseCampUpgrade());
		Assert.Equal(0.2f, artifact.GetDiscountBuildingUpgrade());
		Assert.Equal(1.0f, artifact.GetTapBonus());
		Assert.Equal(0.5f, artifact.GetTimeBonus());
		Assert.Equal(1.0f, artifact.GetAttackBonus());

		// With the 0.1 base-camp discount, the price for (0, 5) becomes 1600 × 0.9 = 1440,
		// compared to three decimals.
		Assert.Equal(1440.0, building.GetBaseCampPrice(0, 5), 3);
		// Once the artifacts are set, levels 0 and 2 of building 0 must cost 40 and 160, and level
		// 3 must cost 0.
		Assert.Equal(40.0, building.GetBuildingPrice(0, 0), 3);
		Assert.Equal(160.0, building.GetBuildingPrice(0, 2), 3);
		Assert.Equal(0.0, building.GetBuildingPrice(0, 3));
		// The levels 2, 1 and 0 are expected to total 3 + 10, the output of the two levelled
		// buildings.
		Assert.Equal(3.0 + 10.0, building.GetTotalProduct(new List<int> { 2, 1, 0 }));
	}

	[Fact]
	public void MagicShopItemsNeedCrystalsRunOnceAddUpAndExpire()
	{
		Game.NewPlayer("Magician");
		PLMagicShop shop = PLMagicShop.Instance;
		// A new player's crystals are not enough for item 3, so it must not start and IsAutoClick
		// stays false.
		shop.CheckAdd(3);
		Assert.False(shop.IsAutoClick());

		PLData.Instance.PlanetCristal = 20;
		// With 20 crystals, item 1 is added twice and item 4 once. Afterwards the tap and speed
		// bonuses must each be exactly 1.0.
		shop.CheckAdd(1);
		shop.CheckAdd(1);
		shop.CheckAdd(4);
		Assert.Equal(1.0f, shop.GetTapBonus());
		Assert.Equal(1.0f, shop.GetSpeedBonus());

		// The auto tapper taps by itself while it runs.
		shop.CheckAdd(3);
		double before = PLData.Instance.PlanetRes;
		Game.Run("wait 0.35");
		// In 0.35 s the running auto tapper must add at least 20 by itself.
		Assert.True(PLData.Instance.PlanetRes - before >= 20.0);

		// RecoverShopItem(2, 0) restores item 2 with no time left. Its time bonus counts at once
		// but is gone after the next 0.1 s, while the auto tapper keeps running.
		shop.RecoverShopItem(2, 0);
		Assert.Equal(1.0f, shop.GetTimeBonus());
		Game.Run("wait 0.1");
		Assert.Equal(0.0f, shop.GetTimeBonus());
		Assert.True(shop.IsAutoClick());
	}

	[Fact]
	public void BattleCountsRegenerateEveryUpdatePeriodUpToTheMax()
	{
		Game.NewPlayer("Counter");
		PLData data = PLData.Instance;
		data.ServerBattleCount = 1;
		// Each Host.Frame updates BattleCount before it is read. Five minutes back adds nothing,
		// 25 minutes adds two (1 + 2 = 3), and two hours reaches Max. So one update period in the
		// loaded table is above 8.33 and at most 12.5 minutes.
		data.BattleUpdateTime = DateTime.Now.AddMinutes(-5);
		Host.Frame();
		Assert.Equal(1, data.BattleCount);
		data.BattleUpdateTime = DateTime.Now.AddMinutes(-25);
		Host.Frame();
		Assert.Equal(3, data.BattleCount);
		data.BattleUpdateTime = DateTime.Now.AddHours(-2);
		Host.Frame();
		Assert.Equal(TGPlanetconstTable.Instance.MainConsts.Battle.Max, data.BattleCount);
	}

	[Fact]
	public void MessageBoxesRunTheirOwnButtonsAndErrorKeysStopTheGame()
	{
		Game.Boot(Game.NewDevice());
		List<string> pressed = new List<string>();
		// Two boxes are open at once, and only the first, an OKCancel box, has an active
		// No_Window. Pressing Yes on the second box and then No on the first must run each box's
		// own callback, in the order pressed.
		PLMsgBoxManager.Instance.Show("First", PLMsgBox.MsgBoxType.OKCancel, () => pressed.Add("yes 1"), () => pressed.Add("no 1"));
		PLMsgBoxManager.Instance.Show("Second", PLMsgBox.MsgBoxType.OK, () => pressed.Add("yes 2"));
		Assert.Single(Engine.Objects, go => go.name == "No_Window" && go.activeInHierarchy);
		Game.Run("click Yes_Window 2", "click No_Window");
		Assert.Equal(new[] { "yes 2", "no 1" }, pressed);
		// Ordinary messages neither mark the auth key as failed nor quit the game.
		Assert.False(TGWWW.Instance.AuthKeyFailed);
		Assert.False(Engine.QuitRequested);

		// An ERR_INVALID_VERSION box marks the auth key as failed as soon as it is shown. Its Yes
		// must print an OpenURL to a market: address and then quit.
		PLMsgBoxManager.Instance.Show("ERR_INVALID_VERSION", PLMsgBox.MsgBoxType.OK);
		Assert.True(TGWWW.Instance.AuthKeyFailed);
		Assert.Contains("Application.OpenURL market://", Game.Capture(() => Game.Run("click Yes_Window")));
		Assert.True(Engine.QuitRequested);

		// A hack check closes the game by itself five seconds later, whether or not a button is pressed.
		foreach (bool press in new[] { false, true })
		{
			// The check runs once without and once with the button press; in both cases the game
			// must not have quit yet.
			Game.Boot(Game.NewDevice());
			PLMsgBoxManager.Instance.Show("ERR_CHECK_HACK", PLMsgBox.MsgBoxType.OK);
			Assert.True(TGWWW.Instance.AuthKeyFailed);
			if (press)
				Game.Run("click Yes_Window");
			Assert.False(Engine.QuitRequested);
			// At timeScale 20, the five game seconds pass in about 5 / 20 = 0.25 real seconds for
			// Until.
			Time.timeScale = 20.0f;
			Game.Until(() => Engine.QuitRequested);
		}
	}

	[Fact]
	public void TheEnemyCampPulsesAndHasItsPowerPlusHPBonusAndEachClickHitsWithTheAttackBonus()
	{
		Game.NewPlayer("Hitter");
		PLArtifact.Instance.ArtifactLevel[5] = 1;
		// The target is level 3. Among 30 buildings and 10 artifacts only b2 and a5 are at level
		// 1, all others 0, and the player's own artifact slot 5 is at level 1 too.
		PLData.Instance.BattleTarget = "{\"id\":1,\"level\":3,\"name\":\"Foe\"}";
		PLData.Instance.BattleTargetBuilding = "{" + string.Join(",", Numbered("b", 30, 2)) + "}";
		PLData.Instance.BattleTargetArtifact = "{" + string.Join(",", Numbered("a", 10, 5)) + "}";
		SceneManager.LoadScene("Battle");
		Game.Until(() => Game.Scene == "Battle");
		Host.Frame();

		// The shown camp is the enemy's (level 3: Elec_01); it pulses from its own size.
		Transform camp = Game.Find("Elec_01").transform;
		float largest = 0.0f;
		Game.Run("send PLBattleMain PlayBaseCamp");
		// The scale is sampled every frame for 0.4 real seconds to catch the peak. It must rise
		// above 1.26 during the pulse and end back at 1.25.
		for (System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 0.4;)
		{
			largest = Math.Max(largest, camp.localScale.x);
			Host.Frame();
		}
		Assert.True(largest > 1.26f);
		Assert.Equal(1.25f, camp.localScale.x, 3);

		Game.Run("click Attack_Button");
		Game.Until(() => Game.Label("LabelBattleCount") == "1");
		Game.Until(() => Game.Label("LabelBattleCount") == "");
		Game.Run("click UIRoot");
		// Power: a level-1 plant (10) and a level-3 hand (40) times HandPower 10; HP half as much
		// again; the hit: a level-1 hand times HandPower over AttackPowerDiv, half as much again.
		Assert.Equal("410", PLUtil.GetChild(Game.Find("EnemyNameBar").transform, "Label").GetComponent<UILabel>().text);
		// HP is 410 × 1.5 = 615, so one click of 15 leaves a fill of 600 / 615 ≈ 0.9756, compared
		// to four decimals.
		Assert.Equal((615.0f - 15.0f) / 615.0f, Game.Find("EnemyHP").GetComponent<UISprite>().fillAmount, 4);
	}

	/// <summary>
	/// Yields JSON members for keys Prefix1 to PrefixCount, each 0 except the one at InLevelOne,
	/// which is 1. For example, ("b", 3, 2) gives "b1":0, "b2":1 and "b3":0, which the caller joins
	/// into an object.
	/// </summary>
	static IEnumerable<string> Numbered(string InPrefix, int InCount, int InLevelOne)
	{
		for (int i = 1; i <= InCount; ++i)
			yield return "\"" + InPrefix + i + "\":" + (i == InLevelOne ? 1 : 0);
	}

	[Fact]
	public void TGWWWAnswersRepliesServerErrorsAndTransportFailures()
	{
		Game.Boot(Game.NewDevice());
		List<KeyValuePair<bool, JsonData>> answers = new List<KeyValuePair<bool, JsonData>>();
		TGWWW.OnResponseDelegate answer = (Success, Recv) => answers.Add(new KeyValuePair<bool, JsonData>(Success, Recv));

		// A guest check for an unknown id succeeds, with accounts arriving as the text [].
		TGWWW.Instance.RequestHttp(new TGPacketCheckUser(PLLoginUI.LoginType.Guest, "nobody"), answer, false);
		Game.Until(() => answers.Count == 1);
		Assert.True(answers[0].Key);
		Assert.Equal("[]", (string)answers[0].Value["accounts"]);

		// A rejected login calls back with false and the server's error text. The error is also
		// shown in a message box whose Yes does not quit.
		TGWWW.Instance.RequestHttp(new TGPacketLogin("bad", "bad"), answer, false);
		Game.Until(() => answers.Count == 2);
		Assert.False(answers[1].Key);
		Assert.Equal("ERR_INVALID_AUTHKEY", (string)answers[1].Value["error"]);
		Assert.Equal("ERR_INVALID_AUTHKEY", Game.Label("Question_Text"));
		Game.Run("click Yes_Window");
		Assert.False(Engine.QuitRequested);

		// Requests go to a port from Game.FreePort, where the connection must fail. The loading
		// circle appears while waiting, and the callback gets false and null. Once the callback
		// has run, the circle is gone and ERR_CANT_CONNECT_SERVER is shown.
		TGWWW.Instance.LocalURL = "http://127.0.0.1:" + Game.FreePort() + "/";
		TGWWW.Instance.RequestHttp(new TGPacketSearchTarget(), answer);
		Assert.NotNull(Game.Find("Loading_Circle(Clone)"));
		Game.Until(() => answers.Count == 3);
		Assert.False(answers[2].Key);
		Assert.Null(answers[2].Value);
		Game.Run("wait 0.1");
		Assert.Null(Game.Find("Loading_Circle(Clone)"));
		Assert.Equal("ERR_CANT_CONNECT_SERVER", Game.Label("Question_Text"));

		// After another failed request, 0.3 s and Yes must add no callback, and the Yes on the
		// connection error quits the game.
		TGWWW.Instance.RequestHttp(new TGPacketSearchTarget(), answer);
		Game.Run("wait 0.3", "click Yes_Window");
		Assert.Equal(3, answers.Count);
		Assert.True(Engine.QuitRequested);
	}
}
