using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Diamonds through the server: gacha, the diamond shop with the billing stand-in, owned items, dress-up.</summary>
public class EconomyTests : GameTest
{
    [Fact]
    public void AGachaDrawSpendsTheDiamondsAndRevealsTheOwnedItem()
    {
        EnterAsTaro();
        Run("UIManager.onGachButtonClicked");
        Assert.True(player.RunUntil(() => Shown("gatyaType2")?.GetComponent<Image>().sprite?.name == "normalGacha", 3f));
        Run("GatyaType.onGatyaType2Clicked");
        // The second gacha type costs 5, exactly what EnterAsTaro gives, so paying for the draw
        // brings the count to 0.
        Assert.Equal("5", TextOf("useDiamondNum"));
        Run("PopupManager.onDiamondConfirmYesButtonClicked");
        Assert.True(player.RunUntil(() => DiamondManager.Instance.GetNum() == 0, 3f));
        Assert.Null(Shown("gatyaTypeView"));
        Run("GatyaManager.OnToggleButtonClick");
        // The item's name field is read only after onFlashLayEnd has run.
        Assert.True(player.RunUntil(() => Shown("flashLay") is not null, 2f));
        Run("GatyaManager.onFlashLayEnd");
        var name = Shown("itemName").GetComponent<InputField>().text;
        // Finds the owned item whose name matches the one shown; Single fails unless exactly one
        // owned item has that name, so the drawn item must be in the user's list.
        var item = Equipment.GetInstance(UserItemList.GetItemListDic().Keys.Single(id => Equipment.GetInstance(id).ItemName == name));
        Assert.Contains(item.ItemRank, new[] { "normal", "rare" });
        // The rank text comes after a delay and depends on the rank: a normal item gives ゲット！ and
        // a rare one gives レア！.
        Assert.True(player.RunUntil(() => TextOf("itemRank") == (item.ItemRank == "normal" ? "ゲット！" : "レア！"), 5f));

        // Going back clears the rank text and shows the type choice again; the scene back button
        // then returns to Main.
        Run("GatyaManager.BackButtonClicked");
        Assert.Equal(string.Empty, TextOf("itemRank"));
        Assert.NotNull(Shown("gatyaTypeView"));
        Run("GatyaManager.SceneBackButtonClicked");
        Assert.True(player.RunUntil(() => Host.ActiveScene == "Main", 2f));
    }

    [Fact]
    public void TooFewDiamondsForAGachaOpensTheDiamondShop()
    {
        // A new player enters with no diamonds, so picking the first gacha type asks to buy
        // diamonds instead of drawing, and agreeing opens the diamond shop; no draw_item request
        // may reach the server.
        EnterMain();
        Run("UIManager.onGachButtonClicked", "GatyaType.onGatyaType1Clicked");
        Assert.Equal(AlertTextList.PopupText[AlertTextList.BuyDiamond], TextOf("alertText"));
        Run("PopupManager.onDiamondConfirmYesButtonClicked");
        Assert.NotNull(Shown("DiamondPanel"));
        Assert.DoesNotContain(server.Requests, r => r.Contains("draw_item"));
    }

