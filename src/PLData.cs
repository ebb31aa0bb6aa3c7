/*
 * Keeps the signed-in player's state while the game runs and keeps it up to date. Awake loads the
 * saved auth key and SID from PlayerPrefs. SetData fills the fields from the server's user JSON
 * and marks the player logged in. From then on, Update recomputes tap output and the battle count
 * every frame. Update also sends a save request each time the configured auto-save interval has
 * passed. CalcTouch and SaveData read building levels through PLBuilding, so that object must
 * exist before either is called.
 */
using UnityEngine;

public class PLData : MonoBehaviour
{
    public AnimationCurve AnimCurve;
    public AnimationCurve PopupCurve;

    /// <summary>
    /// Runtime-only fields: NonSerialized keeps them out of the scene data, and HideInInspector
    /// hides them in the editor.
    /// </summary>
    [System.NonSerialized][HideInInspector] public string  AuthKey;
    [System.NonSerialized][HideInInspector] public string  SID;
    [System.NonSerialized][HideInInspector] public long    Uid;
    [System.NonSerialized][HideInInspector] public string  UserName;
    /// <summary>
    /// Starts at 1 because CalcTouch indexes the level table at PlanetLevel - 1.
    /// </summary>
    [System.NonSerialized][HideInInspector] public long    PlanetLevel = 1;
    [System.NonSerialized][HideInInspector] public long    PlanetCristal;
    [System.NonSerialized][HideInInspector] public long    PlanetStar;
    [System.NonSerialized][HideInInspector] public double    PlanetRes;
    [System.NonSerialized][HideInInspector] public double  AutoTouch = 10;
    [System.NonSerialized][HideInInspector] public double  HandTouch = 10;
    [System.NonSerialized][HideInInspector] public int     BattleCount;
    /// <summary>
    /// Battle count last reported by the server; BattleCount is derived from it plus the time since
    /// BattleUpdateTime.
    /// </summary>
    [System.NonSerialized][HideInInspector] public int     ServerBattleCount;
    [System.NonSerialized][HideInInspector] public System.DateTime BattleUpdateTime;
    [System.NonSerialized][HideInInspector] public System.DateTime Ads1UpdateTime;
    [System.NonSerialized][HideInInspector] public System.DateTime Ads2UpdateTime;
    [System.NonSerialized][HideInInspector] public System.DateTime FacebookTime;
    [System.NonSerialized][HideInInspector] public int     BestRating;
    [System.NonSerialized][HideInInspector] public int     Rating;
    [System.NonSerialized][HideInInspector] public int     Win;
    [System.NonSerialized][HideInInspector] public int     Lose;
    [System.NonSerialized][HideInInspector] public int     WeeklyWin;
    [System.NonSerialized][HideInInspector] public int     WeeklyLose;
    [System.NonSerialized][HideInInspector] public int     Reward;
    [System.NonSerialized][HideInInspector] public string  BattleTarget;
    [System.NonSerialized][HideInInspector] public string  BattleTargetBuilding;
    [System.NonSerialized][HideInInspector] public string  BattleTargetArtifact;

    [System.NonSerialized][HideInInspector] public int Skill1Duration = 60;

    private System.DateTime LastSaveTime;
    private bool _IsLogin = false;
    public bool IsLogin { get { return _IsLogin; } }

    protected static System.WeakReference s_Instance = new System.WeakReference(null);

    // *******************
    // Unity Function
    // *******************
    private void Awake()
    {
        s_Instance.Target = this;

        // An empty string is the default when nothing is stored under the key.
        AuthKey = PlayerPrefs.GetString("AuthKey", string.Empty);
        SID = PlayerPrefs.GetString("SID", string.Empty);
    }

    private void Update()
    {
        // Nothing ticks until SetData has run, because the calculations below read fields that
        // SetData fills.
        if (!IsLogin) return;

        CalcTouch();
        CalcBattleCount();

        // LastSaveTime is set by SetData and SaveData, so this fires once per AutoSaveTime seconds
        // after login and after each save.
        if ((System.DateTime.Now - LastSaveTime).TotalSeconds > TGPlanetconstTable.Instance.MainConsts.Base.AutoSaveTime)
        {
            SaveData();
        }
    }

