/*
 * Runs in-app purchases through Unity IAP as a single persistent instance, registering every
 * diamond product from DiamondManager as consumable. A purchase is never completed when the store
 * reports it. Instead, ProcessPurchase, and OnInitialized for products that already hold a
 * receipt, add the product to pendingProducts, send the rewritten receipt JSON to the gateway's
 * VerifyPurchase and leave it Pending. ConfirmPendingPurchase later closes the transaction by ID
 * and grants the paid and free diamonds. PrepareForBuy must come before the parameterless
 * BuyDiamond, which blocks the screen until a failure path or the purchase flow releases it.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MiniJSON;

/// <summary>
/// Sample purchasing code shows how to use the 'IAP Service' to issue purchases. 'IAP Service'
/// conceals provider specific implementation (e.g. Google Play Store, Mac App Store, Microsoft
/// Windows Store, Amazon App Store).
/// </summary>
public class IAPManager : MonoBehaviour , IStoreListener
{
	private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    /// <summary>
    /// Products returned as Pending and not yet confirmed. The list is static, so it outlives scene
    /// changes along with the controller.
    /// </summary>
    private static List<Product> pendingProducts = new List<Product>();
	
	
    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable";
    public static string kProductIDSubscription = "subscription";

	public static string productIDDiamond001 = "com.melvino.hitomi.diamond001";
	public static string productIDDiamond001_IOS = "com.melvino.hitomi.diamond0001";
	public static string productIDDiamond006 = "com.melvino.hitomi.diamond006";
	public static string productIDDiamond012 = "com.melvino.hitomi.diamond012";
	public static string productIDDiamond030 = "com.melvino.hitomi.diamond030";
	public static string productIDDiamond060 = "com.melvino.hitomi.diamond060";
	public static string productIDDiamond080 = "com.melvino.hitomi.diamond080";
	public static string productIDDiamond150 = "com.melvino.hitomi.diamond150";
    
	private static string kProductNameAppleSubscription = "com.melvino.hitomi";
    private static string kProductNameGooglePlaySubscription  = "com.melvino.hitomi";

	/// <summary>
	/// Set by PrepareForBuy and read by the parameterless BuyDiamond; it stays empty until
	/// prepared.
	/// </summary>
	private string preparedProductId = string.Empty;

	private void Awake()
	{
		// A copy created on a later scene load destroys itself, keeping one instance and one store
		// listener.
		if( DontDestroyManager.IsExist(this.gameObject.name) )
		{
			Debug.Log("is exist IAP");
			Destroy (this.gameObject);
			return;
		}
			
		DontDestroyOnLoad(this.gameObject);
		DontDestroyManager.AddDontDestroyObject(this.gameObject);
		ManagerList.IAPManager = this;
	}
	
    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            this.InitializePurchasing();
        }
    }
    
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        
        // Initialization is asynchronous: the result arrives in OnInitialized or
        // OnInitializeFailed, and purchases take the not-initialized branch until then.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach(DiamondManager.DiamondInfo info in DiamondManager.Instance.GetDiamondList())
		{
			builder.AddProduct(info.productID,ProductType.Consumable);
		}


		UnityPurchasing.Initialize(this, builder);
    }
    
    
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

	public void PrepareForBuy(string productId)
	{
		preparedProductId = productId;
	}
    
    public void BuyDiamond()
    {
        Debug.Log("BuyDiamond : " + preparedProductId);
		ManagerList.PopupManager.PopupDisablePanel();
		ManagerList.PopupManager.SetLoadingText(true, "処理中．．．");
        BuyProductID(preparedProductId);
    }

	public void BuyDiamond(string productId)
	{
		BuyProductID(productId);
	}
    
    public void BuyConsumable()
    {
        this.BuyProductID(kProductIDConsumable);
    }
    
    
    public void BuyNonConsumable()
    {
        this.BuyProductID(kProductIDNonConsumable);
    }
    
    public void BuySubscription()
    {
        this.BuyProductID(kProductIDSubscription);
    }
    
    
    private void BuyProductID(string productId)
    {
        if (this.IsInitialized())
        {
            // WithID returns null for an ID not registered in InitializePurchasing, which takes
            // the failure branch and closes the loading UI.
            Product product = m_StoreController.products.WithID(productId);
            
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: {0}", product.definition.id));
                Debug.Log(string.Format("Purchasing product asychronously: {0}", ManagerList.UserManager.UserID));
                
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				ManagerList.PopupManager.CloseDisablePanel();
				ManagerList.PopupManager.SetLoadingText(false, "通信中．．．");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
			ManagerList.PopupManager.CloseDisablePanel();
			ManagerList.PopupManager.SetLoadingText(false, "通信中．．．");
        }
    }
    
    
    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        
        // Explicit restore runs only on iOS and macOS; other platforms just log.
        if (Application.platform == RuntimePlatform.IPhonePlayer || 
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    
    public void ConfirmPendingPurchase(string transactionID)
    {            
        // Only the first product with a matching transaction ID is handled, and an unknown ID does
        // nothing.
        foreach(Product product in pendingProducts)
        {
            if(product.transactionID.Equals(transactionID))
            {
                m_StoreController.ConfirmPendingPurchase(product);
				// storeSpecificId is the key used to look up the DiamondInfo, so it must match the
				// IDs DiamondManager returns.
				string productId = product.definition.storeSpecificId;
				
                // The break that follows is required, because continuing the foreach after Remove
                // would throw once the list has changed.
                pendingProducts.Remove(product);
                
                ManagerList.PopupManager.CloseDiamond();

                DiamondManager.DiamondInfo info = DiamondManager.Instance.GetDiamondInfo(productId);
				DiamondManager.Instance.Increment(info.diamond, DiamondManager.PaidCoin, true, false);
				DiamondManager.Instance.Increment(info.free_diamond, DiamondManager.FreeCoin, true, false);
				// The popup shows the sum, so 30 paid plus 5 free displays 35.
				string num = (info.diamond + info.free_diamond).ToString();
                ManagerList.PopupManager.Popup(string.Format("ダイヤモンドを{0}個\n購入しました", num));


				DiamondManager.Instance.UpdateNum();
                
                break;
            }
        }
    }
    
    //  
    // --- IStoreListener
    //
    
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");
        
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
        
        // Restore purchases on start
        this.RestorePurchases();
        
        // Products that already hold a receipt at startup are queued and sent for verification
        // again, the same way as a new purchase.
        foreach(Product product in controller.products.all){
            if(product.hasReceipt){
                reaskReceipt(product);
            }
        }
    }

    private void reaskReceipt(Product product){
        Debug.Log("can restore " + product.receipt);
        pendingProducts.Add(product);
        string purchaseData = formatReceipt(product);
		ManagerList.RalvaliaGateway.VerifyPurchase(purchaseData);
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sleeping and retrying.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Returning Pending leaves the transaction open in the store until ConfirmPendingPurchase; no
    /// diamonds are granted here.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
		Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.storeSpecificId));

		Debug.Log(args.purchasedProduct.receipt);

		pendingProducts.Add(args.purchasedProduct);
        
        // format new json data, and send to server.
        string purchaseData = formatReceipt(args.purchasedProduct);

		ManagerList.PopupManager.SetLoadingText(false, "通信中．．．");
        ManagerList.RalvaliaGateway.VerifyPurchase(purchaseData);

        return PurchaseProcessingResult.Pending;
    }

    private string formatReceipt(Product product)
    {
        // The receipt JSON is parsed into a dictionary, logged key by key, then extended before
        // being serialized again.
        var receipt_ht = (IDictionary)Json.Deserialize(product.receipt);
        foreach(string key in receipt_ht.Keys)
        {
            Debug.Log(key + " : "+ receipt_ht[key]);
        }

        // A receipt from the fake store is relabelled GooglePlay before it is sent.
        if(receipt_ht["Store"].Equals("fake")){
            receipt_ht["Store"] = "GooglePlay";
        }

        // Add throws if the receipt already has a UserID or ProductID key.
        receipt_ht.Add("UserID", ManagerList.UserManager.UserID);
		receipt_ht.Add("ProductID", product.definition.storeSpecificId);

        string purchaseData = Json.Serialize(receipt_ht);
        Debug.Log(purchaseData );

        return purchaseData;
    }

    /// <summary>
    /// Same as the overload above but takes a raw receipt string and adds no ProductID.
    /// </summary>
    private string formatReceipt(string receipt){
        var receipt_ht = (IDictionary)Json.Deserialize(receipt);
        foreach(string key in receipt_ht.Keys)
        {
            Debug.Log(key + " : "+ receipt_ht[key]);
        }
        
        if(receipt_ht["Store"].Equals("fake")){
            receipt_ht["Store"] = "GooglePlay";
        }
        
        receipt_ht.Add("UserID", ManagerList.UserManager.UserID);
        
        string purchaseData = Json.Serialize(receipt_ht);
        Debug.Log(purchaseData );
        
        return purchaseData;
    }

    public static string ConvertEncoding(
        string src,
        Encoding fromEnc,
        Encoding toEnc)
      {
         // The text is encoded with fromEnc, converted to toEnc bytes and decoded. Characters that
         // toEnc cannot represent follow its fallback.
         byte[] srcBytes = fromEnc.GetBytes(src);
         byte[] destBytes = Encoding.Convert(
               fromEnc,
               toEnc,
               srcBytes);
         string dest = toEnc.GetString(destBytes);

         return dest;
      }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sleeping and retrying.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		// Clears the loading text and the blocking panel so the screen is usable again. This path
		// adds nothing to pendingProducts.
		ManagerList.PopupManager.SetLoadingText(false, "通信中．．．");
		ManagerList.PopupManager.CloseDisablePanel();
    }
}
