/*
 * Handles in-app purchases through Unity IAP and checks them with the game server. On Start, every
 * shop row priced in cash is registered as a consumable under its StoreID for the Apple and Google
 * stores. The store controller is kept once OnInitialized runs. BuyProductID starts one purchase
 * at a time, guarded by IsBuying. ProcessPurchase sends the receipt payload to the server.
 * OnResponseBuyItem confirms the pending purchase for the returned item and passes the result to
 * the main UI.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;
using LitJson;

public class PLInAppPurchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set while a purchase is in flight. It is cleared when the product is unavailable, on an
    /// exception, in ProcessPurchase and in OnPurchaseFailed.
    /// </summary>
    private bool IsBuying = false;

    /// <summary>
    /// Static, so the controller and extensions set in OnInitialized are shared across instances
    /// and checked by IsInitialized.
    /// </summary>
    private static IStoreController storeController;
    private static IExtensionProvider extensionProvider;

    protected static System.WeakReference s_Instance = new System.WeakReference(null);
    void Awake()
    {
        s_Instance.Target = this;
    }

    void Start()
    {
        InitializePurchasing();
    }

    private bool IsInitialized()
    {
        return storeController != null && extensionProvider != null;
    }

    public void InitializePurchasing()
    {
        // Setup is skipped when the controller and extension provider are already set.
        if (IsInitialized())
        {
            Debug.Log("InAppPurchase is not initialized");
            return;
        }

        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        for ( int i=0; i<TGShopTable.Instance.m_Shops.Count; i++)
        {
            if (TGShopTable.Instance.m_Shops[i].Price.Type != Enums.ShopPriceType.Cash)
                continue;

            // The same StoreID is mapped for both stores, so the product id matches on each
            // platform.
            builder.AddProduct(TGShopTable.Instance.m_Shops[i].StoreID, ProductType.Consumable, new IDs()
            {
                { TGShopTable.Instance.m_Shops[i].StoreID, AppleAppStore.Name },
                { TGShopTable.Instance.m_Shops[i].StoreID, GooglePlay.Name },
            });
        }
        

        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProductID(string productId)
    {
        if (IsBuying) return;

        try
        {
            if (IsInitialized())
            {
                IsBuying = true;
                Product product = storeController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    storeController.InitiatePurchase(product);
                }
                else
                {
                    IsBuying = false;
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                // This branch does not set IsBuying, so a later call can try again.
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            IsBuying = false;
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    public void RestorePurchase()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restore runs only on iPhone and macOS players, through the Apple extension; other
        // platforms just log.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = extensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((bool result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    ////////////////////////////////// IStoreListener
    public void OnInitialized(IStoreController sc, IExtensionProvider ep)
    {
        Debug.Log("OnInitialized : PASS");

        storeController = sc;
        extensionProvider = ep;
    }

    public void OnInitializeFailed(InitializationFailureReason reason)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + reason);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        IsBuying = false;
        Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

        for (int i=0; i<TGShopTable.Instance.m_Shops.Count; i++)
        {
            // The purchased product is matched back to its shop row by StoreID; if no row matches,
            // no request is sent and the purchase is still returned as Complete.
            if (TGShopTable.Instance.m_Shops[i].StoreID == args.purchasedProduct.definition.id)
            {
                // IAP 결과를 서버로 보낸다
                JsonData receipt = JsonMapper.ToObject(args.purchasedProduct.receipt);
                TGWWW.Instance.RequestHttp(
                    new TGPacketBuyItem(TGShopTable.Instance.m_Shops[i].Index, true, (string)receipt["Payload"]),
                    new TGWWW.OnResponseDelegate(OnResponseBuyItem), true);
                break;
            }
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnResponseBuyItem ( bool Success, JsonData Recv)
    {
        if (Success)
        {
            // The server returns the shop index, which is turned back into a StoreID to find the
            // product to confirm.
            int ItemIndex = (int)Recv["index"];
            for (int i=0; i< TGShopTable.Instance.m_Shops.Count; i++)
            {
                if (TGShopTable.Instance.m_Shops[i].Index == ItemIndex)
                {
                    Product product = storeController.products.WithID(TGShopTable.Instance.m_Shops[i].StoreID);

                    storeController.ConfirmPendingPurchase(product);
                    break;
                }
            }
        }
        

        // The UI is told the result on success and on failure alike.
        PLMainUI.Instance.OnResponseBuyItem(Success, Recv);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        IsBuying = false;
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        // The failure reason is shown to the player as the text of its enum name.
        PLMsgBoxManager.Instance.Show(failureReason.ToString(), PLMsgBox.MsgBoxType.OK, null, null);

    }

    static public PLInAppPurchaser Instance
    {
        get { return (PLInAppPurchaser)s_Instance.Target; }
    }
}