    // 유저 정보를 설정한다
    public void SetData(LitJson.JsonData InUserData)
    {
        // The timer starts here, so the first auto-save comes one full interval after login.
        LastSaveTime = System.DateTime.Now;
        Uid = (long)InUserData["id"];
        UserName = (string)InUserData["name"];
        PlanetLevel = (long)InUserData["level"];
        PlanetCristal = (long)InUserData["stone"];
        PlanetStar = (long)InUserData["star"];
        // Parsed from text so that the field reads the same whether the JSON holds it as an
        // integer or as a floating-point number.
        PlanetRes = double.Parse(InUserData["resource"].ToString());
        ServerBattleCount = (int)InUserData["battle"];
        BattleUpdateTime = System.DateTime.Parse((string)InUserData["update_time"]);
        Ads1UpdateTime = System.DateTime.Parse((string)InUserData["ads1_time"]);
        Ads2UpdateTime = System.DateTime.Parse((string)InUserData["ads2_time"]);
        FacebookTime = System.DateTime.Parse((string)InUserData["fb_time"]);
        Win = (int)InUserData["win"];
        Lose = (int)InUserData["lose"];
        WeeklyWin = (int)InUserData["weekly_win"];
        WeeklyLose = (int)InUserData["weekly_lose"];
        Reward = (int)InUserData["reward"];
        Rating = (int)InUserData["rating"];
        BestRating = (int)InUserData["best_rating"];

        // Runs once here as well, so the values are already right in the frame that login
        // completes, not only from the next Update.
        CalcTouch();

        _IsLogin = true;
    }

    private void CalcBattleCount()
    {
        System.DateTime curTime = System.DateTime.Now;
        System.TimeSpan ts = curTime - BattleUpdateTime;
        // Battle.Update is multiplied by 60 before the comparison with TotalSeconds, so it counts
        // minutes. With Update 10 and 25 minutes gone, 1500 s is over 600 s and Increase is 2.
        if (ts.TotalSeconds > 60 * TGPlanetconstTable.Instance.MainConsts.Battle.Update)
        {
            int Increase = (int)(ts.TotalSeconds / (60 * TGPlanetconstTable.Instance.MainConsts.Battle.Update));
            BattleCount = Increase + ServerBattleCount;
            // Only this branch is clamped to the range from 0 to Battle.Max; the else branch
            // copies the server value as it is.
            BattleCount = Mathf.Clamp(BattleCount, 0, TGPlanetconstTable.Instance.MainConsts.Battle.Max);
        }
        else
        {
            BattleCount = ServerBattleCount;
        }
    }

    public void CalcTouch()
    {
        AutoTouch = PLBuilding.Instance.GetTotalProduct(PLBuilding.Instance.GetBuildingLevels());
        // Row 0 of the base table, indexed by PlanetLevel - 1, so level 1 reads entry 0; the
        // product is stored as text and parsed.
        HandTouch = double.Parse(TGBasecampTable.Instance.m_BaseTables[0].Levelups[(int)(PlanetLevel - 1)].Product);
    }

    public void SaveData()
    {
        // The time is reset before sending, so Update does not send again every frame while the
        // request is pending.
        LastSaveTime = System.DateTime.Now;
        TGWWW.Instance.RequestHttp(
            new TGPacketSaveUser(PlanetLevel,  PlanetRes, PLBuilding.Instance.GetBuildingLevels()),
            new TGWWW.OnResponseDelegate(OnResponseSaveUser), false);
    }

    public void OnResponseSaveUser(bool Success, LitJson.JsonData Recv)
    {
        if (!Success)
        {
        }
        else
        {
        }
    }

    static public PLData Instance
    {
        get { return (PLData)s_Instance.Target; }
    }
}
