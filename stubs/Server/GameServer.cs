// Stand-in for the game server (not a rebuild): keeps users in memory and computes every reply
// from the game's tables, so the client's HTTP packets can be exercised locally and in tests.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;

public class GameServer
{
    class User
    {
        public long Id, Stone = 10, Star;
        public string Name;
        public int Level = 1, Battle, Win, Lose, WeeklyWin, WeeklyLose, Reward, Rating = 1000, BestRating = 1000;
        public double Resource;
        public DateTime UpdateTime, Ads1Time, Ads2Time, FbTime;
        public int[] Buildings = new int[30], Artifacts = new int[10];
        public Dictionary<int, DateTime> ShopTimes = new Dictionary<int, DateTime>();
    }

    class Account { public string AuthKey, Sid; public long Uid; }
    class ShopRow { public int Index, Magic; public string PriceType; public float PriceQuantity; public List<(string Type, int Quantity)> Goods; }
    class GameError : Exception { public GameError(string InCode) : base(InCode) { } }

    static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    readonly int Port;
    readonly int BattleMax, BattleUpdate, AutoPrice, ResearchPrice;
    readonly double BattleResource;
    readonly Dictionary<int, ShopRow> Shops;
    readonly List<(int Level, int Cristal, int Star)> PvPRewards;

    readonly object Lock = new object();
    readonly Random Rng = new Random();
    readonly Dictionary<long, User> Users = new Dictionary<long, User>();
    readonly List<Account> Accounts = new List<Account>();
    readonly Dictionary<(int Type, string Id), List<Account>> Logins = new Dictionary<(int Type, string Id), List<Account>>();
    HttpListener Listener;
    Task ServeTask;

    public GameServer(int InPort)
    {
        Port = InPort;
        string TableDir = Path.Combine(AppContext.BaseDirectory, "Table");

        XElement Battle = XDocument.Load(Path.Combine(TableDir, "planetconst.xml")).Root.Element("Consts").Element("Battle");
        BattleMax = (int)Battle.Element("Max");
        BattleUpdate = (int)Battle.Element("Update");
        AutoPrice = (int)Battle.Element("AutoPrice");
        ResearchPrice = (int)Battle.Element("ResearchPrice");
        BattleResource = (double)Battle.Element("Resource");

        Shops = XDocument.Load(Path.Combine(TableDir, "shop.xml")).Root.Elements("Shop").Select(E => new ShopRow
        {
            Index = (int)E.Attribute("Index"),
            Magic = (int?)E.Element("Magic") ?? -1,
            PriceType = (string)E.Element("Price")?.Element("Type") ?? "Free",
            PriceQuantity = (float?)E.Element("Price")?.Element("Quantity") ?? 0,
            Goods = E.Elements("Goods").Select(G => ((string)G.Element("Type"), (int)G.Element("Quantity"))).ToList(),
        }).ToDictionary(S => S.Index);

        PvPRewards = XDocument.Load(Path.Combine(TableDir, "pvpreward.xml")).Root.Elements("PvPReward")
            .Select(E => ((int)E.Element("Level"), (int)E.Element("RewardCristal"), (int)E.Element("RewardStar"))).ToList();
    }

    public void Start()
    {
        Listener = new HttpListener();
        Listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
        Listener.Start();
        ServeTask = Task.Run(Serve);
    }

