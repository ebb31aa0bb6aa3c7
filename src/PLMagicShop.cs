/*
 * Tracks timed magic-shop items that are active and totals their effects. AddShopItem and
 * RecoverShopItem add an entry that ends at a point on the realtimeSinceStartup clock. Update
 * removes entries whose end has passed. The Get*Bonus methods sum the EffectValue of the active
 * entries for one effect type. IsAutoClick reports whether any AutoTap item is active. CheckAdd
 * adds an item only when IsAvailable allows it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PLMagicShop : MonoBehaviour
{
    public class ShopRunningItem
    {
        /// <summary>
        /// Holds the end time on the realtimeSinceStartup clock, not the seconds left. For example,
        /// a 60-second item added at 100 s stores 160.
        /// </summary>
        public float RemainTime;
        public int ShopItemIndex;
    }

    [System.NonSerialized][HideInInspector] public List<ShopRunningItem> RunningItem = new List<ShopRunningItem>();

    protected static System.WeakReference s_Instance = new System.WeakReference(null);
    void Awake()
    {
        s_Instance.Target = this;
    }

    public ShopRunningItem GetRunningItem ( int InIndex )
    {
        for (int i=0; i< RunningItem.Count; i++)
        {
            if (RunningItem[i].ShopItemIndex == InIndex)
            {
                return RunningItem[i];
            }
        }

        return null;
    }

    public bool IsAvailable (int InIndex)
    {
        // Only checks whether the crystals cover the price; no crystals are taken anywhere in this
        // class.
        if (TGMagicshopTable.Instance.GetMagicShop(InIndex).Use.Price > PLData.Instance.PlanetCristal)
        {
            return false;
        }
        
        // At most one entry per shop index may be active, so a running item cannot be stacked
        // through CheckAdd.
        for (int i=0; i<RunningItem.Count; i++)
        {
            if (RunningItem[i].ShopItemIndex == InIndex)
            {
                return false;
            }
        }

        return true;
    }

    public void AddShopItem(int InIndex)
    {
        TGMagicshopTable.MagicShop Shop = TGMagicshopTable.Instance.GetMagicShop(InIndex);
        ShopRunningItem NewItem = new ShopRunningItem();
        // realtimeSinceStartup ignores time scale, so items still count down while the game is
        // paused.
        NewItem.RemainTime = Time.realtimeSinceStartup + Shop.Use.Duration;
        NewItem.ShopItemIndex = InIndex;

        RunningItem.Add(NewItem);
    }

    public void RecoverShopItem(int InIndex , int InRemainTime)
    {
        TGMagicshopTable.MagicShop Shop = TGMagicshopTable.Instance.GetMagicShop(InIndex);
        ShopRunningItem NewItem = new ShopRunningItem();
        // Used to restore an item with its remaining seconds, so the end is now plus those seconds
        // and not the table duration.
        NewItem.RemainTime = Time.realtimeSinceStartup + InRemainTime;
        NewItem.ShopItemIndex = InIndex;

        RunningItem.Add(NewItem);
    }
    public void CheckAdd(int InIndex)
    {
        if (IsAvailable(InIndex))
        {
            AddShopItem(InIndex);

        }
    }

    //================================================================================ Unity Function
    private void Update()
    {
        // The loop walks backwards so that removing an entry does not skip the next one.
        for (int i=RunningItem.Count - 1; i>=0; i--)
        {
            if (RunningItem[i].RemainTime < Time.realtimeSinceStartup)
            {
                RunningItem.Remove(RunningItem[i]);
            }
        }
    }

    //================================================================================ Helper Function
    public float GetTapBonus()
    {
        // Returns 0 when nothing is active. Two active TapGainMultiply items worth 0.5 and 1.0
        // give 1.5.
        float Result = 0;
        for (int i=0; i<RunningItem.Count; i++)
        {
            TGMagicshopTable.MagicShop Shop = TGMagicshopTable.Instance.GetMagicShop(RunningItem[i].ShopItemIndex);
            if (Shop.Effect == Enums.EngineeringEffect.TapGainMultiply)
            {
                Result += Shop.EffectValue;
            }
        }

        return Result;
    }

    public float GetTimeBonus()
    {
        float Result = 0;
        for (int i = 0; i < RunningItem.Count; i++)
        {
            TGMagicshopTable.MagicShop Shop = TGMagicshopTable.Instance.GetMagicShop(RunningItem[i].ShopItemIndex);
            if (Shop.Effect == Enums.EngineeringEffect.TimeGainMultiply)
            {
                Result += Shop.EffectValue;
            }
        }

        return Result;
    }

    public float GetSpeedBonus()
    {
        float Result = 0;
        for (int i = 0; i < RunningItem.Count; i++)
        {
            TGMagicshopTable.MagicShop Shop = TGMagicshopTable.Instance.GetMagicShop(RunningItem[i].ShopItemIndex);
            if (Shop.Effect == Enums.EngineeringEffect.TimeSpeed)
            {
                Result += Shop.EffectValue;
            }
        }

        return Result;
    }

    public bool IsAutoClick()
    {
        // True as soon as any active entry has the AutoTap effect.
        for (int i = 0; i < RunningItem.Count; i++)
        {
            TGMagicshopTable.MagicShop Shop = TGMagicshopTable.Instance.GetMagicShop(RunningItem[i].ShopItemIndex);
            if (Shop.Effect == Enums.EngineeringEffect.AutoTap)
            {
                return true;
            }
        }

        return false;
    }

    static public PLMagicShop Instance
    {
        get { return (PLMagicShop)s_Instance.Target; }
    }
}
