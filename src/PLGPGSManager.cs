/*
 * Connects the game to Google Play Games through Unity's Social API for leaderboards and
 * achievements. Posting a score needs a user who is already signed in. The Show methods and
 * achievement posting sign in first when needed. postAchievement remembers each unlocked
 * achievement in PlayerPrefs so that it is reported only until one report succeeds.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using System;

public class PLGPGSManager : MonoBehaviour
{
    private static System.WeakReference s_Instance = new System.WeakReference(null);
    static public PLGPGSManager Instance { get { return (PLGPGSManager)s_Instance.Target; } }

    //================================================================================ Unity Function
    void Awake()
    {
        s_Instance.Target = this;
    }

    //================================================================================ Post
    public void PostUserRanking(long score)
    {
        // Returns without a report or a sign-in attempt when no user is authenticated.
        if (!Social.localUser.authenticated) return;

        Social.ReportScore(score, planetIDs.LBUserRanking, (bool success) =>
        {
            if (success)
                Debug.Log("Post Success");
            else
                Debug.Log("Post Fail");
        });
    }

    public void ProgessiveAchievement(int InIndex)
    {
        Debug.Log("ProgessiveAchievement " + InIndex);

        // Maps a level-reward index to its table row and posts the row's Google achievement id.
        TGLevelrewardTable.LevelReward reward = TGLevelrewardTable.Instance.GetLevelReward(InIndex);

        postAchievement(reward.Google);
    }

    //================================================================================ Show
    public void ShowLeaderboard()
    {
        if (!Social.localUser.authenticated)
        {
            // Signs in first and opens the UI only if sign-in succeeds; on failure nothing is
            // shown.
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) =>
            {
                if (success)
                {
                    Social.Active.ShowLeaderboardUI();
                }
            });
        }
        else
        {
            Social.Active.ShowLeaderboardUI();
        }
    }

    public void ShowAchievement()
    {
        if (!Social.localUser.authenticated)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) =>
            {
                if (success)
                {
                    Social.Active.ShowAchievementsUI();
                }
            });
        }
        else
        {
            Social.Active.ShowAchievementsUI();
        }
    }


    //================================================================================ Function
    private void postAchievement(string key)
    {
        // An achievement already marked unlocked on this device is not reported again.
        if (PlayerPrefs.GetInt(key) == (int)GPGSAchievementState.UNLOCK)
        {
            Debug.Log("PlayerPrefs.GetInt(key) == AchievementState.UNLOCK");
            return;
        }

        Debug.Log("postAchievement " + key);
        if (!Social.localUser.authenticated)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) =>
            {
                if (success)
                {
                    // A progress value of 100 reports the achievement as fully unlocked.
                    Social.ReportProgress(key, 100f, (bool reportsuccess) =>
                    {
                        Debug.Log("postAchievement " + key + " / " + reportsuccess);
                        // The unlocked state is stored only after a successful report, so a failed
                        // or unauthenticated attempt is tried again on the next call.
                        if (reportsuccess)
                            PlayerPrefs.SetInt(key, (int)GPGSAchievementState.UNLOCK);
                    });
                }
            });
        }
        else
        {
            Social.ReportProgress(key, 100f, (bool reportsuccess) =>
            {
                Debug.Log("postAchievement " + key + " / " + reportsuccess);
                if (reportsuccess)
                    PlayerPrefs.SetInt(key, (int)GPGSAchievementState.UNLOCK);
            });
        }
    }
}

public class planetIDs
{
    // ID OF THE LEADERBORAD
    public const string LBUserRanking = "CgkI3vqWn9IOEAIQBw";
}

// Saved in PlayerPrefs under each achievement id; an unset key reads 0, so LOCK is 0.
public enum GPGSAchievementState
{
    LOCK = 0,
    UNLOCK = 1,
}
