/*
 * Shares a game link on Facebook and, when the share is neither cancelled nor failed, asks the
 * server for item 1002 with the "fb" tag, handled by PLMainUI. ShareLInk initialises the SDK on
 * first use; InitCallback then activates the app and shares, while later calls share at once.
 */
using System;
using UnityEngine;
using Facebook.Unity;
using LitJson;

public class PLFacebook : MonoBehaviour
{
    protected static System.WeakReference s_Instance = new System.WeakReference(null);

	private void Awake()
    {
        s_Instance.Target = this;
    }

    /// <summary>
    /// Parses userData from its JSON string, then stores the crystal count and the time of the
    /// Facebook reward.
    /// </summary>
    private void OnResponseGetFacebookReward(bool Success, JsonData Recv)
    {
        // get data 
        if(Success == true && Recv.ContainsKey("userData"))
        {
            JsonData UserData = JsonMapper.ToObject((string)Recv["userData"]);
            PLData.Instance.PlanetCristal = (long)UserData["stone"];
            PLData.Instance.FacebookTime = DateTime.Parse((string)UserData["fb_time"]);
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
    }

    private void InitCallback()
    {
        // If initialisation did not succeed, nothing is shared.
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
            Share();
        }
    }

    public void ShareLInk()
    {
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            Share();
        }
    }

    private void ShareCallback(IShareResult result)
    {
        // A cancelled share or one with an error only logs. Both other branches send the same
        // reward request, whether or not a post id came back.
        if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
        {
            Debug.Log("ShareLink Error: " + result.Error);
        }
        else if (!String.IsNullOrEmpty(result.PostId))
        {
            // Print post identifier of the shared content
            TGWWW.Instance.RequestHttp(new TGPacketBuyItem(1002, true, "fb"), PLMainUI.Instance.OnResponseBuyItem, true);
            Debug.Log("ShareLink postid " + result.ToString());
        }
        else
        {
            // Share succeeded without postID
            TGWWW.Instance.RequestHttp(new TGPacketBuyItem(1002, true, "fb"), PLMainUI.Instance.OnResponseBuyItem, true);
            Debug.Log("ShareLink success!");
        }
    }

    private void Share()
    {
        FB.ShareLink(
            new Uri("https://game-page.example/planet/"),
            Localization.Get("GAMENAME"),
            Localization.Get("GAMEINFO"),
            new Uri("https://images.example/planet/share.png"),
            ShareCallback);
    }

    protected void HandleResult(IResult result)
    {
        if (result == null)
        {
            return;
        }

        // this is the error
        if (!String.IsNullOrEmpty(result.Error))
        {
        }
        else if (result.Cancelled)
        {
        }
        else if (!String.IsNullOrEmpty(result.RawResult))
        {
        }
        else
        {
        }
    }

    /// <summary>
    /// Returns the last instance to run Awake, or null if none ran or it has been collected.
    /// </summary>
    static public PLFacebook Instance
    {
        get
        {
            return (PLFacebook)s_Instance.Target;
        }
    }
}
