/*
 * Connects the shop to Unity IAP. Start registers every IAPProduct under this object, including
 * inactive ones, and starts the store. OnInitialized keeps the store controller and extensions in
 * static fields that PurchaseProduct and RestoreTransactions use, so those two only work after
 * initialization. ProcessPurchase matches the bought id to the product item. It then stores the id
 * as a backend attribute, adds it to the player's bought items, marks the item bought and
 * selected, closes the buy menu and shows a hint.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using SmartLocalization;
using NorthWind;

namespace TanksMP
{
	/// <summary>
	///     Starts the store with the ids of the shop's products below it; a paid purchase grants the item
	///     as a purchase with gold does.
	/// </summary>
	public class UnityIAPManager : MonoBehaviour, IStoreListener
	{
		public static IStoreController controller;
		static IExtensionProvider extensions;

		void Start()
		{
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			foreach (IAPProduct product in GetComponentsInChildren<IAPProduct>(true))
				builder.AddProduct(product.id, product.type);

			UnityPurchasing.Initialize(this, builder);
		}

		public void OnInitialized(IStoreController storeController, IExtensionProvider storeExtensions)
		{
			controller = storeController;
			extensions = storeExtensions;
		}

		public static void PurchaseProduct(string productId)
		{
			controller.InitiatePurchase(productId);
		}

		public static void RestoreTransactions()
		{
			// Restoring uses the Apple store extension and only logs the result.
			extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => print("Restore finished: " + result));
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			string id = e.purchasedProduct.definition.id;

			foreach (IAPProduct product in GetComponentsInChildren<IAPProduct>(true))
			{
				if (product.id != id) continue;

				// Records the item as an attribute, e.g. { "tank_silv": "true" }.
				BrainCloudWrapper.GetBC().PlayerStateService.UpdateAttributes("{ \"" + id + "\": \"true\" }", false);
				accountManager.logged_player.boughtItems.Add(id);
				product.Purchased();
				product.IsSelected(true);
			}

			menuManager.GetInstance().BuyMenu.SetActive(false);
			DialogManager.GetInstance().ShowHint("Success", LanguageManager.Instance.GetTextValue("IAPProduct.BuySuccess"), 3);
			// Complete tells the store the purchase is finished, even when no product under this
			// object had the id.
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			DialogManager.GetInstance().ShowHint("Failed", LanguageManager.Instance.GetTextValue("IAPProduct.ErrorPurchase") + " (" + reason + ")", 3);
		}
	}
}
