/*
 * Tests buying and selecting items in the garage. The constructor signs up, signs in and opens the
 * tank tab first. Gold purchases, store payments through the purchasing test hook and camouflage
 * choice are each checked on screen. They are checked again after a restart and a new sign-in, so
 * the saved record is verified and not only the player in memory.
 */
using NorthWind;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Path prefix of the silver tank's item, joined with child names in the asserts.
    /// </summary>
    const string Silver = "Canvas/TankMenu/TankGroup/Item_tank_silv/";

    public ShopTests()
    {
        SignUpAndIn();
        Run("click TankMenu", "wait 0.1");
    }

    static bool Active(string path) { return Find(path).activeSelf; }

    /// <summary>
    /// Restarts and signs in again, so the following asserts read what was saved.
    /// </summary>
    void SignInAgain()
    {
        StartProgram();
        SignIn("ann@example.com", "secret");
    }

    [Fact]
    public void BuyingWithGold()
    {
        // The silver tank costs 80 gold, so 100 drops to 20, and the item switches from Buy to
        // Sold and Selected.
        Run("click NextTank", "click Buy");
        Assert.Equal("80", Text("Canvas/BuyMenu/Button_buyCoins/Text"));
        Assert.Equal("$1.99", Text("Canvas/BuyMenu/Button_buyCash/Text"));
        Run("click Button_buyCoins", "wait 0.3");
        Assert.Equal("20", Text("Canvas/Gold_string"));
        Assert.False(Active("Canvas/BuyMenu") || Active(Silver + "Buy"));
        Assert.True(Active(Silver + "Sold") && Active(Silver + "Selected"));
        Assert.Equal("Thank you for your purchase!", Dialog("HintBox"));

        // The gold tank costs more than the 20 left. Raising gold to 1000 only on the in-memory
        // player is expected to fail at purchase, and the tank is not added.
        Run("click NextTank", "click Buy", "click Button_buyCoins", "wait 0.3");
        Assert.Equal("You do not have enough gold.", Dialog("HintBox"));
        accountManager.logged_player.player_gold = 1000;
        Run("click Button_buyCoins", "wait 0.3");
        Assert.Equal("The purchase failed.", Dialog("HintBox"));
        Assert.DoesNotContain("tank_gold", accountManager.logged_player.boughtItems);

        // After signing in again, the silver tank is owned and selected as tank 1, with 20 gold.
        SignInAgain();
        Assert.Contains("tank_silv", accountManager.logged_player.boughtItems);
        Assert.Equal(1, accountManager.logged_player.player_tank);
        Assert.Equal(20, accountManager.logged_player.player_gold);
    }

    [Fact]
    public void BuyingWithMoney()
    {
        // The first cash payment is declined. TestPayNextPurchase makes the next one go through,
        // which buys camouflage 1 and leaves the gold at 100.
        Run("click Buy", "click Button_buyCash");
        Assert.Equal("The payment did not go through. (PaymentDeclined)", Dialog("HintBox"));
        Assert.DoesNotContain("tex_1", accountManager.logged_player.boughtItems);
        Assert.True(Active("Canvas/TankMenu/TexGroup/Item_tex_1/Buy"));

        UnityPurchasing.TestPayNextPurchase();
        Run("click Button_buyCash", "wait 0.2");
        Assert.True(Active("Canvas/TankMenu/TexGroup/Item_tex_1/Sold"));
        Assert.Equal(1, accountManager.logged_player.tank_tex);
        Assert.Equal("100", Text("Canvas/Gold_string"));
        SignInAgain();
        Assert.Contains("tex_1", accountManager.logged_player.boughtItems);
    }

    [Fact]
    public void SelectingAnOwnedCamouflage()
    {
        // Buying the first camouflage selects it, so the base camouflage shows Select instead of
        // Selected and the turret carries Camouflage1.
        Run("click Buy", "click Button_buyCoins", "wait 0.3");
        Assert.Equal(1, accountManager.logged_player.tank_tex);
        Assert.True(Active("Canvas/TankMenu/TexGroup/Item_tex_0/Select") && !Active("Canvas/TankMenu/TexGroup/Item_tex_0/Selected"));
        Assert.Equal("Camouflage1", Find("Garage/Garage Tank Free/TankRenderers/TankTurret").GetComponent<Renderer>().material.GetTexture("_DetailAlbedoMap").name);

        // Selecting a camouflage the player does not own leaves the current one. Choosing the
        // owned base clears the detail texture and is saved as 0.
        Run("send Item_tex_2 IsSelected true");
        Assert.Equal(1, accountManager.logged_player.tank_tex);
        Run("send Item_tex_0 IsSelected true", "wait 0.2");
        Assert.True(Active("Canvas/TankMenu/TexGroup/Item_tex_1/Select") && !Active("Canvas/TankMenu/TexGroup/Item_tex_1/Selected"));
        Assert.Null(Find("Garage/Garage Tank Free/TankRenderers/TankTurret").GetComponent<Renderer>().material.GetTexture("_DetailAlbedoMap"));
        SignInAgain();
        Assert.Equal(0, accountManager.logged_player.tank_tex);
        Assert.Contains("tex_1", accountManager.logged_player.boughtItems);
    }

    [Fact]
    public void RestoreFindsNothing()
    {
        // Restore finishes successfully but adds nothing to the starting items.
        Run("send Restore Restore");
        Assert.Contains("Restore finished: True", output.ToString());
        Assert.Equal(new[] { "tank_free", "tex_0" }, accountManager.logged_player.boughtItems);
    }
}
