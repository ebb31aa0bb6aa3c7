/*
 * Keeps the player's level for each row of the artifact table and turns those levels into summed
 * bonus and discount rates. Awake registers the instance and fills one zero level per table row.
 * SetArtifact then overwrites those levels from the JSON keys a1, a2 and so on, so it must run
 * after Awake. Each Get method walks the table and picks the rows that have one effect. It then
 * adds the effect value of each owned artifact's current level. Callers multiply a base amount by
 * these sums.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class PLArtifact : MonoBehaviour
{
    /// <summary>
    /// Returns the live list rather than a copy, so a caller that changes it changes the stored
    /// levels.
    /// </summary>
    public List<int> ArtifactLevel
    {
        get { return _ArtifactLevel; }
    }

    List<int> _ArtifactLevel = new List<int>();
    public List<int> GetArtifactLevels()
    {
        return _ArtifactLevel;
    }

    /// <summary>
    /// The weak reference lets Instance reach the last awakened component without keeping it alive.
    /// Instance yields null before any Awake has run or once the object has been collected.
    /// </summary>
    protected static WeakReference s_Instance = new WeakReference(null);
    public static PLArtifact Instance
    {
        get { return (PLArtifact)s_Instance.Target; }
    }
    void Awake()
    {
        s_Instance.Target = this;
        InitTable();
    }
    public void SetArtifact(JsonData InArtifactData)
    {
        for (int i = 0; i < TGArtifactTable.Instance.m_Artifacts.Count; ++i)
        {
            // Index i maps to key a(i+1), so the first artifact reads a1. The list must already
            // hold one slot per row from InitTable, or the indexer throws.
            _ArtifactLevel[i] = (int)InArtifactData["a" + (i + 1)];
        }
    }


    private void InitTable()
    {
        for (int i = 0; i < TGArtifactTable.Instance.m_Artifacts.Count; ++i)
        {
            _ArtifactLevel.Add(0);
        }
    }
    public float GetDiscountBaseCampUpgrade()
    {
        float fTotalDiscount = 0;
        for (int i = 0; i < TGArtifactTable.Instance.m_Artifacts.Count; ++i)
        {
            if (TGArtifactTable.Instance.m_Artifacts[i].Effect == Enums.ArtifactEffect.BasecampUpgradeMinus)
            {
                // Level 0 means the artifact is not owned and has no row, while level k reads
                // Levelups[k-1]. For example, two matching artifacts at levels 1 and 3 with values
                // 0.05 and 0.15 sum to 0.2.
                if (ArtifactLevel[i] == 0)
                    continue;
                fTotalDiscount += TGArtifactTable.Instance.m_Artifacts[i].Levelups[ArtifactLevel[i] - 1].EffectValue;
            }
        }
        return fTotalDiscount;
    }

    public float GetDiscountBuildingUpgrade()
    {
        float fTotalDiscount = 0;
        for (int i = 0; i < TGArtifactTable.Instance.m_Artifacts.Count; ++i)
        {
            if (TGArtifactTable.Instance.m_Artifacts[i].Effect == Enums.ArtifactEffect.BuildingUpgradeMinus)
            {
                if (ArtifactLevel[i] == 0)
                    continue;
                fTotalDiscount += TGArtifactTable.Instance.m_Artifacts[i].Levelups[ArtifactLevel[i] - 1].EffectValue;
            }
        }
        return fTotalDiscount;
    }


    public float GetTapBonus()
    {
        float fTotalBonus = 0;
        for (int i = 0; i < TGArtifactTable.Instance.m_Artifacts.Count; ++i)
        {
            if (TGArtifactTable.Instance.m_Artifacts[i].Effect == Enums.ArtifactEffect.TapGainPlus)
            {
                if (ArtifactLevel[i] == 0)
                    continue;
                fTotalBonus += TGArtifactTable.Instance.m_Artifacts[i].Levelups[ArtifactLevel[i] - 1].EffectValue;
            }
        }
        return fTotalBonus;
    }
    public float GetTimeBonus()
    {
        float fTotalBonus = 0;
        for (int i = 0; i < TGArtifactTable.Instance.m_Artifacts.Count; ++i)
        {
            if (TGArtifactTable.Instance.m_Artifacts[i].Effect == Enums.ArtifactEffect.TimeGainPlus)
            {
                if (ArtifactLevel[i] == 0)
                    continue;
                fTotalBonus += TGArtifactTable.Instance.m_Artifacts[i].Levelups[ArtifactLevel[i] - 1].EffectValue;
            }
        }
        return fTotalBonus;
    }
    public float GetAttackBonus()
    {
        float fTotalBonus = 0;
        for (int i = 0; i < TGArtifactTable.Instance.m_Artifacts.Count; ++i)
        {
            if (TGArtifactTable.Instance.m_Artifacts[i].Effect == Enums.ArtifactEffect.PvPAttackPlus)
            {
                if (ArtifactLevel[i] == 0)
                    continue;
                fTotalBonus += TGArtifactTable.Instance.m_Artifacts[i].Levelups[ArtifactLevel[i] - 1].EffectValue;
            }
        }
        return fTotalBonus;
    }
}