    public void Stop()
    {
        Listener?.Close();
        ServeTask?.Wait();
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext Context;
            try
            {
                Context = Listener.GetContext();
            }
            catch (Exception E) when (E is HttpListenerException || E is ObjectDisposedException || E is InvalidOperationException)
            {
                return; // Stop() closed the listener
            }
            Task.Run(() => Respond(Context));
        }
    }

    void Respond(HttpListenerContext InContext)
    {
        NameValueCollection Form = HttpUtility.ParseQueryString(new StreamReader(InContext.Request.InputStream, Encoding.UTF8).ReadToEnd());
        string Endpoint = InContext.Request.Url.AbsolutePath.Trim('/');

        JsonObject Reply;
        lock (Lock)
        {
            Console.WriteLine($"{InContext.Request.HttpMethod} /{Endpoint}" + string.Concat(Form.AllKeys.Select(K => $" {K}={Form[K]}")));
            try
            {
                Reply = Dispatch(Endpoint, Form);
            }
            catch (Exception E) when (E is GameError || E is FormatException || E is OverflowException)
            {
                Reply = new JsonObject { ["error"] = E is GameError ? E.Message : "ERR_INVALID_PARAM" };
            }
        }

        byte[] Bytes = Encoding.UTF8.GetBytes(Reply.ToJsonString(JsonOptions));
        InContext.Response.ContentType = "application/json; charset=utf-8";
        InContext.Response.ContentLength64 = Bytes.Length;
        InContext.Response.OutputStream.Write(Bytes, 0, Bytes.Length);
        InContext.Response.Close();
    }

    JsonObject Dispatch(string InEndpoint, NameValueCollection InForm)
    {
        if (InEndpoint == "checkuser")
            return CheckUser(InForm);
        if (InEndpoint == "create")
            return Create(InForm);

        Func<User, NameValueCollection, JsonObject> Handler = InEndpoint switch
        {
            "login" => Login,
            "saveuser" => SaveUser,
            "searchtarget" => (U, F) => FindTarget(U, false),
            "researchtarget" => (U, F) => FindTarget(U, true),
            "startbattle" => StartBattle,
            "endbattle" => EndBattle,
            "getweeklyreward" => GetWeeklyReward,
            "buyitem" => BuyItem,
            _ => throw new GameError("ERR_UNKNOWN_PACKET"),
        };
        Account Acc = Accounts.FirstOrDefault(A => A.AuthKey == Field(InForm, "authkey") && A.Sid == Field(InForm, "sid"));
        if (Acc == null)
            throw new GameError("ERR_INVALID_AUTHKEY");
        return Handler(Users[Acc.Uid], InForm);
    }

    JsonObject CheckUser(NameValueCollection InForm)
    {
        List<Account> Owned = Logins.GetValueOrDefault(LoginKey(InForm), new List<Account>());
        JsonArray UserLists = new JsonArray(Owned.Select(A => (JsonNode)PickFields(Users[A.Uid], "id", "name", "level")).ToArray());
        JsonArray AccountList = new JsonArray(Owned.Select(A => (JsonNode)new JsonObject { ["authkey"] = A.AuthKey, ["sid"] = A.Sid, ["uid"] = A.Uid }).ToArray());
        return new JsonObject { ["userlists"] = UserLists.ToJsonString(JsonOptions), ["accounts"] = AccountList.ToJsonString(JsonOptions) };
    }

    JsonObject Create(NameValueCollection InForm)
    {
        (int Type, string Id) Key = LoginKey(InForm);
        DateTime Now = DateTime.Now;
        User NewUser = new User { Id = Users.Count + 1, Name = Field(InForm, "name"), Battle = BattleMax, UpdateTime = Now };
        NewUser.Ads1Time = NewUser.Ads2Time = NewUser.FbTime = Now.AddDays(-1);
        Users.Add(NewUser.Id, NewUser);
        Account NewAccount = new Account { AuthKey = Guid.NewGuid().ToString("N"), Sid = Guid.NewGuid().ToString("N").Substring(0, 8), Uid = NewUser.Id };
        Accounts.Add(NewAccount);
        if (!Logins.TryGetValue(Key, out List<Account> Owned))
            Logins[Key] = Owned = new List<Account>();
        Owned.Add(NewAccount);
        return new JsonObject { ["authkey"] = NewAccount.AuthKey, ["sid"] = NewAccount.Sid };
    }

    JsonObject Login(User InUser, NameValueCollection InForm)
    {
        JsonObject TimeData = new JsonObject();
        foreach (KeyValuePair<int, DateTime> Pair in InUser.ShopTimes)
            TimeData["shop" + Pair.Key.ToString("00", CultureInfo.InvariantCulture)] = FormatTime(Pair.Value);
        return new JsonObject
        {
            ["userData"] = Nested(InUser),
            ["buildingData"] = Numbered("b", InUser.Buildings),
            ["artifactData"] = Numbered("a", InUser.Artifacts),
            ["timeData"] = TimeData.ToJsonString(JsonOptions),
        };
    }

    JsonObject SaveUser(User InUser, NameValueCollection InForm)
    {
        // Parse everything before storing anything, so a malformed request changes nothing.
        int Level = ParseInt(Field(InForm, "level"));
        double Resource = double.Parse(Field(InForm, "resource"), NumberStyles.Float, CultureInfo.InvariantCulture);
        int[] Buildings = Field(InForm, "buildings").Split(',').Take(InUser.Buildings.Length).Select(ParseInt).ToArray();
        InUser.Level = Level;
        InUser.Resource = Resource;
        Buildings.CopyTo(InUser.Buildings, 0);
        return new JsonObject();
    }

    JsonObject FindTarget(User InUser, bool InResearch)
    {
        List<User> Others = Users.Values.Where(U => U.Id != InUser.Id).ToList();
        if (Others.Count == 0)
            throw new GameError("ERR_NO_TARGET");

        if (InResearch)
            InUser.Stone = Pay(InUser.Stone, ResearchPrice, "ERR_NOT_ENOUGH_STONE");
        else
        {
            DateTime Now = DateTime.Now;
            int Regenerated = (int)((Now - InUser.UpdateTime).TotalSeconds / (60.0 * BattleUpdate));
            int Count = Math.Min(BattleMax, InUser.Battle + Regenerated);
            if (Count <= 0)
                throw new GameError("ERR_NOT_ENOUGH_BATTLE");
            InUser.Battle = Count - 1;
            InUser.UpdateTime = Now;
        }

        User Target = Others[Rng.Next(Others.Count)];
        return new JsonObject
        {
            ["userData"] = Nested(InUser, "stone", "battle", "update_time"),
            ["target"] = Nested(Target, "id", "level", "name"),
            ["targetBuilding"] = Numbered("b", Target.Buildings),
            ["targetArtifact"] = Numbered("a", Target.Artifacts),
        };
    }

    JsonObject StartBattle(User InUser, NameValueCollection InForm)
    {
        if (Field(InForm, "auto") == "1")
            InUser.Stone = Pay(InUser.Stone, AutoPrice, "ERR_NOT_ENOUGH_STONE");
        return new JsonObject { ["userData"] = Nested(InUser, "stone") };
    }

    JsonObject EndBattle(User InUser, NameValueCollection InForm)
    {
        if (!Users.TryGetValue(long.Parse(Field(InForm, "target"), CultureInfo.InvariantCulture), out User Target))
            throw new GameError("ERR_NO_TARGET");

        double AddResource = 0;
        if (Field(InForm, "win") == "1")
        {
            InUser.Rating += 20;
            InUser.Win++;
            InUser.WeeklyWin++;
            // No matching row gives the default tuple, i.e. no reward.
            (int Level, int Cristal, int Star) Reward = PvPRewards.LastOrDefault(R => R.Level <= Target.Level);
            InUser.Star += Reward.Star;
            InUser.Reward += Reward.Cristal;
            AddResource = BattleResource;
        }
        else
        {
            InUser.Rating = Math.Max(0, InUser.Rating - 20);
            InUser.Lose++;
            InUser.WeeklyLose++;
        }
        InUser.BestRating = Math.Max(InUser.BestRating, InUser.Rating);

        // Ties share a place: the rank is the number of weekly players rated strictly higher.
        JsonNode Rank = InUser.WeeklyWin > 0 ? Users.Values.Count(U => U.WeeklyWin > 0 && U.Rating > InUser.Rating) : null;
        return new JsonObject
        {
            ["userData"] = Nested(InUser, "rating", "star", "win", "lose", "weekly_win", "weekly_lose", "best_rating"),
            ["rank"] = Rank,
            ["addResource"] = AddResource,
        };
    }

    JsonObject GetWeeklyReward(User InUser, NameValueCollection InForm)
    {
        InUser.Stone += InUser.Reward;
        InUser.Reward = 0;
        InUser.WeeklyWin = 0;
        InUser.WeeklyLose = 0;
        return new JsonObject();
    }

    JsonObject BuyItem(User InUser, NameValueCollection InForm)
    {
        int Index = ParseInt(Field(InForm, "index"));
        if (!Shops.TryGetValue(Index, out ShopRow Row))
            throw new GameError("ERR_INVALID_ITEM");
        string Receipt = Field(InForm, "receipt");

        long Price = (long)Row.PriceQuantity;
        if (Row.PriceType == "Stone")
            InUser.Stone = Pay(InUser.Stone, Price, "ERR_NOT_ENOUGH_STONE");
        else if (Row.PriceType == "Star")
            InUser.Star = Pay(InUser.Star, Price, "ERR_NOT_ENOUGH_STAR");
        else if (Row.PriceType == "Cash" && Receipt == "")
            throw new GameError("ERR_INVALID_RECEIPT");

        foreach ((string Type, int Quantity) in Row.Goods)
        {
            if (Type == "Stone")
                InUser.Stone += Quantity;
            else if (Type == "Star")
                InUser.Star += Quantity;
            else if (Type == "Battle")
                InUser.Battle += Quantity;
        }
        DateTime Now = DateTime.Now;
        if (Receipt == "fb")
            InUser.FbTime = Now;
        if (Row.Magic >= 0)
            InUser.ShopTimes[Row.Magic] = Now;
        return new JsonObject { ["index"] = Index, ["userData"] = Nested(InUser, "stone", "star", "fb_time") };
    }

    static long Pay(long InBalance, long InCost, string InError) => InBalance >= InCost ? InBalance - InCost : throw new GameError(InError);

    // No keys picks every field, in the order login sends them.
    static JsonObject PickFields(User InUser, params string[] InKeys)
    {
        JsonObject All = new JsonObject
        {
            ["id"] = InUser.Id, ["name"] = InUser.Name, ["level"] = InUser.Level,
            ["stone"] = InUser.Stone, ["star"] = InUser.Star, ["resource"] = InUser.Resource, ["battle"] = InUser.Battle,
            ["update_time"] = FormatTime(InUser.UpdateTime), ["ads1_time"] = FormatTime(InUser.Ads1Time),
            ["ads2_time"] = FormatTime(InUser.Ads2Time), ["fb_time"] = FormatTime(InUser.FbTime),
            ["win"] = InUser.Win, ["lose"] = InUser.Lose, ["weekly_win"] = InUser.WeeklyWin, ["weekly_lose"] = InUser.WeeklyLose,
            ["reward"] = InUser.Reward, ["rating"] = InUser.Rating, ["best_rating"] = InUser.BestRating,
        };
        if (InKeys.Length == 0)
            return All;
        JsonObject Picked = new JsonObject();
        foreach (string Key in InKeys)
            Picked[Key] = All[Key].DeepClone();
        return Picked;
    }

    static string Nested(User InUser, params string[] InKeys) => PickFields(InUser, InKeys).ToJsonString(JsonOptions);

    static string Numbered(string InPrefix, int[] InValues)
    {
        JsonObject Result = new JsonObject();
        for (int i = 0; i < InValues.Length; ++i)
            Result[InPrefix + (i + 1)] = InValues[i];
        return Result.ToJsonString(JsonOptions);
    }

    static (int Type, string Id) LoginKey(NameValueCollection InForm) => (ParseInt(Field(InForm, "type")), Field(InForm, "id"));

    static string Field(NameValueCollection InForm, string InName) => InForm[InName] ?? "";

    static int ParseInt(string InText) => int.Parse(InText, NumberStyles.Integer, CultureInfo.InvariantCulture);

    static string FormatTime(DateTime InTime) => InTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
}
