/*
 * Keeps the screen from dimming while this object is awake, and registers the instance.
 */
using UnityEngine;

public class PLLoginMain : MonoBehaviour
{
    protected static System.WeakReference s_Instance = new System.WeakReference(null);
    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        s_Instance.Target = this;
    }

    static public PLLoginMain Instance
    {
        get { return (PLLoginMain)s_Instance.Target; }
    }
}
