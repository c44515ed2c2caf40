/*
 * Sells consumable store products. Start asks GameSparks for the product list and keeps each
 * entry's unity, ios and android identifiers. SetupIAPStore then registers these with Unity IAP.
 * When Unity IAP calls OnInitialized, MenuUIController spawns one store button per product, and a
 * click starts a purchase. ProcessPurchase sends the receipt to GameSparks and confirms the
 * purchase and raises RefreshEvent once the server accepts it. All these callbacks share
 * popupPanel, so each new status or notice closes the previous one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System;
using GameSparks.Core;

/// <summary>
/// In-app-purchasing purchaser.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    private static IAPManager instance = null;
    public static IAPManager Instance
    {
        get { return instance; }
    }

    public delegate void RefreshEventHandler();
    // Event for refreshing UI
    public event RefreshEventHandler RefreshEvent;

    private void Awake()
    {
        if (instance == null) { instance = this; }
    }

    // Unity IAP objects
    private IStoreController controller;
    private IExtensionProvider extensions;

    private PopupPanel popupPanel;

    // Reference to each product detail provided by GameSparks
    public List<ProductDetail> productDetails;

    // Reference to main menu manager
    public MenuUIController menuManager;

    /// <summary>
    /// Guards against building the store twice if the GameSparks callback runs more than once.
    /// </summary>
    private bool isFetchProducts = false;

    // Use this for initialization
    void Start () {
        productDetails = new List<ProductDetail>();

        // Send an event via GameSparks to retrieve the product details
        new GameSparks.Api.Requests.LogEventRequest()
        .SetEventKey("GET_IAP_LIST")
        .Send((response) => {
            if (!response.HasErrors)
            {
                // Check whether it has fetch products before
                if (!isFetchProducts)
                {
                    isFetchProducts = true;

                    // Each entry of the "response" list is read for its "unity", "ios" and
                    // "android" strings.
                    var productList = response.ScriptData.GetGSDataList("response");

                    // This indexes the first entry directly, so an empty product list throws here
                    // and SetupIAPStore is not reached.
                    Debug.LogFormat("{0} {1}", "ios:", productList[0].GetString("ios"));

                    for (var i = 0; i < productList.Count; i++)
                    {
                        ProductDetail productDetail = new ProductDetail(productList[i].GetString("unity"), productList[i].GetString("ios"), productList[i].GetString("android"));
                        productDetails.Add(productDetail);
                    }

                    Debug.Log(string.Format("{0} {1}", "product count", productDetails.Count));

                    SetupIAPStore(productDetails);
                }
            }
        });
    }

    /// <summary>
    /// Sets up IAP store with product details provided by GameSparks
    /// </summary>
    /// <param name="products"> Product detail provided by GameSparks </param>
    public void SetupIAPStore(List<ProductDetail> products)
    {
        Debug.Log("Running IAP Manager");
        // Each product is registered as consumable, mapping one cross-platform id to its Apple and
        // Google store ids; Unity IAP then replies through OnInitialized or OnInitializeFailed.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        for (var i = 0; i < products.Count; i++)
        {
            builder.AddProduct(
            products[i].unity,
            ProductType.Consumable,
            new IDs
            {
                { products[i].ios, AppleAppStore.Name },
                { products[i].android, GooglePlay.Name }
            });
        }

        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        this.controller = controller;
        this.extensions = extensions;

        // The loop walks productDetails rather than controller.products, so only products from the
        // GameSparks list get buttons, in that list's order.
        for(var i=0; i<productDetails.Count; i++){

            var product = controller.products.WithID(productDetails[i].unity);
            var productData = product.metadata;

            // Create a new button for the store list
            IAPListItem listItem = menuManager.createIAPButton();
            listItem.unityProductID = productDetails[i].unity;
            listItem.titleText.text = productData.localizedTitle;
            listItem.descriptionText.text = productData.localizedDescription;
            listItem.priceText.text = productData.localizedPriceString;

            // listItem is declared inside the loop, so each lambda captures its own row and buys
            // that row's product id.
            listItem.button.onClick.AddListener(() => { OnPurchaseClicked(listItem.unityProductID); });
        }
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{		
        // Only purchases that carry a receipt are forwarded; the receipt is parsed as Google Play
        // purchase data and sent to GameSparks with its signature.
        if (e.purchasedProduct.hasReceipt) {
			var purchaseData = new GooglePurchaseData (e.purchasedProduct.receipt);

			new GameSparks.Api.Requests.GooglePlayBuyGoodsRequest()
				.SetSignature(purchaseData.inAppDataSignature)
				.SetSignedData(purchaseData.inAppPurchaseData)
				.Send((response) => {
					if (!response.HasErrors)
					{
						Debug.Log(string.Format("{0} {1}", "bought items", response.BoughtItems.ToString()));
                        // The pending purchase is confirmed to Unity IAP only after GameSparks
                        // accepts the receipt without errors.
                        controller.ConfirmPendingPurchase(e.purchasedProduct);
                        Debug.Log("Send purchase confirmation back to Unity IAP");
                        if (RefreshEvent != null)
                        {
                            RefreshEvent();
                            Debug.Log("Refresh");
                        }
                        // Close popup panel
                        if (popupPanel != null)
                        {
                            popupPanel.Close();
                        }
                        // Show notification popup panel
                        popupPanel = PopupSpawner.Instance.SpawnNotificationPopup("The item has been bought.");
					}
					else
					{
                        // Handle errors
                        Debug.LogError("GooglePlayBuyGoodsRequest has errors in response");
					}
				});

			// Complete is returned at once, while ConfirmPendingPurchase runs later in the
			// GameSparks callback; a purchase without a receipt stays Pending.
			return PurchaseProcessingResult.Complete;
		} else {
			return PurchaseProcessingResult.Pending;
		}
		
	}


	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
        // Any open status popup is replaced by a failure notice; the failure reason is not shown.
        if (popupPanel != null)
        {
            popupPanel.Close();
        }
        popupPanel = PopupSpawner.Instance.SpawnNotificationPopup("Purchase failed.");
	}

    /// <summary>
    /// Raises the purchase clicked event.
    /// </summary>
    /// <param name="productID">Product ID.</param>
    public void OnPurchaseClicked(string productID)
	{
        // The status popup is kept in popupPanel so the purchase callbacks can close it; buttons
        // exist only after OnInitialized, so controller is already set here.
        popupPanel = PopupSpawner.Instance.SpawnStatusPopup("Connecting to store...");
		controller.InitiatePurchase(productID);
	}

}

/// <summary>
/// In-app-purchasing product detail model class
/// </summary>
public class ProductDetail
{
    /// <summary>
    /// Holds one product's cross-platform id (unity) and its Apple and Google store ids.
    /// </summary>
    public ProductDetail(string unity, string ios, string android)
    {
        this.unity = unity;
        this.ios = ios;
        this.android = android;
    }

    public string unity { get; set; }
    public string ios { get; set; }
    public string android { get; set; }
}
