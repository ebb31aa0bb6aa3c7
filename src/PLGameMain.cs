/*
 * Runs the main-game loop that taps the screen for the player while an auto-tap shop item is
 * active. The AutoClick coroutine starts in Start. Every 0.1 seconds it asks PLMagicShop whether
 * an AutoTap item is running and, if so, sends PLTouching a random screen point. It also holds the
 * time the last skill was used, for readers of LastSkillTime and SkillCoolTime.
 */
using UnityEngine;
using System.Collections;

public class PLGameMain : MonoBehaviour
{
    private System.DateTime _LastSkillTime;
    private int _SkillCoolTime = 5;
    public int SkillCoolTime { get { return _SkillCoolTime; } }

    public System.DateTime LastSkillTime { get { return _LastSkillTime; } }

    protected static System.WeakReference s_Instance = new System.WeakReference(null);
    void Awake()
    {
        s_Instance.Target = this;

        // Set five minutes back so that LastSkillTime reads as long past before Start; AutoClick
        // then sets it to the current time when it starts.
        _LastSkillTime = System.DateTime.Now - new System.TimeSpan(0, 5, 0);
    }

    void Start()
    {
        StartCoroutine(AutoClick());
    }

    IEnumerator AutoClick()
    {
        _LastSkillTime = System.DateTime.Now;
        
        while (true)
        {
            if (PLMagicShop.Instance.IsAutoClick())
            {
                // The int overload of Random.Range excludes its maximum, so x falls in 0 to
                // width-1 and y in 0 to height-1.
                Vector3 RandomPos = new Vector3(Random.Range(0, Screen.width), Random.Range(0, Screen.height), 0);

                PLTouching.Instance.ProcessTouchEvent(RandomPos);
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    static public PLGameMain Instance
    {
        get { return (PLGameMain)s_Instance.Target; }
    }
}