    [Fact]
    public void TheDiamondShopAnswersUnpaidUnlessTheTestApprovesThenTheServerVerifiesAndThePackIsAdded()
    {
        // Taro's 5 free diamonds are on the server, not yet on this device.
        PlayerPrefs.SetString("user_id", "1001");
        PlayerPrefs.SetString("user_token", "token-1001");
        EnterMain();
        Run("UIManager.onDiamondMeterClicked");
        // The shop lists 8 rows under its item list content, and the screen text includes a ￥480
        // price.
        Assert.Equal(8, Shown("_itemListContent").transform.Cast<Transform>().Count());
        Assert.Contains("price \"￥480\"", Host.Screen());
        Run("click 6個");
        Assert.True(player.RunUntil(() => server.Requests.Contains("game.php check_token"), 2f));
        player.RunFor(0.5f);
        Assert.Null(Shown("LoadingText"));
        Assert.Equal(0, DiamondManager.Instance.GetNum());

        // With both flags set, the store pays and the server accepts the receipt, so the count
        // becomes 11: the 5 free diamonds held on the server plus the pack of 6.
        Store.ApproveNextPurchase = true;
        server.ApproveNextReceipt = true;
        Run("click 6個");
        Assert.True(player.RunUntil(() => DiamondManager.Instance.GetNum() == 11, 3f));
        Assert.Contains("game.php verify_iap", server.Requests);
        Assert.Single(Store.Confirmed);
        // The device saves the 11 as 4 under diamond and 7 under free_diamond, and the popup names
        // the pack of 6.
        Assert.Equal(new[] { 4, 7 }, new[] { PlayerPrefs.GetInt("diamond", 0), PlayerPrefs.GetInt("free_diamond", 0) });
        Assert.Contains("ダイヤモンドを6個", TextOf("PopupText"));
        Assert.True(player.RunUntil(() => Shown("DisablePanel") is null, 1f));

        // A receipt that the store's verification does not pass is refused with the server's message.
        Store.ApproveNextPurchase = true;
        // This time only the store is approved, so the count stays 11, and Confirmed still holds
        // just the earlier purchase: the refused one is not confirmed to the store.
        Run("PopupManager.PanelOKButtonClicked", "UIManager.onDiamondMeterClicked", "click 6個");
        Assert.True(player.RunUntil(() => TextOf("PopupText") == "レシートを確認できませんでした。", 3f));
        Assert.Equal(11, DiamondManager.Instance.GetNum());
        Assert.Single(Store.Confirmed);
    }

    [Fact]
    public void TheSellerNoticeRowOpensItsPage()
    {
        EnterMain();
        // The seller notice row in the diamond shop loads ServiceInfoManager._tokusho into the web
        // view, and closing it leaves the scene as Main.
        Run("UIManager.onDiamondMeterClicked", "click 特定商取引法に関する表記");
        Assert.Equal(ServiceInfoManager._tokusho, Script<WebViewObject>().Url);
        Run("WebViewManager.CloseButtonClicked");
        Assert.Equal("Main", Host.ActiveScene);
    }

    [Fact]
    public void SellingAnOwnedItemGivesAFreeDiamondTellsTheServerAndTakesItOff()
    {
        // Saving mimi_cat as a current item before entering makes her wear it, which the check
        // after entry relies on.
        PrefsUtility.SaveList("current_item", new System.Collections.Generic.List<string> { "hitomi.items.mimi_cat" });
        EnterAsTaro();
        Assert.NotNull(Shown("hitomi.items.mimi_cat"));
        Run("UIManager.onClothButtonClicked");
        Assert.True(player.RunUntil(() => ShopItemManager.IsActive, 3f));
        // The index reads 1/4 after the book button and 1/5 once SetItems has run.
        Run("ShopItemManager.OnBookButtonClicked");
        Assert.Equal("1/4", TextOf("indexText"));
        Run("HitomisListManager.SetItems");
        Assert.Equal("1/5", TextOf("indexText"));
        Run("click ねこ耳");
        Assert.Equal(AlertTextList.PopupText[AlertTextList.SellItem], TextOf("PopupText"));
        // Agreeing to sell raises the count from 5 to 6 and sends sell_item. The item ends up
        // absent or at count 0 (shown as ×0), is taken off her current items, and disappears from
        // view.
        Run("PopupManager.PanelYesButtonClicked");
        Assert.True(player.RunUntil(() => DiamondManager.Instance.GetNum() == 6, 3f));
        Assert.Contains("game.php sell_item", server.Requests);
        Assert.False(UserItemList.GetItemListDic().TryGetValue("hitomi.items.mimi_cat", out var count) && count > 0);
        Assert.Contains("count \"×0\"", Host.Screen());
        Assert.DoesNotContain("hitomi.items.mimi_cat", ManagerList.UserManager.CurrentItemList);
        Assert.True(player.RunUntil(() => Shown("hitomi.items.mimi_cat") is null, 1f));
    }

