using System.Collections;
using UnityEngine;
using LitJson;

/// <summary>
/// Sends packets to the game server that PLSceneManager.ConnectServer selects and hands the JSON
/// reply to the caller's delegate.
/// </summary>
public class TGWWW : MonoBehaviour
{
	public delegate void OnResponseDelegate(bool Success, JsonData Recv);

	// One server address for each PLSceneManager.NetState, set in the inspector.
	public string AmazonURL = string.Empty;
	public string LocalURL = "http://127.0.0.1:8080/";
	public string BSURL = string.Empty;

	// Once set, no further request is sent.
	[System.NonSerialized][HideInInspector] public bool AuthKeyFailed = false;

	protected static System.WeakReference s_Instance = new System.WeakReference(null);
	public static TGWWW Instance
	{
		get { return (TGWWW)s_Instance.Target; }
	}

	void Awake()
	{
		s_Instance.Target = this;
	}

	string GetServerURL()
	{
		switch (PLSceneManager.Instance.ConnectServer)
		{
			case PLSceneManager.NetState.Local:
				return LocalURL;
			case PLSceneManager.NetState.BS:
				return BSURL;
		}
		return AmazonURL;
	}

	public void RequestHttp(TGPacket InPacket, OnResponseDelegate InDelegate, bool InShowLoading = true)
	{
		if (AuthKeyFailed)
			return;

		StartCoroutine(SendPacket(InPacket, InDelegate, InShowLoading));
	}

	/// <summary>
	/// A transport failure shows ERR_CANT_CONNECT_SERVER and answers (false, null); a reply with an
	/// "error" key shows that key and answers (false, Recv); anything else answers (true, Recv).
	/// </summary>
	IEnumerator SendPacket(TGPacket InPacket, OnResponseDelegate InDelegate, bool InShowLoading)
	{
		if (InShowLoading)
			PLLoading.Instance.Show();

		WWW www = new WWW(GetServerURL() + InPacket.Path, InPacket.Form);
		yield return www;

		if (InShowLoading)
			PLLoading.Instance.Hide();

		if (!string.IsNullOrEmpty(www.error))
		{
			PLMsgBoxManager.Instance.Show("ERR_CANT_CONNECT_SERVER", PLMsgBox.MsgBoxType.OK);
			InDelegate(false, null);
			yield break;
		}

		JsonData Recv = JsonMapper.ToObject(www.text);
		if (Recv.ContainsKey("error"))
		{
			PLMsgBoxManager.Instance.Show((string)Recv["error"], PLMsgBox.MsgBoxType.OK);
			InDelegate(false, Recv);
			yield break;
		}

		InDelegate(true, Recv);
	}
}
