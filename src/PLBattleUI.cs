/*
 * Runs the PvP battle screen. Start reads the target's JSON strings from PLData, works out the
 * enemy's HP and the player's damage per tap, and Update then redraws every label each frame. The
 * attack buttons send a start request, and on success BattleProcedure runs a countdown and a
 * ten-second window in which taps (or AutoClicking) take AttackPower off EnemyHP. It then reports
 * the result and waits for OnResponseEndBattle to fill Result before ShowResult copies the new
 * values into PLData and plays the result window. The search and research buttons fetch a new
 * target and reload the Battle scene with it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine.SceneManagement;

public class PLBattleUI : MonoBehaviour
{
    /// <summary>
    /// Holds whichever instance last ran Awake, through a WeakReference so the static field does
    /// not keep the object alive.
    /// </summary>
    protected static System.WeakReference s_Instance = new System.WeakReference(null);

    private GameObject CenterRoot;			// Effect will spawn in this
	private GameObject GainPrefab;          // Effect prefab
    private UITexture FadeUp;
    private UITexture FadeDown;
    private UILabel LabelCount;             // 시작 카운트 다운

    private GameObject MyGroup;             // My name bar 전체
    private UILabel LabelMyLevel;           // My level
    private UILabel LabelMyName;            // My name
    private UILabel LabelMyBattle;          // My battle power
    private UISprite SprMyHP;               // My time

    private GameObject EnemyGroup;          // enemy nmae bar 전체
    private UILabel LabelEnemyLevel;        // enemy level
    private UILabel LabelEnemyName;         // enemy name
    private UILabel LabelEnemyBattle;       // enemy battle power
    private UISprite SprEnemyHP;            // enemy HP

    /// <summary>
    /// Remaining enemy HP. Start sets it from GetEnemyHP, and each OnClick lowers it by
    /// AttackPower. The battle counts as won when it is zero or below when the window closes.
    /// </summary>
    private double EnemyHP = double.MaxValue;     // 상대방 행성을 파괴하는데 필요한 수치
    /// <summary>
    /// Seconds left on the player's bar. Update lowers it only while OnBattle is true, and
    /// RefreshUI shows BattleTime / 10 as the fill of SprMyHP.
    /// </summary>
    private float BattleTime = 10.0f;

    private UILabel LabelCristal;           // 크리스탈
    private UILabel LabelBattleCount;
    private GameObject ExplosionEffect;     // 폭발하는 이펙트
    private GameObject TouchObject;         // 터치지점에 나타나는 이펙트

    /// <summary>
    /// True only during the ten-second attack window. OnClick ignores taps at any other time.
    /// </summary>
    private bool OnBattle = false;              // 배틀중인지 유무
    /// <summary>
    /// Set when the countdown starts. Until then RefreshUI shows the enemy's level and power as
    /// "???".
    /// </summary>
    private bool OnStartBattle = false;
    private double AttackPower = 0;             // 공격력  기존의 값에 아티펙트를 곱해준다.
    private bool IsAuto = false;              // Auto가 시작인지.
    private long TargetID = 0;                 // Enemy Server ID
    public float UpTime = 1.0f;                 // GainUp 에 걸리는 시간
    public float Height = 100.0f;               // GainUp 올라가는 높이        
    /// <summary>
    /// BattleProcedure clears this before the end-battle request and waits until
    /// OnResponseEndBattle sets it, after Result, ResultRank and AddResource are filled.
    /// </summary>
    private bool IsGetResult = false;
    private JsonData Result;
    private int ResultRank = 0;
    private double AddResource = 0;
    /// <summary>
    /// Stops a second start-battle request from being sent while one is pending.
    /// OnResponseStartBattle clears it whatever the outcome.
    /// </summary>
    private bool IsRequestStartBattle = false;

    /// <summary>
    /// Caches child widgets found by name and wires up the buttons. The names passed to GetChild
    /// must match the prefab hierarchy. Start and RefreshUI rely on every field set here.
    /// </summary>
    private void Awake()
    {
        s_Instance.Target = this;

        CenterRoot = PLUtil.GetChild(PLUtil.GetChild(transform, "PanelCenter").transform, "Widget");
		GainPrefab = Resources.Load("Effects/LabelGain") as GameObject;
        ExplosionEffect = Resources.Load("Effects/PlanetExplosion_00") as GameObject;
        FadeUp = PLUtil.GetChild(transform, "FadeUp").GetComponent<UITexture>();
        FadeDown = PLUtil.GetChild(transform, "FadeDown").GetComponent<UITexture>();
        // Both panels start active so the scene opens covered. FadeIn later slides them off
        // screen.
        FadeUp.gameObject.SetActive(true);
        FadeDown.gameObject.SetActive(true);

        LabelCount = PLUtil.GetChild(transform, "LabelBattleCount").GetComponent<UILabel>();
        LabelCount.text = string.Empty;

        MyGroup = PLUtil.GetChild(transform, "MyNameBar");
        LabelMyLevel = PLUtil.GetChild(MyGroup.transform, "Level").GetComponent<UILabel>();
        LabelMyName = PLUtil.GetChild(MyGroup.transform, "Name").GetComponent<UILabel>();
        LabelMyBattle = PLUtil.GetChild(MyGroup.transform, "Label").GetComponent<UILabel>();
        SprMyHP = PLUtil.GetChild(transform, "MyHP").GetComponent<UISprite>();

        EnemyGroup = PLUtil.GetChild(transform, "EnemyNameBar");
        LabelEnemyLevel = PLUtil.GetChild(EnemyGroup.transform, "Level").GetComponent<UILabel>();
        LabelEnemyName = PLUtil.GetChild(EnemyGroup.transform, "Name").GetComponent<UILabel>();
        LabelEnemyBattle = PLUtil.GetChild(EnemyGroup.transform, "Label").GetComponent<UILabel>();
        SprEnemyHP = PLUtil.GetChild(transform, "EnemyHP").GetComponent<UISprite>();

        LabelCristal = PLUtil.GetChild(transform, "NumCristal").GetComponent<UILabel>();

        // Handlers are bound by method name string, so renaming OnExit, OnAttack or the other
        // targets also needs these strings to change.
        PLUtil.GetChild(transform, "CancelButton").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnExit"));
        PLUtil.GetChild(transform, "Attack_Button").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnAttack"));
        PLUtil.GetChild(transform, "AutoAttack_Button").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnAutoAttack"));
        PLUtil.GetChild(transform, "Research_Button").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnResearch"));
        PLUtil.GetChild(transform, "Search_Button").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnNextSearch"));
        // This is the label inside the search button. RefreshUI writes the battle count and the
        // refill timer here.
        LabelBattleCount = PLUtil.GetChild(PLUtil.GetChild(transform, "Search_Button").transform, "Label").GetComponent<UILabel>();
        PLUtil.GetChild(transform, "Main_Button").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnGoMain"));
    }

    /// <summary>
    /// Enemy power is the total building product that PLBuilding returns for the counts b1..bN (N =
    /// PLUtil.BuildingMax), plus the base-camp product for the enemy's level multiplied by
    /// HandPower.
    /// </summary>
    private double GetEnemyPower(JsonData InData, JsonData InBuildingData)
    {
        // Every call records the target's server id as a side effect. The end-battle request sends
        // whatever id was stored last.
        TargetID = (long)InData["id"];
        long Level = (long)InData["level"];

        List<int> Count = new List<int>();
        for(int i = 0; i < PLUtil.BuildingMax; i++)
        {
            // Keys run from "b1" upward, so list index i holds the count for building i + 1.
            Count.Add((int)InBuildingData["b" + (i + 1).ToString()]);
        }

        double BuildingPower = PLBuilding.Instance.GetTotalProduct(Count);

        // The product is stored as a string and parsed to double. Levelups is indexed by level
        // minus one, so level 1 reads entry 0 and the level must be at least 1.
        double Power = double.Parse(TGBasecampTable.Instance.m_BaseTables[0].Levelups[(int)Level - 1].Product);

        return BuildingPower + Power * TGPlanetconstTable.Instance.MainConsts.HandPower;
    }

    /// <summary>
    /// Sums EffectValue over every PvPHPPlus artifact the target owns, using the entry for its
    /// level. Counts come from "a1".."aN" and are matched to the artifact table by position. For
    /// example, an artifact at table index 2 at level 3 adds Levelups[2].EffectValue.
    /// </summary>
    public float GetHPBonus(JsonData InArtifactData)
    {
        float Result = 0;

        List<int> ArtCount = new List<int>();
        for(int i = 0; i < PLUtil.ArtifactMax; i++)
        {
            ArtCount.Add((int)InArtifactData["a"+(i+1).ToString()]);
        }

        for(int i = 0; i < TGArtifactTable.Instance.m_Artifacts.Count; i++)
        {
            if(TGArtifactTable.Instance.m_Artifacts[i].Effect == Enums.ArtifactEffect.PvPHPPlus)
            {
                // A level of 0 means the artifact is not owned. It is skipped, which also avoids
                // reading Levelups at index -1.
                if(ArtCount[i]==0)
                    continue;

                Result += TGArtifactTable.Instance.m_Artifacts[i].Levelups[ArtCount[i] - 1].EffectValue;
            }
        }

        return Result;
    }

    private double GetEnemyHP(JsonData InData, JsonData InBuildingData, JsonData InArtifactData)
    {
        // HP is power × (1 + bonus). For example, power 1000 with bonus 0.2 gives 1000 + 200 =
        // 1200.
        double HP = GetEnemyPower(InData, InBuildingData) + GetEnemyPower(InData, InBuildingData) * GetHPBonus(InArtifactData);
        return HP;
    }

    private double GetAttackPower(double InEnemyPower)
    {
        // Combines the player's touch power (AutoTouch plus HandTouch × HandPower) and divides it
        // by AttackPowerDiv. For example, AutoTouch 50, HandTouch 10, HandPower 5 and a divisor of
        // 4 give (50 + 50) / 4 = 25 per tap.
        return (PLData.Instance.AutoTouch + PLData.Instance.HandTouch * TGPlanetconstTable.Instance.MainConsts.HandPower)/
            (TGPlanetconstTable.Instance.MainConsts.AttackPowerDiv);
    }

    /// <summary>
    /// Parses the target data once, fixes EnemyHP and AttackPower for the whole battle, starts the
    /// fade, draws the first frame, and enables the paid buttons by the current crystal count.
    /// </summary>
    private void Start()
    {
        JsonData EnemyData = JsonMapper.ToObject(PLData.Instance.BattleTarget);
        JsonData EnemyBuildingData = JsonMapper.ToObject(PLData.Instance.BattleTargetBuilding);
        JsonData EnemyArtifactData = JsonMapper.ToObject(PLData.Instance.BattleTargetArtifact);
        EnemyHP = GetEnemyHP(EnemyData,EnemyBuildingData,EnemyArtifactData);
        // Applies the artifact attack bonus the same way as the HP bonus. For example, a base of
        // 25 with bonus 0.5 gives 25 + 12.5 = 37.5.
        AttackPower = GetAttackPower(GetEnemyPower(EnemyData,EnemyBuildingData))
            + GetAttackPower(GetEnemyPower(EnemyData,EnemyBuildingData))*PLArtifact.Instance.GetAttackBonus();


        StartCoroutine(FadeIn());
        RefreshUI();       

        // Each paid button is enabled only when the crystals cover its price. This is checked only
        // here, not after later crystal changes.
        if(PLData.Instance.PlanetCristal<TGPlanetconstTable.Instance.MainConsts.Battle.AutoPrice)
        {
            PLUtil.GetChild(transform, "AutoAttack_Button").GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            PLUtil.GetChild(transform, "AutoAttack_Button").GetComponent<UIButton>().isEnabled = true;
        }

        if(PLData.Instance.PlanetCristal < TGPlanetconstTable.Instance.MainConsts.Battle.ResearchPrice)
        {
            PLUtil.GetChild(transform, "Research_Button").GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            PLUtil.GetChild(transform, "Research_Button").GetComponent<UIButton>().isEnabled = true;
        }

        PLAudioManager.Instance.PlayBGM("PvPMainBGM_Strong");
    }

    /// <summary>
    /// Waits half a second, then over one second tweens the two cover panels to ±2000 so they clear
    /// the screen.
    /// </summary>
    IEnumerator FadeIn()
    {
        yield return new WaitForSeconds(0.5f);
        TweenPosition.Begin(FadeUp.gameObject, 1.0f, new Vector3(0, 2000));
        TweenPosition.Begin(FadeDown.gameObject, 1.0f, new Vector3(0, -2000));
    }

    /// <summary>
    /// Tweens the cover panels back to ±512 to close the screen. Callers that start it as a
    /// separate coroutine do not wait on its yield, which is why LoadBattleScene waits on its own.
    /// </summary>
    IEnumerator FadeOut(float InTime)
    {
        TweenPosition.Begin(FadeUp.gameObject, InTime, new Vector3(0, 512));
        TweenPosition.Begin(FadeDown.gameObject, InTime, new Vector3(0, -512));
        yield return new WaitForSeconds(InTime);
    }

    private void Update()
    {
        // The bar runs on frame time only during the attack window. It is independent of the
        // window's own timer in BattleProcedure.
        if(OnBattle)
            BattleTime -= Time.deltaTime;

        RefreshUI();
    }

    /// <summary>
    /// Rewrites every widget on each call. The three target JSON strings are parsed again and enemy
    /// power and full HP are recomputed each time, which also rewrites TargetID.
    /// </summary>
    private void RefreshUI()
    {
        LabelMyLevel.text = "Lv."+PLData.Instance.PlanetLevel.ToString("n0");
        LabelMyName.text = PLData.Instance.UserName;
        LabelMyBattle.text = PLUtil.GetABCString(PLData.Instance.AutoTouch + PLData.Instance.HandTouch * TGPlanetconstTable.Instance.MainConsts.HandPower);
        // The fill runs from 1 to 0 as BattleTime falls from 10 to 0.
        SprMyHP.fillAmount = BattleTime / 10.0f;

        JsonData EnemyData = JsonMapper.ToObject(PLData.Instance.BattleTarget);
        JsonData EnemyBuildingData = JsonMapper.ToObject(PLData.Instance.BattleTargetBuilding);
        JsonData EnemyArtifactData = JsonMapper.ToObject(PLData.Instance.BattleTargetArtifact);

        string EnemyName = (string)EnemyData["name"];
        long Level = (long)EnemyData["level"];
        double EnemyPower = GetEnemyPower(EnemyData, EnemyBuildingData);

        // Level and power stay hidden until BattleProcedure sets OnStartBattle.
        if(OnStartBattle)
        {
            LabelEnemyLevel.text = "Lv." + Level.ToString("n0");
        }
        else
        {
            LabelEnemyLevel.text = "Lv.???";
        }

        LabelEnemyName.text = EnemyName;
        
        if(OnStartBattle)
        {
            LabelEnemyBattle.text = PLUtil.GetABCString(EnemyPower);
        }
        else
        {
            LabelEnemyBattle.text = "???";
        }
              
        // Full HP is recomputed from the same data Start used, so the bar starts at 1 and shrinks
        // as taps land.
        SprEnemyHP.fillAmount = (float)((EnemyHP)/(GetEnemyHP(EnemyData,EnemyBuildingData,EnemyArtifactData)));

        LabelCristal.text = PLData.Instance.PlanetCristal.ToString("n0");

        int RemainTimeInt = 0;
        // The refill timer is shown only while the count is below the maximum. For example, with
        // Update = 10 minutes (600 s) and 1250 s since BattleUpdateTime, UpdateCount is 2,
        // LeastSeconds is 50 and RemainTimeInt is 550, shown as "(09:10)".
        if(PLData.Instance.BattleCount != TGPlanetconstTable.Instance.MainConsts.Battle.Max)
        {
            System.DateTime NowTime = DateTime.Now;
            TimeSpan Diff = NowTime - PLData.Instance.BattleUpdateTime;
            int UpdateCount = (int)(Diff.TotalSeconds / (60 * TGPlanetconstTable.Instance.MainConsts.Battle.Update));
            int LeastSeconds = (int)Diff.TotalSeconds - UpdateCount * (60 * TGPlanetconstTable.Instance.MainConsts.Battle.Update);
            RemainTimeInt = 60 * TGPlanetconstTable.Instance.MainConsts.Battle.Update - LeastSeconds;
            LabelBattleCount.text = PLData.Instance.BattleCount.ToString()+"/"+TGPlanetconstTable.Instance.MainConsts.Battle.Max+" ("+ (RemainTimeInt/60).ToString("00")+":"+ (RemainTimeInt % 60).ToString("00") + ")";
        }
        else
        {
            LabelBattleCount.text = PLData.Instance.BattleCount.ToString() + "/" + TGPlanetconstTable.Instance.MainConsts.Battle.Max;            
        }
    }

    /// <summary>
    /// Calls OnClick every 0.1 s until about ten seconds of waits have passed (around 100 taps) or
    /// EnemyHP reaches zero. It must start after OnBattle is true, or OnClick drops the taps.
    /// </summary>
    IEnumerator AutoClicking()
    {
        float AccumTime = 0.0f;

        while(AccumTime<10.0f)
        {
            if(EnemyHP<=0)
                break;

            OnClick();
            yield return new WaitForSeconds(0.1f);
            AccumTime += 0.1f;
        }
    }

	/// <summary>
	/// Hides the cancel button and the bottom panel so no search can start mid-battle, then shows a
	/// 3-2-1 countdown at one second per step. Next it opens the attack window, decides the result,
	/// pauses, reports to the server and shows the result window once the reply arrives.
	/// </summary>
	IEnumerator BattleProcedure()
	{
        PLUtil.GetChild(transform, "CancelButton").SetActive(false);
        PLUtil.GetChild(transform, "PanelBottom").SetActive(false);

        OnStartBattle = true;

        int Value = 3;
        while(Value>0)
		{
            LabelCount.text = Value.ToString();
            PLAudioManager.Instance.PlayAudioClip("PvPCount");
            yield return new WaitForSeconds(1);
            Value--;
		}
        LabelCount.text = string.Empty;

        // Battle Start
        OnBattle = true;

        if(IsAuto)
        {
            StartCoroutine(AutoClicking());
        }

        float AccumTime = 0f;       
       
        // The window is measured by adding up deltaTime each frame and ends early on a kill.
        while(AccumTime < 10.0f)
        {
            if(EnemyHP <= 0)
                break;

			yield return new WaitForEndOfFrame();
            AccumTime += Time.deltaTime;
        }

        OnBattle = false;

        // get result
        bool IsWin = false;

        // Win or loss depends only on EnemyHP at the moment the window closes.
        if (EnemyHP <= 0)
        {
            IsWin = true;
        }

        if(IsWin)
        {
            // The explosion is created at the world origin with no parent.
            TouchObject = GameObject.Instantiate(ExplosionEffect) as GameObject;
            TouchObject.transform.localPosition = Vector3.zero;
            TouchObject.transform.localScale = Vector3.one;

            // This sound loop never ends by itself. It stops only when this behaviour is
            // destroyed, for example on a scene load.
            StartCoroutine(PlayExplosionSound());
        }

        yield return new WaitForSeconds(2.0f);

        IsGetResult = false;
        TGWWW.Instance.RequestHttp(new TGPacketEndBattle(TargetID, IsWin), OnResponseEndBattle, false);

        // OnResponseEndBattle sets the flag on success. On failure it loads Main instead, which
        // replaces this scene.
        while(IsGetResult == false)
        {
            yield return new WaitForEndOfFrame();
        }

        PLUtil.GetChild(transform, "Result_Window").SetActive(true);
        StartCoroutine(ShowResult(IsWin));
    }

    IEnumerator PlayExplosionSound()
    {
        while(true)
        {
            // The integer Range excludes its upper bound, so this picks SmallExplosion_00 or
            // SmallExplosion_01, with a random gap of 0.2–0.5 s between them.
            int Rand = UnityEngine.Random.Range(0, 2);
            PLAudioManager.Instance.PlayAudioClip("SmallExplosion_"+Rand.ToString("00"));

            float RandTime = UnityEngine.Random.Range(0.2f, 0.5f);
            yield return new WaitForSeconds(RandTime);
        }        
    }

    /// <summary>
    /// Shows the result window from the server data. The star and rating gains are computed against
    /// the old PLData values before those values are overwritten. The rank text, the tier badge and
    /// the new-record mark follow.
    /// </summary>
    IEnumerator ShowResult(bool InIsWin)
    {
        // This order is required. For example, a local rating of 1200 and a server rating of 1230
        // give +30, but only before the line that copies the server rating into PLData.Rating.
        int AddRating = (int)Result["rating"] - PLData.Instance.Rating;
        long AddStar = (long)Result["star"] - PLData.Instance.PlanetStar;

        PLData.Instance.Rating = (int)Result["rating"];
        PLData.Instance.Win = (int)Result["win"];
        PLData.Instance.Lose = (int)Result["lose"];
        PLData.Instance.WeeklyWin = (int)Result["weekly_win"];
        PLData.Instance.WeeklyLose = (int)Result["weekly_lose"];
        PLData.Instance.PlanetStar = (long)Result["star"];
        // ResultRank 0 means the server sent no rank.
        if (ResultRank == 0)
        {
            PLUtil.GetChild(transform, "LabelRank").GetComponent<UILabel>().text = Localization.Get("UI_NoRank");
        }
        else
        {
            PLUtil.GetChild(transform, "LabelRank").GetComponent<UILabel>().text = Localization.Get("UI_CurrentRank") + " " + ResultRank.ToString("n0");
        }
       
        if (InIsWin)
        {
            PLUtil.GetChild(transform, "Win_Lose").GetComponent<UISprite>().spriteName = "Planet_PvP_Win";
        }
        else
        {
            PLUtil.GetChild(transform, "Win_Lose").GetComponent<UISprite>().spriteName = "Planet_PvP_Lose";
        }

        PLUtil.GetChild(transform, "LabelAddStar").GetComponent<UILabel>().text = "+" + AddStar.ToString("n0");
        PLUtil.GetChild(transform, "LabelAddResource").GetComponent<UILabel>().text = "+" + PLUtil.GetABCString(AddResource);
        // A plus sign is added only for zero or positive gains. Negative values already carry
        // their own minus sign.
        if (AddRating >= 0)
            PLUtil.GetChild(transform, "Label (1)").GetComponent<UILabel>().text = Localization.Get("UI_PvPPoint") +" +"+AddRating.ToString();
        else
            PLUtil.GetChild(transform, "Label (1)").GetComponent<UILabel>().text = Localization.Get("UI_PvPPoint") + " " + AddRating.ToString();

        // Each tier sets the badge sprite "Rank_<tier>", that tier's entry in RatingString, and
        // the rating value. A rank outside these cases leaves the widgets as they were.
        switch (PLSceneManager.Instance.GetRank(PLData.Instance.Rating))
        {
            case PLSceneManager.RankRating.Bronze:
                PLUtil.GetChild(transform, "RankMark").GetComponent<UISprite>().spriteName = "Rank_Bronze";
                PLUtil.GetChild(transform, "RankText").GetComponent<UILabel>().text = PLSceneManager.Instance.RatingString[(int)PLSceneManager.RankRating.Bronze];
                PLUtil.GetChild(transform, "RankPoint").GetComponent<UILabel>().text = PLData.Instance.Rating.ToString("n0");
                break;
            case PLSceneManager.RankRating.Silver:
                PLUtil.GetChild(transform, "RankMark").GetComponent<UISprite>().spriteName = "Rank_Silver";
                PLUtil.GetChild(transform, "RankText").GetComponent<UILabel>().text = PLSceneManager.Instance.RatingString[(int)PLSceneManager.RankRating.Silver];
                PLUtil.GetChild(transform, "RankPoint").GetComponent<UILabel>().text = PLData.Instance.Rating.ToString("n0");
                break;
            case PLSceneManager.RankRating.Gold:
                PLUtil.GetChild(transform, "RankMark").GetComponent<UISprite>().spriteName = "Rank_Gold";
                PLUtil.GetChild(transform, "RankText").GetComponent<UILabel>().text = PLSceneManager.Instance.RatingString[(int)PLSceneManager.RankRating.Gold];
                PLUtil.GetChild(transform, "RankPoint").GetComponent<UILabel>().text = PLData.Instance.Rating.ToString("n0");
                break;
            case PLSceneManager.RankRating.Platinum:
                PLUtil.GetChild(transform, "RankMark").GetComponent<UISprite>().spriteName = "Rank_Platinum";
                PLUtil.GetChild(transform, "RankText").GetComponent<UILabel>().text = PLSceneManager.Instance.RatingString[(int)PLSceneManager.RankRating.Platinum];
                PLUtil.GetChild(transform, "RankPoint").GetComponent<UILabel>().text = PLData.Instance.Rating.ToString("n0");
                break;
            case PLSceneManager.RankRating.Diamond:
                PLUtil.GetChild(transform, "RankMark").GetComponent<UISprite>().spriteName = "Rank_Diamond";
                PLUtil.GetChild(transform, "RankText").GetComponent<UILabel>().text = PLSceneManager.Instance.RatingString[(int)PLSceneManager.RankRating.Diamond];
                PLUtil.GetChild(transform, "RankPoint").GetComponent<UILabel>().text = PLData.Instance.Rating.ToString("n0");
                break;
            case PLSceneManager.RankRating.Challenger:
                PLUtil.GetChild(transform, "RankMark").GetComponent<UISprite>().spriteName = "Rank_Challenger";
                PLUtil.GetChild(transform, "RankText").GetComponent<UILabel>().text = PLSceneManager.Instance.RatingString[(int)PLSceneManager.RankRating.Challenger];
                PLUtil.GetChild(transform, "RankPoint").GetComponent<UILabel>().text = PLData.Instance.Rating.ToString("n0");
                break;
            case PLSceneManager.RankRating.Master:
                PLUtil.GetChild(transform, "RankMark").GetComponent<UISprite>().spriteName = "Rank_Master";
                PLUtil.GetChild(transform, "RankText").GetComponent<UILabel>().text = PLSceneManager.Instance.RatingString[(int)PLSceneManager.RankRating.Master];
                PLUtil.GetChild(transform, "RankPoint").GetComponent<UILabel>().text = PLData.Instance.Rating.ToString("n0");
                break;
        }

        bool IsNewRecord = false;
        // A new record is reached only when the server's best_rating is above the stored one. The
        // mark is shown, the stored value is updated, and two sounds play half a second apart
        // after the window animation starts.
        if (PLData.Instance.BestRating < (int)Result["best_rating"])
        {
            PLUtil.GetChild(transform, "NewRecord_Mark").SetActive(true);
            PLData.Instance.BestRating = (int)Result["best_rating"];
            IsNewRecord = true;
        }
        else
        {
            PLUtil.GetChild(transform, "NewRecord_Mark").SetActive(false);
        }

        PLUtil.GetChild(transform, "Result_Window").GetComponent<Animator>().Play(0);

        if (IsNewRecord)
        {
            yield return new WaitForSeconds(0.5f);
            PLAudioManager.Instance.PlayAudioClip("NewRecord_Fly");
            yield return new WaitForSeconds(0.5f);
            PLAudioManager.Instance.PlayAudioClip("NewRecord_Appear");
        }
    }

    /// <summary>
    /// On success, userData arrives as a JSON string that is parsed again. A null rank becomes 0,
    /// and any other rank is stored plus one, so a server rank of 0 shows as 1. The resource gain
    /// is parsed from its string form and added to PlanetRes. Any failure, or a reply without
    /// userData, goes back to Main.
    /// </summary>
    private void OnResponseEndBattle(bool Success, JsonData Recv)
    {
        if(Success && Recv.ContainsKey("userData"))
        {
            Result = JsonMapper.ToObject((string)Recv["userData"]);
            if (Recv["rank"] == null)
                ResultRank = 0;
            else
                ResultRank = (int)Recv["rank"] + 1;

            AddResource = Double.Parse(Recv["addResource"].ToString());
            PLData.Instance.PlanetRes += AddResource;

            // This is set after the other fields, so ShowResult finds Result, ResultRank and
            // AddResource already filled.
            IsGetResult = true;
        }
        else
        {
            OnGoMain();
        }
    }    

	private void OnExit()
	{
        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// Starts a manual battle. The pending-request flag makes repeated taps send only one request.
    /// </summary>
    void OnAttack()
    {
        if(IsRequestStartBattle == true)
            return;

        IsRequestStartBattle = true;

        IsAuto = false;
        TGWWW.Instance.RequestHttp(new TGPacketStartBattle(IsAuto), OnResponseStartBattle, false);
    }

    /// <summary>
    /// The flag is cleared first so a failed reply allows another try. Only a successful reply with
    /// userData updates the crystals and starts BattleProcedure.
    /// </summary>
    void OnResponseStartBattle(bool Success, JsonData Recv)
    {
        IsRequestStartBattle = false;

        if(Success && Recv.ContainsKey("userData"))
        {
            JsonData UserData = JsonMapper.ToObject((string)Recv["userData"]);

            PLData.Instance.PlanetCristal = (int)UserData["stone"];

            StartCoroutine(BattleProcedure());
        }
    }

    /// <summary>
    /// Same request as OnAttack but with IsAuto true, which makes BattleProcedure start
    /// AutoClicking.
    /// </summary>
    void OnAutoAttack()
    {
        if(IsRequestStartBattle == true)
            return;

        IsAuto = true;

        IsRequestStartBattle = true;
        TGWWW.Instance.RequestHttp(new TGPacketStartBattle(IsAuto), OnResponseStartBattle, false);
    }

    /// <summary>
    /// Covers the screen for half a second, stores the new target strings in PLData and reloads
    /// Battle. The new scene's Start reads these strings.
    /// </summary>
    IEnumerator LoadBattleScene(string InTarget, string InTargetBuilding, string InTargetArtifact)
    {
        StartCoroutine(FadeOut(0.5f));
        yield return new WaitForSeconds(0.5f);

        PLData.Instance.BattleTarget = InTarget;
        PLData.Instance.BattleTargetBuilding = InTargetBuilding;
        PLData.Instance.BattleTargetArtifact = InTargetArtifact;

        SceneManager.LoadScene("Battle");
    }

    /// <summary>
    /// Updates the crystals, the server battle count and the refill start time from userData, then
    /// loads the returned target if one was sent. A failed reply is ignored and the screen stays.
    /// </summary>
    void OnResponseResearchTarget(bool Success, JsonData Recv)
    {
        if(Success == true)
        {
            if(Recv.ContainsKey("userData"))
            {
                JsonData UserData = JsonMapper.ToObject((string)Recv["userData"]);

                PLData.Instance.PlanetCristal = (int)UserData["stone"];
                PLData.Instance.ServerBattleCount = (int)UserData["battle"];
                // BattleUpdateTime is the start point of the refill timer in RefreshUI.
                PLData.Instance.BattleUpdateTime = DateTime.Parse((string)UserData["update_time"]);
            }

            if(Recv.ContainsKey("target"))
            {
                StartCoroutine(LoadBattleScene((string)Recv["target"], (string)Recv["targetBuilding"], (string)Recv["targetArtifact"]));
            }
        }
    }

    void OnResearch()
    {
        TGWWW.Instance.RequestHttp(new TGPacketResearchTarget(), OnResponseResearchTarget, true);
    }

    /// <summary>
    /// Handles the reply the same way as the research response, except that a failed request goes
    /// back to Main.
    /// </summary>
    void OnResponseSearchTarget(bool Success, JsonData Recv)
    {
        if(Success)
        {
            if(Recv.ContainsKey("userData"))
            {
                JsonData UserData = JsonMapper.ToObject((string)Recv["userData"]);
                PLData.Instance.PlanetCristal = (int)UserData["stone"];
                PLData.Instance.ServerBattleCount = (int)UserData["battle"];
                PLData.Instance.BattleUpdateTime = DateTime.Parse((string)UserData["update_time"]);
            }

            if(Recv.ContainsKey("target"))
            {
                StartCoroutine(LoadBattleScene((string)Recv["target"], (string)Recv["targetBuilding"], (string)Recv["targetArtifact"]));
            }
        }
        else
        {
            OnGoMain();
        }
    }

    void OnNextSearch()
    {
        TGWWW.Instance.RequestHttp(new TGPacketSearchTarget(), OnResponseSearchTarget, true);
    }

    void OnGoMain()
    {
        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// Each accepted tap lowers EnemyHP, floats a gain label over the planet, shakes the camera and
    /// plays one of Attack_00 to Attack_03.
    /// </summary>
    void OnClick()
    {
        if (OnBattle == false)
            return;

        EnemyHP -= AttackPower;
        StartCoroutine(PLUtil.ShowGainEffect(GainPrefab, CenterRoot, PLBattleMain.Instance.PlanetObject, PLBattleMain.Instance.MainCamera, AttackPower, UpTime, Height));

        PLCameraShake.Instance.StartCameraShake();

        int Rand = UnityEngine.Random.Range(0, 4);
        PLAudioManager.Instance.PlayAudioClip("Attack_"+Rand.ToString("00"));
    }

    /// <summary>
    /// Rotates the planet by 0.3 degrees per drag unit: vertical drag turns it about X, horizontal
    /// drag about negative Y. The new rotation is multiplied on the left, so it applies in the
    /// parent's frame.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        float Speed = 0.3f;
        PLBattleMain.Instance.PlanetObject.transform.localRotation = Quaternion.Euler(delta.y * Speed, -delta.x * Speed, 0) * PLBattleMain.Instance.PlanetObject.transform.localRotation;
    }

    /// <summary>
    /// Shows an OK/Cancel quit box. OK calls QuitOK, and Cancel has no handler.
    /// </summary>
    public void Escape()
    {
        PLMsgBoxManager.Instance.Show(Localization.Get("UI_Quit"), PLMsgBox.MsgBoxType.OKCancel, QuitOK, null);
    }

    private void QuitOK()
    {
        Application.Quit();
    }

    /// <summary>
    /// Returns the last instance to run Awake, or null if none ran or it has been collected.
    /// </summary>
    static public PLBattleUI Instance
    {
        get
        {
            return (PLBattleUI)s_Instance.Target;
        }
    }
}
