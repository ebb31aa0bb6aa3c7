/*
 * Holds the player's building levels and prices building and base camp upgrades from the level
 * tables. Awake registers the instance and fills BuildingMax zero levels. SetBuilding then
 * overwrites those levels from the JSON keys b1, b2 and so on. Product and price values are stored
 * as strings and parsed to double on each call. Prices are reduced by the matching artifact
 * discount rate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class PLBuilding : MonoBehaviour
{
    public List<int> BuildingLevel
    {
        get { return _BuildingLevel; }
    }

    List<int> _BuildingLevel = new List<int>();

    public List<int> GetBuildingLevels()
    {
        return _BuildingLevel;
    }

    protected static WeakReference s_Instance = new WeakReference(null);
    public static PLBuilding Instance
    {
        get { return (PLBuilding)s_Instance.Target; }
    }

    /// <summary>
    /// Works on any level list, not only the stored one, and skips null table rows; a level of 0
    /// adds nothing. For example, levels [0, 2] add only the second row's Levelups[1].Product, such
    /// as 50.
    /// </summary>
    public double GetTotalProduct(List<int> InBuildingLevels)
    {
        double Product = 0.0d;
        for (int i = 0; i < TGBuildingsTable.Instance.m_BuildingTables.Count; ++i)
        {
            TGBuildingsTable.BuildingTable BuildingTable = TGBuildingsTable.Instance.m_BuildingTables[i];
            if (BuildingTable == null)
                continue;

            int Level = InBuildingLevels[i];
            if (Level == 0)
            {
                Product += 0;
            }
            else
            {
                Product += double.Parse(BuildingTable.Levelups[Level - 1].Product);
            }
        }
        return Product;
    }

    /// <summary>
    /// InIndex is the building index; its stored level selects the Levelups row.
    /// </summary>
    public double GetBuildingProduct(int InIndex)
    {
        int Level = _BuildingLevel[InIndex];

        if (Level == 0)
            return 0.0d;

        TGBuildingsTable.BuildingTable BuildingTable = TGBuildingsTable.Instance.m_BuildingTables[InIndex];
        return double.Parse(BuildingTable.Levelups[Level - 1].Product);
    }

    void Awake()
    {
        s_Instance.Target = this;
        InitTable();
    }
    public void SetBuilding(JsonData InBuildingData)
    {
        for (int i = 0; i < PLUtil.BuildingMax; ++i)
        {
            _BuildingLevel[i] = (int)InBuildingData["b" + (i + 1)];
        }

    }

    private void InitTable()
    {
        for (int i = 0; i < PLUtil.BuildingMax; ++i)
        {
            _BuildingLevel.Add(0);
        }
    }

    public double GetBaseCampPrice(int InIndex, int InLevel)
    {
        TGBasecampTable.BaseTable Basetable = TGBasecampTable.Instance.m_BaseTables[InIndex];
        // Reads Levelups[InLevel - 1], so InLevel starts at 1. A price of 1000 with a 0.2 discount
        // comes to 800.
        double OriginalPrice = double.Parse(Basetable.Levelups[InLevel - 1].Price);

        float DiscountRate = PLArtifact.Instance.GetDiscountBaseCampUpgrade();

        return OriginalPrice - (OriginalPrice * DiscountRate);
    }
    public double GetBuildingPrice(int InIndex, int InLevel)
    {
        TGBuildingsTable.BuildingTable Basetable = TGBuildingsTable.Instance.m_BuildingTables[InIndex];

        // Reads Levelups[InLevel] rather than InLevel - 1. When no such row exists, the price is
        // 0.
        if (InLevel >= Basetable.Levelups.Count)
            return 0;

        double OriginalPrice = double.Parse(Basetable.Levelups[InLevel].Price);

        float DiscountRate = PLArtifact.Instance.GetDiscountBuildingUpgrade();

        return OriginalPrice - (OriginalPrice * DiscountRate);
    }
}
