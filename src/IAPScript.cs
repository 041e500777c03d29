/*
 * Runs an in-game store panel that pages through three pairs of sub-panels, spends gems directly
 * on some upgrades, and sells real-money products through Unity IAP. Start connects to the store
 * once, using a static controller that all instances share. BuyProductID only starts a purchase
 * after OnInitialized has stored that controller. The reward comes later, asynchronously, in
 * ProcessPurchase, which matches the product id, applies the reward, saves and reports the
 * purchase Complete. Gem-priced upgrades instead check the balance, subtract, set the unlock, save
 * and refresh the resource text straight away.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using UnityEngine.UI;
using UnityEngine.Advertisements; 

public class IAPScript : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so the store connection outlives this panel (CloseClick destroys it) and any later
    /// panel reuses it; Start only initializes while this is still null.
    /// </summary>
    private static IStoreController m_StoreController;         
    private static IExtensionProvider m_StoreExtensionProvider; 

    /// <summary>
    /// Each id is registered in InitializePurchasing and compared ordinally (case-sensitive) in
    /// ProcessPurchase, so a product only works if its id appears in both places.
    /// </summary>
    private const string GEMS75 = "gems75";
    private const string GEMS450 = "gems450"; 
    private const string GEMS1000 = "gems1000"; 
    private const string BOOST50 = "boost50"; 

    private const string INSTACLAIM = "instaclaim"; 
    private const string GOLD50 = "gold50"; 
    private const string MEGABOOST = "3megaboost"; 
    private const string WHEELUPGRADE = "wheelupgrade"; 
    /// <summary>
    /// Page number from 1 to 3 that SetPanel maps to a pair of panels; the arrows keep it in range
    /// by hiding the button at each end, not by clamping the value.
    /// </summary>
    int currentIndex = 1; 

    /// <summary>
    /// One-time unlock paid in gems, not through the store; once AutoNextArea is set, later clicks
    /// return without charging.
    /// </summary>
    public void ClickAutoNext()
    {
        if(Settings.AutoNextArea)
        {
            return; 
        }

        // The balance is checked before subtracting, so a player with 499 gems only sees the label
        // and nothing is spent.
        if(!PrimaryData._gems.IsGreaterThanOrEqualTo(500))
        {
            TextScript.ShowTempLabel("Not enough gems!", 2.0f); 
            return; 
        }
            PrimaryData._gems.SubtractNumber(500);
            Settings.AutoNextArea = true; 
            // Saves before the UI refresh; SetPanel then redraws the current page, and on page 3
            // the Panel6 button turns grey with OWNED.
            new SaveData().Save(); 
            SetPanel(); 
            TownScript.SetResourceTextGlobal();
            TextScript.ShowTempLabel("Auto-Proceed now unlocked!", 3.0f); 
    }

    /// <summary>
    /// Shows two of the six panels per page: page 1 shows Panel and Panel2, page 2 shows Panel3 and
    /// Panel4, page 3 shows Panel5 and Panel6. Any other index changes nothing. Sold-out states
    /// only recolour and relabel buttons here; they are not disabled.
    /// </summary>
    private void SetPanel()
    {
        if(currentIndex == 1)
        {
            transform.Find("Frame").transform.Find("Panel").gameObject.SetActive(true); 
            transform.Find("Frame").transform.Find("Panel2").gameObject.SetActive(true);
            transform.Find("Frame").transform.Find("Panel3").gameObject.SetActive(false);
            transform.Find("Frame").transform.Find("Panel4").gameObject.SetActive(false);
            transform.Find("Frame").transform.Find("Panel5").gameObject.SetActive(false);
            transform.Find("Frame").transform.Find("Panel6").gameObject.SetActive(false);
        }
        if(currentIndex == 2)
        {
            transform.Find("Frame").transform.Find("Panel").gameObject.SetActive(false); 
            transform.Find("Frame").transform.Find("Panel2").gameObject.SetActive(false);
            transform.Find("Frame").transform.Find("Panel3").gameObject.SetActive(true);
            transform.Find("Frame").transform.Find("Panel4").gameObject.SetActive(true);
            transform.Find("Frame").transform.Find("Panel5").gameObject.SetActive(false);
            transform.Find("Frame").transform.Find("Panel6").gameObject.SetActive(false);

            // The two thresholds are checked separately, so at size 50 both buttons read SOLD OUT
            // because 50 is also at least 25.
            if(InventoryScript.maxInventorySize >= 25)
            {
                transform.Find("Frame").transform.Find("Panel3").transform.Find("Button").transform.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f); 
                transform.Find("Frame").transform.Find("Panel3").transform.Find("Button").transform.Find("Text").transform.GetComponent<Text>().text = "SOLD OUT"; 
            }
            if(InventoryScript.maxInventorySize >= 50)
            {
                transform.Find("Frame").transform.Find("Panel3").transform.Find("Button (1)").transform.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f); 
                transform.Find("Frame").transform.Find("Panel3").transform.Find("Button (1)").transform.Find("Text").transform.GetComponent<Text>().text = "SOLD OUT"; 
            }
        }
        if(currentIndex == 3)
        {
            transform.Find("Frame").transform.Find("Panel").gameObject.SetActive(false); 
            transform.Find("Frame").transform.Find("Panel2").gameObject.SetActive(false);
            transform.Find("Frame").transform.Find("Panel3").gameObject.SetActive(false);
            transform.Find("Frame").transform.Find("Panel4").gameObject.SetActive(false);
            transform.Find("Frame").transform.Find("Panel5").gameObject.SetActive(true);
            transform.Find("Frame").transform.Find("Panel6").gameObject.SetActive(true);

            if(Settings.AutoNextArea)
            {
                transform.Find("Frame").transform.Find("Panel6").transform.Find("Button").transform.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f); 
                transform.Find("Frame").transform.Find("Panel6").transform.Find("Button").transform.Find("Text").transform.GetComponent<Text>().text = "OWNED"; 
            }
            // Level 5 is the same cap that WheelClick checks before buying.
            if(PrimaryData.WheelLevel >= 5)
            {
                transform.Find("Frame").transform.Find("Panel5").transform.Find("Button").transform.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f); 
                transform.Find("Frame").transform.Find("Panel5").transform.Find("Button").transform.Find("Text").transform.GetComponent<Text>().text = "MAX!"; 
            }
            // Only levels 2 to 4 have a next-level description; at any other level the label keeps
            // whatever text it already had.
            switch(PrimaryData.WheelLevel)
            {
                case 2:
                transform.Find("Frame").transform.Find("Panel5").transform.Find("Text (1)").transform.GetComponent<Text>().text = "Next Level:\nSpeed: 3x -> 4x\nCooldown: 60s -> 5m"; 
                break;
                case 3:
                transform.Find("Frame").transform.Find("Panel5").transform.Find("Text (1)").transform.GetComponent<Text>().text = "Next Level:\nSpeed: 4x -> 5x\nCooldown: 5m -> 20m"; 
                break;
                case 4:
                transform.Find("Frame").transform.Find("Panel5").transform.Find("Text (1)").transform.GetComponent<Text>().text = "Next Level:\nSpeed: 5x -> 6x\nCooldown: 20m -> 1h"; 
                break;
            }
        }
    }
    public void ClickLeft()
    {
        // Both arrows are shown first, then the one at the edge is hidden; at page 1 the left
        // arrow disappears so the index cannot go below 1 through the UI.
        currentIndex -= 1; 
        transform.Find("RightButton").gameObject.SetActive(true);
        transform.Find("LeftButton").gameObject.SetActive(true); 
        if(currentIndex <= 1)
        {
            transform.Find("LeftButton").gameObject.SetActive(false);
            transform.Find("RightButton").gameObject.SetActive(true); 
        }
        SetPanel(); 
    }

    public void ClickRight()
    {
        currentIndex += 1; 
        transform.Find("RightButton").gameObject.SetActive(true);
        transform.Find("LeftButton").gameObject.SetActive(true); 
        // At page 3 the right arrow is hidden, which keeps the index from passing 3.
        if(currentIndex >= 3)
        {
            transform.Find("RightButton").gameObject.SetActive(false);
            transform.Find("LeftButton").gameObject.SetActive(true); 
        }
        SetPanel(); 
    }
    public void PrefabHelpClick()
    {
        TextScript.ShowText("Time Store", "Purchase gems instantly.  Gems are used for speeding along Construction and acquiring rare and powerful Heroes."); 
    }

    /// <summary>
    /// The purchase is only offered when at least 1 Time Mana is waiting; the actual transfer
    /// happens later in ProcessPurchase.
    /// </summary>
    public void InstaClaimScript()
    {
        if(PrimaryData._timeManaWaiting.IsGreaterThanOrEqualTo(1))
        {
            BuyProductID(INSTACLAIM);
            transform.GetComponent<CloseButtonScript>().ClickClose(); 
        }
        else TextScript.ShowTempLabel("You have no Time Mana reserved!", 1.25f); 
    }

    /// <summary>
    /// Gem-priced (50 gems) rather than a store product; the early return stops a second charge
    /// once the size is 25 or more.
    /// </summary>
    public void Inventory25Click()
    {
        if (InventoryScript.maxInventorySize >= 25) return; 

        if (PrimaryData._gems.IsGreaterThanOrEqualTo(50))
        {
            PrimaryData._gems.SubtractNumber(new IdleNumber(50));
            InventoryScript.maxInventorySize = 25;
            // The town map is rebuilt for the new size before saving.
            BuilderScript.setTownMap();
            TextScript.ShowText("THANK YOU!", "Your maximum inventory size has increased to 25!");
            TownScript.SetResourceTextGlobal();
            new SaveData().Save();
            // objectClicked is cleared before CloseClick destroys this panel.
            TownScript.objectClicked = false;
            CloseClick();
        }
        else
        {
            TextScript.ShowTempLabel("Not enough gems available!", 1.25f);
            return;
        }
    }

    public void GoldBoostClick()
    {
        BuyProductID(GOLD50);
        transform.GetComponent<CloseButtonScript>().ClickClose(); 
    }

    public void MegaBoostClick()
    {
        BuyProductID(MEGABOOST);
        transform.GetComponent<CloseButtonScript>().ClickClose(); 
    }

    /// <summary>
    /// Below level 5 only; the level itself goes up in ProcessPurchase once the store confirms the
    /// purchase.
    /// </summary>
    public void WheelClick()
    {
        if(PrimaryData.WheelLevel < 5)
        {
            BuyProductID(WHEELUPGRADE);
            transform.GetComponent<CloseButtonScript>().ClickClose(); 
        }
    }
    /// <summary>
    /// Costs 150 gems and sets the size straight to 50, even from a size below 25. For example, a
    /// size of 20 becomes 50, and afterwards both Panel3 buttons show SOLD OUT.
    /// </summary>
    public void Inventory50Click()
    {
        if (InventoryScript.maxInventorySize >= 50) return; 

        if (PrimaryData._gems.IsGreaterThanOrEqualTo(150))
        {
            PrimaryData._gems.SubtractNumber(new IdleNumber(150));
            InventoryScript.maxInventorySize = 50;
            TextScript.ShowText("THANK YOU!", "Your maximum inventory size has increased to 50!");
            TownScript.SetResourceTextGlobal();
            BuilderScript.setTownMap();
            new SaveData().Save();
            TownScript.objectClicked = false;
            CloseClick();
        }
        else
        {
            TextScript.ShowTempLabel("Not enough gems available!", 1.25f);
            return;
        }
    }

    /// <summary>
    /// The panel closes right after the request; the gems are added later, when ProcessPurchase
    /// receives the confirmation.
    /// </summary>
    public void Gem75Click()
    {
        BuyProductID(GEMS75);
        transform.GetComponent<CloseButtonScript>().ClickClose();
    }

    public void Gem450Click()
    {
        BuyProductID(GEMS450);
        transform.GetComponent<CloseButtonScript>().ClickClose();
    }

    public void Gem1000Click()
    {
        BuyProductID(GEMS1000);
        transform.GetComponent<CloseButtonScript>().ClickClose();
    }

    public void Boost50Click()
    {
        BuyProductID(BOOST50);
        transform.GetComponent<CloseButtonScript>().ClickClose(); 
    }

    /// <summary>
    /// Destroys the whole store panel; the static store controller survives this.
    /// </summary>
    public void CloseClick()
    {
        Destroy(gameObject); 
    }
    // Use this for initialization
    void Start()
    {

        // Only the first instance to find the static controller null starts initialization; later
        // instances go straight to the UI setup below.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }

        // Owned permanent boosts are marked only here, when the panel is created, because SetPanel
        // does not touch these buttons.
        if(Settings.PermBoostPurchased)
        {
            transform.Find("Frame").transform.Find("Panel2").transform.Find("Button").transform.Find("Text").transform.GetComponent<Text>().text = "Owned!";
            transform.Find("Frame").transform.Find("Panel2").transform.Find("Button").transform.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            // Disabling the Button component blocks clicks, unlike the sold-out states in
            // SetPanel, which only change the colour and text.
            transform.Find("Frame").transform.Find("Panel2").transform.Find("Button").transform.GetComponent<Button>().enabled = false;
        }

        if(Settings.GoldBoostPurchased)
        {
            transform.Find("Frame").transform.Find("Panel2").transform.Find("Button3").transform.Find("Text").transform.GetComponent<Text>().text = "Owned!";
            transform.Find("Frame").transform.Find("Panel2").transform.Find("Button3").transform.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            transform.Find("Frame").transform.Find("Panel2").transform.Find("Button3").transform.GetComponent<Button>().enabled = false;
        }
    }

    /// <summary>
    /// Registers all eight ids as consumables; UnityPurchasing.Initialize is asynchronous and
    /// reports back through OnInitialized or OnInitializeFailed on this listener.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(GEMS75, ProductType.Consumable);
        builder.AddProduct(GEMS450, ProductType.Consumable);
        builder.AddProduct(GEMS1000, ProductType.Consumable);
        builder.AddProduct(BOOST50, ProductType.Consumable);
        builder.AddProduct(GOLD50, ProductType.Consumable); 
        builder.AddProduct(INSTACLAIM, ProductType.Consumable); 
        builder.AddProduct(MEGABOOST, ProductType.Consumable); 
        builder.AddProduct(WHEELUPGRADE, ProductType.Consumable); 
        UnityPurchasing.Initialize(this, builder);
    }
    /// <summary>
    /// Both values are set only in OnInitialized, so this stays false until the store has answered
    /// successfully.
    /// </summary>
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Public entry point that takes any product id, for example from a UI event, and passes it to
    /// the same checks as the fixed buttons.
    /// </summary>
    public void BuyConsumable(string type)
    {
        BuyProductID(type); 
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // WithID gives null for an id the store does not know, which falls through to the
            // unavailable message.
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase [" + productId + "]");
                // The player only sees a message in this branch; when the store is not
                // initialized, the failure is just logged.
                TextScript.ShowText("Product Unavailable", "The product you have requested is not currently available.  You have not been charged.  Please try again, soon!");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    /// <summary>
    /// From here on, IsInitialized returns true for every instance, because both fields are static.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Dispatches on the product id with exact ordinal comparison. Every branch, including an
    /// unrecognized id, ends by returning Complete, which tells Unity IAP the purchase is finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, GEMS75, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // Gem packs add their face value to the balance, save, and refresh the resource
            // display.
            PrimaryData._gems.AddNumber(75); 
            TextScript.ShowText("THANK YOU!", "75 Gems obtained!\n\nThank you, and spend them wisely, Time Wizard!"); 
            TownScript.SetResourceTextGlobal(); 
            new SaveData().Save(); 
        }
        else if (String.Equals(args.purchasedProduct.definition.id, GEMS450, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            PrimaryData._gems.AddNumber(450); 
           TextScript.ShowText("THANK YOU!", "450 Gems obtained!\n\nThank you, and spend them wisely, Time Wizard!"); 
            TownScript.SetResourceTextGlobal(); 
            new SaveData().Save(); 
        }
        else if (String.Equals(args.purchasedProduct.definition.id, GEMS1000, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            PrimaryData._gems.AddNumber(1000); 
            TextScript.ShowText("THANK YOU!", "1000 Gems obtained!!\n\nThank you, and spend them wisely, Time Wizard!"); 
            TownScript.SetResourceTextGlobal(); 
            new SaveData().Save(); 
        }
        else if (String.Equals(args.purchasedProduct.definition.id, BOOST50, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // Permanent boosts only set a flag and save; the store buttons show Owned the next
            // time the panel's Start runs.
            Settings.PermBoostPurchased = true; 
            TextScript.ShowText("THANK YOU!", "Perma-Boost obtained!\n\nYou may toggle the boost in Settings.  Onward, Time Wizard!"); 
            new SaveData().Save(); 
        }
        else if(String.Equals(args.purchasedProduct.definition.id, GOLD50, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            Settings.GoldBoostPurchased = true; 
            TextScript.ShowText("THANK YOU!", "Permanent 50% Gold-Boost obtained!\n\nGo, and claim your riches, Time Wizard!"); 
            new SaveData().Save(); 
        }
        else if(String.Equals(args.purchasedProduct.definition.id, WHEELUPGRADE, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // Goes up by exactly one level per purchase; there is no cap here, as the limit of 5
            // is enforced in WheelClick.
            PrimaryData.WheelLevel++; 
            TextScript.ShowText("THANK YOU!", "Your Boost Wheel has been upgraded!"); 
            new SaveData().Save();
        }

        else if(String.Equals(args.purchasedProduct.definition.id, INSTACLAIM, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // The message is built before the transfer so it shows the waiting amount. For
            // example, with 120 waiting, the message says 120, Time Mana gains 120, and the
            // waiting amount is reset to 0.
            TextScript.ShowText("THANK YOU!", "You have just instantly claimed " + PrimaryData._timeManaWaiting.StringVersionC() + " Time Mana!"); 
            PrimaryData._timeMana.AddNumber(PrimaryData._timeManaWaiting); 
            PrimaryData._timeManaWaiting = new IdleNumber(0); 
            TownScript.SetResourceTextGlobal();
            new SaveData().Save(); 
        }
        else if(String.Equals(args.purchasedProduct.definition.id, MEGABOOST, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            TextScript.ShowText("THANK YOU!", "You have just gained 5 Mega-Boost Jewels!"); 
            // Adds five separate Mega-Boost Jewel items to the inventory, one per loop pass.
            for(int i = 0; i < 5; i++)
            {
                InventoryScript.inventory.Add(new Item("Mega-Boost Jewel", "", "", Color.white, 600, 0));
            }
            new SaveData().Save(); 
        }
        else 
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific id rather than the id that ProcessPurchase compares against.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
