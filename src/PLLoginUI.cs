/*
 * Runs the login screen. When PLData already holds an auth key it logs in directly; otherwise it
 * lets the player sign in through Facebook, Google Play Games or a device-based guest identity. It
 * then asks the server which accounts belong to that identity and lists them for picking, or for
 * creating a new character. Each sign-in path records CurrentType and UserID, which OnLogin later
 * sends when creating a character. A successful create or pick stores the auth key and SID in
 * PLData and PlayerPrefs, then sends a login packet whose response loads the player's data and
 * switches to the Main scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class PLLoginUI : MonoBehaviour
{
	/// <summary>
	/// One account entry from the check-user response; UID links it to a User in UserList, and
	/// ShowAccount only lists accounts whose UID is found there.
	/// </summary>
	private class Account
	{
		public string Authkey;
		public string Sid;
		public long UID;
	}

	/// <summary>
	/// Character summary stored in UserList under ID, shown as level and name on an account row.
	/// </summary>
	private class User
	{
		public long ID;
		public string UserName;
		public int UserLevel;
	}

	public enum LoginType
	{
		Guest,
		Facebook,
		Google,
		iOS
	}

	private UIInput		InputName;
	/// <summary>
	/// Set by whichever sign-in path succeeded and read only by OnLogin when creating a character;
	/// before any sign-in they hold Guest and an empty string.
	/// </summary>
	private LoginType	CurrentType;
	private string		UserID = string.Empty;
	/// <summary>
	/// A row's click passes its index into this list to OnLoginFromAccount, so the list must stay
	/// unchanged while those rows exist; OnResponseCheckUser clears and refills both collections.
	/// </summary>
	List<Account>		AccountList = new List<Account>();
	Dictionary<long, User>	UserList = new Dictionary<long, User>();

	// ================================================================================================================
	void Awake()
	{
		// Registers this instance for the static Instance property, held through a weak reference.
		s_Instance.Target = this;
		
		InputName = PLUtil.GetChild(transform, "SpriteName").GetComponent<UIInput>();

		// Handlers are bound by method name through EventDelegate, so renaming OnFacebook,
		// OnGoogle, OnGuest or the back handlers breaks these bindings without a compile error.
		PLUtil.GetChild(transform, "Facebook_Login").GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(this, "OnFacebook"));
		PLUtil.GetChild(transform, "Google_Login").GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(this, "OnGoogle"));
		PLUtil.GetChild(transform, "Guest_Login").GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(this, "OnGuest"));

		PLUtil.GetChild(PLUtil.GetChild(transform, "UserList").transform, "BackButton").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnBackFromUserList"));
		PLUtil.GetChild(PLUtil.GetChild(transform, "CreateRoot").transform, "BackButton").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnBackFromCreateUser"));
		
		// Google Play Games is configured and activated here so that OnGoogle's
		// Social.localUser.Authenticate goes through it, since Activate makes it the active Social
		// platform.
		var config = new PlayGamesClientConfiguration.Builder()
			.AddOauthScope("profile")
			.AddOauthScope("email")
			.AddOauthScope ("https://www.googleapis.com/auth/games")
			.Build();
		
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();
	}


	// ================================================================================================================
	public void Start()
	{
		// With a key present the login panel stays hidden and the server decides; if that login
		// fails, OnResponseLogin clears the key and shows the panel.
		if (PLData.Instance.AuthKey != string.Empty)
			TGWWW.Instance.RequestHttp(new TGPacketLogin(PLData.Instance.AuthKey, PLData.Instance.SID), OnResponseLogin);
		else
			PLUtil.GetChild(transform, "LoginRoot").SetActive(true);
	}

	// ================================================================================================================
	private void AuthCallback(Facebook.Unity.ILoginResult result)
	{
		// Tests FB.IsLoggedIn rather than the result object, so both cancellation and errors land
		// in the else branch with only a log line.
		if (Facebook.Unity.FB.IsLoggedIn)
		{
			// AccessToken class will have session details
			var token = Facebook.Unity.AccessToken.CurrentAccessToken;

			// The Facebook user id becomes the identity the server looks up, and is kept in UserID
			// for a later character creation.
			TGWWW.Instance.RequestHttp(new TGPacketCheckUser(LoginType.Facebook, token.UserId), OnResponseCheckUser);

			CurrentType = LoginType.Facebook;
			UserID = token.UserId;
		}
		else
		{
			Debug.Log("User cancelled login");
		}
	}

	// ================================================================================================================
	void OnHideUnity(bool isGameShown)
	{
		// Freezes game time while the Facebook UI covers the game and restores normal speed when
		// it returns.
		if (!isGameShown)
			Time.timeScale = 0.0f;
		else
			Time.timeScale = 1.0f;
	}
	
	// ================================================================================================================
	void InitCallback ()
	{
		// Runs after FB.Init and continues into the same activation and read-permission login that
		// OnFacebook uses when already initialized; if init did not succeed nothing further
		// happens.
		if (Facebook.Unity.FB.IsInitialized)
		{
			Facebook.Unity.FB.ActivateApp();
			var perms = new List<string>() { "public_profile", "email", "user_friends" };
			Facebook.Unity.FB.LogInWithReadPermissions(perms, this.AuthCallback);
		}
	}

	
	// ================================================================================================================
	private void OnFacebook()
	{
		// On the first click the SDK is initialized and the login continues in InitCallback; later
		// clicks log in directly.
		if (!Facebook.Unity.FB.IsInitialized)
		{
			// Initialize the Facebook SDK
			Facebook.Unity.FB.Init(this.InitCallback, this.OnHideUnity);
		}
		else
		{
			// Already initialized, signal an app activation App Event
			Facebook.Unity.FB.ActivateApp();

			// Continue with Facebook SDK
			var perms = new List<string>() { "public_profile", "email", "user_friends" };
			Facebook.Unity.FB.LogInWithReadPermissions(perms, this.AuthCallback);
		}
	}
	
	// ================================================================================================================
	private void OnGoogle()
	{
		Debug.Log("OnGoogle");
		// The result arrives in this callback; on failure only a log line is written and the login
		// panel stays as it was.
		Social.localUser.Authenticate((bool success) => {
			Debug.Log("Social.localUser.Authenticate => " + success);
			if (success)
			{
				TGWWW.Instance.RequestHttp(new TGPacketCheckUser(LoginType.Google, Social.localUser.id), OnResponseCheckUser);
				CurrentType = LoginType.Google;
				UserID = Social.localUser.id;
			}
		});

	}

	// ================================================================================================================
	private void OnGuest()
	{
		// The device identifier is the guest identity, so the same device gets back the same
		// account list.
		TGWWW.Instance.RequestHttp(new TGPacketCheckUser(LoginType.Guest, SystemInfo.deviceUniqueIdentifier), OnResponseCheckUser);
		CurrentType = LoginType.Guest;
		UserID = SystemInfo.deviceUniqueIdentifier;
	}

	// ================================================================================================================
	public void OnLogin()
	{
		// An empty key means no account was picked, so a new character is created with the typed
		// name; an empty name makes the click do nothing.
		if (PLData.Instance.AuthKey == string.Empty)
		{
			if (InputName.value == string.Empty)
				return;

			TGWWW.Instance.RequestHttp(new TGPacketCreate(CurrentType, UserID, InputName.value), OnResponseCreate);
		}
		else
		{
			TGWWW.Instance.RequestHttp(new TGPacketLogin(PLData.Instance.AuthKey, PLData.Instance.SID), OnResponseLogin);
		}
	}

	// ================================================================================================================
	public void OnResponseCreate(bool Success, JsonData Recv)
	{
		// On failure or a reply without "authkey" nothing happens and the create panel stays open;
		// on success the key and SID are saved under "AuthKey" and "SID" before logging in.
		if (Success && Recv.ContainsKey("authkey"))
		{
			PLData.Instance.AuthKey = (string)Recv["authkey"];
			PLData.Instance.SID = (string)Recv["sid"];
			
			PlayerPrefs.SetString("AuthKey", PLData.Instance.AuthKey);
			PlayerPrefs.SetString("SID", PLData.Instance.SID);
			PlayerPrefs.Save();
			
			TGWWW.Instance.RequestHttp(new TGPacketLogin(PLData.Instance.AuthKey, PLData.Instance.SID), OnResponseLogin);
		}
	}

	// ================================================================================================================
	public void OnResponseLogin(bool Success, JsonData Recv)
	{
		if (Success)
		{
			// Without "userData" the scene still switches to Main, but none of the data below is
			// loaded.
			if (Recv.ContainsKey("userData"))
			{
				// Each field arrives as a JSON string that needs a second parse; the other three
				// keys are read without a check, so they are expected whenever "userData" is
				// present.
				JsonData userData = JsonMapper.ToObject((string)Recv["userData"]);
				JsonData buildingData = JsonMapper.ToObject((string)Recv["buildingData"]);
				JsonData artifactData = JsonMapper.ToObject((string)Recv["artifactData"]);
				JsonData timeData = JsonMapper.ToObject((string)Recv["timeData"]);

				PLArtifact.Instance.SetArtifact(artifactData);
				PLBuilding.Instance.SetBuilding(buildingData);
				PLData.Instance.SetData(userData);
				CheckMagicTime(timeData);

				PLGPGSManager.Instance.PostUserRanking((int)userData["level"]);
			}

			SceneManager.LoadScene("Main", LoadSceneMode.Single);
		}
		else
		{
			// A rejected or failed login drops the key, so the login panel can create or pick again.
			PLData.Instance.AuthKey = string.Empty;
			PLUtil.GetChild(transform, "LoginRoot").SetActive(true);
		}
	}

	// ================================================================================================================
	private void OnLoginFromAccount(int InIndex)
	{
		// InIndex is the value bound to the row's EventDelegate in ShowAccount.
		PLData.Instance.AuthKey = AccountList[InIndex].Authkey;
		PLData.Instance.SID = AccountList[InIndex].Sid;
		
		PlayerPrefs.SetString("AuthKey", PLData.Instance.AuthKey);
		PlayerPrefs.SetString("SID", PLData.Instance.SID);
		PlayerPrefs.Save();

		TGWWW.Instance.RequestHttp(new TGPacketLogin(AccountList[InIndex].Authkey, AccountList[InIndex].Sid), OnResponseLogin);
	}

	// ================================================================================================================
	private void OnShowCreate()
	{
		PLUtil.GetChild(transform, "UserList").SetActive(false);
		PLUtil.GetChild(transform, "CreateRoot").SetActive(true);
	}

	// ================================================================================================================
	private void OnBackFromUserList()
	{
		PLUtil.GetChild(transform, "UserList").SetActive(false);
		PLUtil.GetChild(transform, "LoginRoot").SetActive(true);

		var userList = PLUtil.GetChild(transform, "UserList");
		var grid = PLUtil.GetChild(userList.transform, "Grid").GetComponent<UIGrid>();
		// Destroys every row ShowAccount created, so reopening the list does not show duplicates.
		for (int i = grid.transform.childCount - 1; i >= 0; --i)
		{
			DestroyObject(grid.transform.GetChild(i).gameObject);
		}
	}

	// ================================================================================================================
	private void OnBackFromCreateUser()
	{
		PLUtil.GetChild(transform, "CreateRoot").SetActive(false);
		PLUtil.GetChild(transform, "LoginRoot").SetActive(true);
		
		// The create panel is reached from the account list, whose rows are still in the grid and
		// are cleared here as well.
		var userList = PLUtil.GetChild(transform, "UserList");
		var grid = PLUtil.GetChild(userList.transform, "Grid").GetComponent<UIGrid>();
		for (int i = grid.transform.childCount - 1; i >= 0; --i)
		{
			DestroyObject(grid.transform.GetChild(i).gameObject);
		}
	}

	// ================================================================================================================
	private void ShowAccount()
	{
		PLUtil.GetChild(transform, "LoginRoot").SetActive(false);

		var userList = PLUtil.GetChild(transform, "UserList");
		var grid = PLUtil.GetChild(userList.transform, "Grid").GetComponent<UIGrid>();

		GameObject userInfo = PLUtil.GetChild(transform, "MyLogin_List");
		GameObject newCreate = PLUtil.GetChild(transform, "SpriteNew");

		for (int i = 0; i < AccountList.Count; ++i)
		{
			// Accounts without a matching user get no row, but rows are bound to the loop index,
			// so they stay aligned with AccountList; accounts with uids 5 and 9, where only 9 is
			// known, give one row bound to index 1.
			if (UserList.ContainsKey(AccountList[i].UID))
			{
				var go = GameObject.Instantiate(userInfo);
				go.transform.parent = grid.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;

				EventDelegate ed = new EventDelegate();
				ed.target = this;
				ed.methodName = "OnLoginFromAccount";
				ed.parameters[0] = new EventDelegate.Parameter(i);
				go.gameObject.AddComponent<UIEventTrigger>().onClick.Add(ed);
				
				PLUtil.GetChild(go.transform, "Level").GetComponent<UILabel>().text = "Lv." + UserList[AccountList[i].UID].UserLevel.ToString();
				PLUtil.GetChild(go.transform, "Name").GetComponent<UILabel>().text = UserList[AccountList[i].UID].UserName;
				
				go.SetActive(true);
			}
		}

		// The "new" tile is always appended last, so it appears even when no account rows were
		// made.
		var createGo = GameObject.Instantiate(newCreate);
		createGo.transform.parent = grid.transform;
		createGo.transform.localPosition = Vector3.zero;
		createGo.transform.localScale = Vector3.one;
		createGo.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(this, "OnShowCreate"));
		createGo.SetActive(true);
		
		userList.SetActive(true);
		
		// All clones start at local zero; repositioning the grid lays them out.
		grid.repositionNow = true;
	}

	// ================================================================================================================
	public void OnResponseCheckUser(bool Success, JsonData Recv)
	{
		if (Success)
		{
			// Cleared on every successful check, so a second sign-in replaces the lists instead of
			// adding to them; a reply without "userlists" shows nothing and leaves the login panel
			// as it was.
			AccountList.Clear();
			UserList.Clear();

			if (Recv.ContainsKey("userlists"))
			{
				JsonData userLists = JsonMapper.ToObject(Recv["userlists"].ToString());
				
				for (int i = 0; i < userLists.Count; ++i)
				{
					User user = new User();
					user.ID = (long)userLists[i]["id"];
					user.UserName = (string)userLists[i]["name"];
					user.UserLevel = (int)userLists[i]["level"];

					// Dictionary.Add throws on a repeated id, so the server's user ids must be
					// unique.
					UserList.Add(user.ID, user);
				}
				
				// "accounts" is read without a check and is expected whenever "userlists" is
				// present.
				JsonData accounts = JsonMapper.ToObject(Recv["accounts"].ToString());
				
				for (int i = 0; i < accounts.Count; ++i)
				{
					Account account = new Account();
					account.Authkey = (string)accounts[i]["authkey"];
					account.Sid = (string)accounts[i]["sid"];
					account.UID = (long)accounts[i]["uid"];
					AccountList.Add(account);
				}
				
				ShowAccount();
			}
		}
	}

	// ================================================================================================================
	private void CheckMagicTime(JsonData InTimeData)
	{
		// Each shop's start time comes under "shop" plus its two-digit index, so index 3 is looked
		// up as "shop03".
		for (int i = 0; i < TGMagicshopTable.Instance.m_MagicShops.Count; ++i)
		{
			int index = TGMagicshopTable.Instance.m_MagicShops[i].Index;
			
			if (InTimeData.ContainsKey("shop" + index.ToString("00")))
			{
				DateTime serverTime = DateTime.Parse((string)InTimeData["shop" + index.ToString("00")]);
				DateTime nowTime = DateTime.Now;
				
				// Local time minus the server-given time is the elapsed time; a server time later
				// than local time gives a negative diff and a remaining time above Duration.
				TimeSpan diff = nowTime - serverTime;

				if (diff.TotalSeconds < TGMagicshopTable.Instance.m_MagicShops[i].Use.Duration)
				{
					// With Duration 600 and 150.7 seconds elapsed, the cast truncates to 150 and
					// 450 seconds are restored.
					PLMagicShop.Instance.RecoverShopItem(index, TGMagicshopTable.Instance.m_MagicShops[i].Use.Duration - (int)diff.TotalSeconds);
				}
			}
		}
	}

	// ================================================================================================================
	public void Escape()
	{
		// Back closes the innermost open panel first; only from the main login panel does it ask
		// to quit.
		if (PLUtil.GetChild(transform, "UserList").activeSelf)
		{
			OnBackFromUserList();
		}
		else if (PLUtil.GetChild(transform, "CreateRoot").activeSelf)
		{
			OnBackFromCreateUser();
		}
		else
		{
			PLMsgBoxManager.Instance.Show(Localization.Get("UI_Quit"), PLMsgBox.MsgBoxType.OKCancel, QuitOK);
		}
	}

	private void QuitOK()
	{
		Application.Quit();
	}

	// ================================================================================================================
	protected static WeakReference s_Instance = new WeakReference(null);
	/// <summary>
	/// Returns null before Awake has run, or once the weakly held instance has been collected.
	/// </summary>
	public static PLLoginUI Instance
	{
		get { return (PLLoginUI)s_Instance.Target; }
	}
}
