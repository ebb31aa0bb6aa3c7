/*
 * Sets up and animates the enemy planet shown in a battle. Awake registers the instance, hides the
 * nine base camp children and records each one's scale. It also maps every building table row to
 * the child named by that row's Icon. Start parses the target's level, building levels and
 * artifact levels from JSON strings held by PLData. It then shows the buildings with a level above
 * 0 and reveals the one camp that matches the enemy level. The public methods run short tweens or
 * coroutines for camp pulses, building pop-ups, rotating the planet back and camera moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class PLBattleMain : MonoBehaviour
{
    const int BaseCampMax = 9;

    /// <summary>
    /// This is always the Elec_00 child, whichever camp Start revealed.
    /// </summary>
    public GameObject BaseCampObj { get { return BaseCamp[0]; } }

    public Camera MainCamera;
    public GameObject PlanetObject;

    GameObject[] BaseCamp = new GameObject[BaseCampMax];
    /// <summary>
    /// The scales are saved before any tween runs, so BaseCampClick pulses around the size each
    /// camp had at Awake.
    /// </summary>
    Vector3[] BaseCampScale = new Vector3[BaseCampMax];

    List<GameObject> PlanetObjectList = new List<GameObject>();

    Quaternion OriginalPlanetRot;
    long EnemyPlanetLevel;
    List<int> EnemyBuildingLevel = new List<int>();
    List<int> EnemyArtifactLevel = new List<int>();

    protected static System.WeakReference s_Instance = new System.WeakReference(null);
    public static PLBattleMain Instance
    {
        get { return (PLBattleMain)s_Instance.Target; }
    }
    void Awake()
    {
        s_Instance.Target = this;
        for (int i = 0; i < BaseCampMax; ++i)
        {
            // Children are found by zero-padded name, Elec_00 through Elec_08. Each one is used at
            // once, so each must exist.
            BaseCamp[i] = PLUtil.GetChild(transform, "Elec_" + i.ToString("00"));
            BaseCampScale[i] = BaseCamp[i].transform.localScale;
            BaseCamp[i].SetActive(false);
        }

        for (int i = 0; i < TGBuildingsTable.Instance.m_BuildingTables.Count; ++i)
        {
            PlanetObjectList.Add(PLUtil.GetChild(transform, TGBuildingsTable.Instance.m_BuildingTables[i].Icon));
        }
    }

    void Start()
    {
        //적 행성 초기화
        JsonData EnemyData = JsonMapper.ToObject(PLData.Instance.BattleTarget);
        JsonData EnemyBuildingData = JsonMapper.ToObject(PLData.Instance.BattleTargetBuilding);
        JsonData EnemyArtifactData = JsonMapper.ToObject(PLData.Instance.BattleTargetArtifact);

        EnemyPlanetLevel = (long)EnemyData["level"];

        for (int i = 0; i < PLUtil.BuildingMax; ++i)
        {
            // Keys run from b1 upward. The display loop below indexes this list by building table
            // row, so BuildingMax must cover the table's row count.
            EnemyBuildingLevel.Add((int)EnemyBuildingData["b" + (i + 1)]);
        }

        for (int i = 0; i < PLUtil.ArtifactMax; ++i)
        {
            EnemyArtifactLevel.Add((int)EnemyArtifactData["a" + (i + 1)]);
        }

        for (int i = 0; i < TGBuildingsTable.Instance.m_BuildingTables.Count; ++i)
        {
            int Level = EnemyBuildingLevel[i];
            if (Level > 0)
            {
                GetBuildingObject(i).SetActive(true);
            }
            else
            {
                GetBuildingObject(i).SetActive(false);
            }
        }

        BaseCamp[PLUtil.GetBaseCampIndex(EnemyPlanetLevel)].SetActive(true);

        // The rotation is captured after setup so that OnRotateOriginal can return the planet to
        // this pose.
        OriginalPlanetRot = PlanetObject.transform.localRotation;
    }

    public GameObject GetBuildingObject(int InIndex)
    {
        return PlanetObjectList[InIndex];
    }

    public void OnRotateOriginal()
    {
        Quaternion FromQuat = PlanetObject.transform.localRotation;
        Quaternion ToQuat = OriginalPlanetRot;

        StartCoroutine(RotPlanet(FromQuat, ToQuat, 0.5f));
    }

    IEnumerator RotPlanet(Quaternion InFrom, Quaternion InEnd, float InTime)
    {
        float AccumTime = 0;
        // The Lerp factor is AccumTime * Speed and runs from 0 to 1 over InTime; with 0.5 seconds,
        // Speed is 2. The loop stops before the factor reaches 1, so the final assignment snaps
        // exactly to InEnd.
        float Speed = 1 / InTime;
        while (AccumTime < InTime)
        {
            PlanetObject.transform.localRotation = Quaternion.Lerp(InFrom, InEnd, AccumTime * Speed);
            yield return new WaitForEndOfFrame();
            AccumTime += Time.deltaTime;
        }
        PlanetObject.transform.localRotation = InEnd;

        yield break;
    }

    public void PlayBaseCamp()
    {
        StartCoroutine(BaseCampClick());
    }
    IEnumerator PopupBuilding(int InIndex)
    {
        GameObject BuildingObject = GetBuildingObject(InIndex);

        BuildingObject.transform.localScale = Vector3.zero;
        // The building overshoots toward 1.5 over 0.2 seconds. At 0.1 seconds, the second Begin
        // starts a new tween toward 1 from whatever scale the first has reached.
        TweenScale.Begin(BuildingObject, 0.2f, new Vector3(1.5f, 1.5f, 1.5f)).animationCurve = PLData.Instance.PopupCurve;

        yield return new WaitForSeconds(0.1f);
        TweenScale.Begin(BuildingObject, 0.2f, Vector3.one).animationCurve = PLData.Instance.PopupCurve;
        yield break;
    }

    public void RefreshBuildings()
    {

        for (int i = 0; i < TGBuildingsTable.Instance.m_BuildingTables.Count; ++i)
        {
            int Level = EnemyBuildingLevel[i];
            if (Level > 0)
            {
                // Only buildings that were hidden get the pop-up, so a refresh leaves visible ones
                // untouched.
                if (!GetBuildingObject(i).activeSelf)
                    StartCoroutine(PopupBuilding(i));
                GetBuildingObject(i).SetActive(true);
            }
            else
            {
                GetBuildingObject(i).SetActive(false);
            }
        }
    }

    /// <summary>
    /// Pulses the enemy camp that Start shows, relative to that camp's own stored scale.
    /// </summary>
    IEnumerator BaseCampClick()
    {
        int BaseCampIndex = PLUtil.GetBaseCampIndex(EnemyPlanetLevel);
        TweenScale.Begin(BaseCamp[BaseCampIndex], 0.1f, BaseCampScale[BaseCampIndex] * 1.1f).animationCurve = PLData.Instance.PopupCurve;
        yield return new WaitForSeconds(0.1f);
        TweenScale.Begin(BaseCamp[BaseCampIndex], 0.1f, BaseCampScale[BaseCampIndex]).animationCurve = PLData.Instance.PopupCurve;

        yield break;
    }

    public void DownCamera()
    {
        StartCoroutine(MoveCamera(new Vector3(0, -2.5f, -12.5f)));
    }
    public void BackupCamera()
    {
        StartCoroutine(MoveCamera(new Vector3(0, 0, -10)));
    }
    IEnumerator MoveCamera(Vector3 InPos)
    {
        // The tween runs on its own after Begin, so the coroutine ends at once. Both camera calls
        // move the camera over 0.5 seconds.
        TweenPosition.Begin(MainCamera.gameObject, 0.5f, InPos);
        yield break;
    }
}