    [Fact]
    public void TheDressUpShopWearsOwnedItemsTriesOnPinkOnesAndSavesOnlyTheOwnedLook()
    {
        EnterAsTaro();
        Run("UIManager.onClothButtonClicked");
        Assert.True(player.RunUntil(() => ShopItemManager.IsActive && Shown("_itemListContent")?.transform.Cast<Transform>().Any() == true, 3f));
        // The first node of the opening list is the normal-rank uniform; a tenth of a second later
        // her arm and calf parts carry the school sprites.
        Run("click _itemNode #1");
        Assert.Equal("制服", Shown("shopItemName").GetComponent<InputField>().text);
        Assert.Equal("ノーマル", Shown("shopRankName").GetComponent<InputField>().text);
        player.RunFor(0.1f);
        Assert.Equal("RightShoulder", AxisMap.GetBodyPart(AxisMap.RightUpperArm).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("LeftLeg", AxisMap.GetBodyPart(AxisMap.LeftCalf).GetComponent<SpriteRenderer>().sprite.name);
        // After switching to the ear tab, its first node is the cat ears, which she then wears.
        Run("click 耳");
        player.RunFor(0.5f);
        Run("click _itemNode #1");
        Assert.Equal("ねこ耳", Shown("shopItemName").GetComponent<InputField>().text);
        Assert.True(player.RunUntil(() => Shown("hitomi.items.mimi_cat") is not null, 1f));
        // The third node of the size tab saves age 2.
        Run("click サイズ");
        player.RunFor(0.5f);
        Run("click _itemNode #3");
        Assert.Equal(2, PlayerPrefs.GetInt("age", -1));

        // Ending the shop sends set_user_set_item and saves the school skin as the current one.
        Run("ShopItemManager.OnEndButtonClicked");
        Assert.False(ShopItemManager.IsActive);
        Assert.Contains("game.php set_user_set_item", server.Requests);
        Assert.Equal("hitomi.skins.school", PlayerPrefs.GetString("current_skin"));

        Run("UIManager.onClothButtonClicked");
        Assert.True(player.RunUntil(() => ShopItemManager.IsActive && Shown("_itemListContent")?.transform.Cast<Transform>().Any() == true, 3f));
        // Fitting mode lists 2 pink items that can be tried on without being owned. Ending while
        // wearing one asks about the unowned item, and agreeing leaves without saving it: the skin
        // stays school and the saved items stay mimi_cat alone.
        Run("ShopItemManager.OnFittingButtonClicked");
        Assert.Equal("ピンクアイテム\nおためし中", TextOf("Text"));
        Assert.True(player.RunUntil(() => Shown("_itemListContent").transform.Cast<Transform>().Count() == 2, 2f));
        Run("click _itemNode #2");
        Assert.Equal("ピンクのワンピース", Shown("shopItemName").GetComponent<InputField>().text);
        Run("ShopItemManager.OnEndButtonClicked");
        Assert.Equal(AlertTextList.PopupText[AlertTextList.NotAcquiredItem], TextOf("PopupText"));
        Run("PopupManager.PanelYesButtonClicked");
        Assert.False(ShopItemManager.IsActive);
        Assert.Equal("hitomi.skins.school", PlayerPrefs.GetString("current_skin"));
        Assert.Equal(new[] { "hitomi.items.mimi_cat" }, PrefsUtility.LoadList<string>("current_item"));

        // After a restart on the same data, the saved cat ears show again.
        Restart();
        EnterMain();
        Assert.True(player.RunUntil(() => Shown("hitomi.items.mimi_cat") is not null, 2f));
    }
}
