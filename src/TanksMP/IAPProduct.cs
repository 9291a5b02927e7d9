/*
 * Runs one shop entry for either a tank (category 0) or a tank texture (category 1), switching
 * between buy, sold, select and selected widgets. OnEnable reads the logged player's bought list
 * and the buyable flag to pick which button shows. Start marks the item already equipped and wires
 * the buttons. Purchase points the shared buy menu at this entry; a coin purchase runs a server
 * script, then records ownership and equips the item. IsSelected equips it, clears the other
 * entries under the same toggle group, and writes the choice to the local player record and to
 * player state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using SmartLocalization;

namespace TanksMP
{
    public class IAPProduct : MonoBehaviour
    {
        public int category;
        public int priceInCoin;
        public string id;
        public ProductType type = ProductType.NonConsumable;
        public int value;
        public GameObject buyButton;
        public GameObject sold;
        public GameObject selectButton;
        public GameObject selected;
        public bool buyable = true;


        void Awake()
        {
            // Only the player's current tank stays visible; every other tank entry is hidden at
            // wake-up, while texture entries are left alone.
            if (NorthWind.accountManager.logged_player.player_tank != value && category == 0) //if product is a tank
            {
                gameObject.SetActive(false);
            }
        }

        void OnEnable()
        {
            // An owned item always loses its buy button; an unowned item only gets a buy button if
            // it is buyable.
            if (NorthWind.accountManager.logged_player.boughtItems.Contains(id))
            {
                Purchased();
            }
            else if(buyable)
            {
                buyButton.SetActive(true);
                selectButton.SetActive(false);
            }


			// Non-buyable items need no purchase, so they offer the select button unless they are
			// already the equipped tank or texture.
			if (!buyable)
			{
				if(category == 0)
				{
					if (NorthWind.accountManager.logged_player.player_tank != value)
					{
						buyButton.SetActive(false);
						selectButton.SetActive(true);
					}
				}
				else
				{
					if (NorthWind.accountManager.logged_player.tank_tex != value)
					{
						buyButton.SetActive(false);
						selectButton.SetActive(true);
					}
				}
			}
        }

        void Start()
        {
			switch(category)
			{
				case 0:
					// OnEnable has already run, so an owned or non-buyable equipped item has its
					// buy button hidden and passes the guard in IsSelected.
					if (NorthWind.accountManager.logged_player.player_tank == value) //if it's the selected tank
					{
                        IsSelected(true);
						NorthWind.tankViewer.GetInstance().SelectTank(value);
					}
					break;
				case 1:
					if (NorthWind.accountManager.logged_player.tank_tex == value) //if it's the selected tank texture
					{               
						IsSelected(true);
					}
					break;
			}
            // Start runs once per component, so these listeners are not stacked again when
            // OnEnable runs on later activations.
            buyButton.GetComponent<Button>().onClick.AddListener(() => { Purchase(); });
            selectButton.GetComponent<Toggle>().onValueChanged.AddListener(IsSelected);
        }

        public void Purchase()
        {
            if (buyable == false) return;
            // The buy menu is shared by every entry, so its old listeners are removed first;
            // otherwise one click would buy every item opened before.
            menuManager.GetInstance().BuyMenu.SetActive(true);
            menuManager.GetInstance().BuyMenu.transform.FindChild("Button_buyCoins").GetComponent<Button>().onClick.RemoveAllListeners();
            menuManager.GetInstance().BuyMenu.transform.FindChild("Button_buyCash").GetComponent<Button>().onClick.RemoveAllListeners();
            menuManager.GetInstance().BuyMenu.transform.FindChild("Button_buyCoins").GetComponent<Button>().onClick.AddListener(() => { BuyProductWithCoin(); });
            menuManager.GetInstance().BuyMenu.transform.FindChild("Button_buyCash").GetComponent<Button>().onClick.AddListener(() => { BuyProductWithCash(); });

            menuManager.GetInstance().BuyMenu.transform.FindChild("Button_buyCoins/Text").GetComponent<Text>().text = priceInCoin.ToString();

            // The cash price is the store's localized string for this id.
            menuManager.GetInstance().BuyMenu.transform.FindChild("Button_buyCash/Text").GetComponent<Text>().text = UnityIAPManager.controller.products.WithID(id).metadata.localizedPriceString;
        }

        public void BuyProductWithCoin()
        {
            // The gold check is made locally before any server call.
            if (NorthWind.accountManager.logged_player.player_gold > priceInCoin)
            {
                // For example, a price of 250 gives the body { "amount": 250 }.
                string newdata = "{ \"amount\": NEW_VAL }";
                newdata = newdata.Replace("NEW_VAL", priceInCoin.ToString());

                print("Bought for: " + priceInCoin.ToString());
                // The result arrives asynchronously in OnBuySuccess or OnBuyFail, and a loading
                // dialog is shown in the meantime.
                BrainCloudWrapper.GetBC().ScriptService.RunScript("ConsumeGold", newdata, OnBuySuccess, OnBuyFail, null);

                NorthWind.DialogManager.GetInstance().ShowLoad("Loading..", LanguageManager.Instance.GetTextValue("IAPProduct.BuyProduct"));
            }
            else
            {
                NorthWind.DialogManager.GetInstance().ShowHint("Failed", LanguageManager.Instance.GetTextValue("IAPProduct.ErrorNEGold"), 3);
            }

        }



        /// <summary>
        /// Called when the request itself fails. It closes the buy menu, unlike a script-level
        /// failure in OnBuySuccess.
        /// </summary>
        void OnBuyFail(int status, int reasonCode, string jsonError, object cbObject)
        {
            NorthWind.DialogManager.GetInstance().ShowHint("Error", LanguageManager.Instance.GetTextValue("IAPProduct.Error"), 3);
            menuManager.GetInstance().BuyMenu.SetActive(false);
        }


        void OnBuySuccess(string jsonResponse, object cbObject)
        {
            
            LitJson.JsonData jsonobject = LitJson.JsonMapper.ToObject(jsonResponse);
            // A request can succeed while the script reports failure, so the script's own success
            // flag is checked.
            if (jsonobject["data"]["success"].ToString() == "True" ) //script success
            {
                // The new balance is read from the server response rather than computed from the
                // price.
                NorthWind.accountManager.logged_player.player_gold = int.Parse(jsonobject["data"]["response"]["data"]["currencyMap"]["gold"]["balance"].ToString());
                menuManager.GetInstance().UpdateGold(NorthWind.accountManager.logged_player.player_gold);
                menuManager.GetInstance().BuyMenu.SetActive(false);
                NorthWind.DialogManager.GetInstance().ShowHint("Success", LanguageManager.Instance.GetTextValue("IAPProduct.BuySuccess"), 3);
                //update attributes
                string newdata = "{ \"TANK_NAME\": \"true\" }"; 
                // The item id becomes the attribute key, giving { "<id>": "true" }.
                newdata = newdata.Replace("TANK_NAME", id);

                // The bought list is only updated when this attribute call returns, in
                // UpdateTankSuccess.
                BrainCloudWrapper.GetBC().PlayerStateService.UpdateAttributes(newdata, false, UpdateTankSuccess, null, null);

                
                // Purchased must run before IsSelected, because IsSelected refuses to equip while
                // the buy button is active.
                Purchased();
                IsSelected(true);
            }
            else
            {
                NorthWind.DialogManager.GetInstance().ShowHint("Error", LanguageManager.Instance.GetTextValue("IAPProduct.Error"), 3);
            }
        }

        void UpdateTankSuccess(string jsonResponse, object cbObject)
        {
            NorthWind.accountManager.logged_player.boughtItems.Add(id); //add it to boughtList
        }

        public void BuyProductWithCash()
        {
            // Cash purchases are handed to UnityIAPManager; nothing local changes here.
            UnityIAPManager.PurchaseProduct(id);
            print("Buy With Cash");
        }

        public void Purchased()
        {
            buyButton.SetActive(false);
            // The sold marker is optional, so it is null-checked.
            if (sold)
                sold.SetActive(true);
        }


        public void IsSelected(bool thisSelect)
        {
            // An active buy button means the item is not owned, so it cannot be equipped.
            if (buyButton.activeInHierarchy) return;//can't equip if not purchased

            if (thisSelect)
            {
                var toggle = selectButton.GetComponent<Toggle>();
                if (toggle.group)
                {
                    // Passing true includes inactive entries, so hidden items are cleared as well.
                    var otherButtons = toggle.group.GetComponentsInChildren<IAPProduct>(true); //find all children with button select contained
                    foreach (IAPProduct button in otherButtons) // turn off other selected
                    {
                        // Entries without a select button are skipped, and so is this one, because
                        // it is being selected.
                        if (button.selectButton != null && button != this)
                        {
                            button.IsSelected(false);
                        }
                    }
                }


                toggle.isOn = true;
                selectButton.SetActive(false);
                selected.SetActive(true);

                string s = string.Empty;
                // For example, a tank with value 2 yields { "tank_id": "2" } and sets player_tank
                // to 2.
                switch (category) //update player attributes
                {
                    case 0: // = tank
                        s = "{ \"tank_id\": \"NEW_ID\" }";
                        s = s.Replace("NEW_ID", value.ToString());
                        NorthWind.accountManager.logged_player.player_tank = value;
                        break;
                    case 1: // = texture
                        s = "{ \"tex_id\": \"NEW_ID\" }";
                        s = s.Replace("NEW_ID", value.ToString());
                        NorthWind.accountManager.logged_player.tank_tex = value;
                        NorthWind.tankViewer.GetInstance().ChangeTexture(value);
                        break;

                }

                // The attributes are sent with no callbacks, so the local record is updated
                // without waiting for the server.
                BrainCloudWrapper.GetBC().PlayerStateService.UpdateAttributes(s, false, null, null, null);
            }
            else //if not selected
            {
                // Siblings are cleared through this branch, and their widgets are null-checked
                // before use.
                if(selectButton)
                    selectButton.SetActive(true);
                if(selected)
                    selected.SetActive(false);
            }
        }
    }
}
