/*
 * Registers itself as the reachable instance and holds two string dictionaries, one for Korean and
 * one for English, which nothing here fills or reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class PLLocalization : MonoBehaviour
{


    // 한글 딕션
    private Dictionary<string, string> Korean = new Dictionary<string, string>();
    // 영어 딕션
    private Dictionary<string, string> English = new Dictionary<string, string>();



    protected static System.WeakReference s_Instance = new System.WeakReference(null);
    void Awake()
    {
        s_Instance.Target = this;
    }

    public static PLLocalization Instance
    {
        get { return (PLLocalization)s_Instance.Target; }
    }
}
