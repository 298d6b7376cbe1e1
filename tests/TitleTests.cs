/*
 * Drives the title and transfer scenes through the inherited test harness: Begin opens a scene,
 * player.RunUntil steps time until a condition holds or a limit in seconds runs out, player.RunFor
 * steps a fixed span, and Run fires named handlers, key presses or text input. The server field
 * records each request as "page action" text and can be told to fail named entries or to report
 * maintenance. Results are read back from PlayerPrefs, the item and skin registries, the loader's
 * error flag and Host's scene and quit state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The title screen against the server stand-in: start-up data, bundles, maintenance, errors, transfer.</summary>
public class TitleTests : GameTest
{
    /// <summary>
    /// Start counts as shown once a lookup by that name returns an object, and serves as the finish
    /// condition for loading.
    /// </summary>
    bool StartShown() { return Shown("Start") is not null; }

    [Fact]
    public void FirstStartUpFetchesTheIdsLoadsEveryItemAndATapLoadsMain()
    {
        Begin("Title");
        Assert.True(player.RunUntil(() => Shown("LoadingText") is not null, 5f));
        Assert.True(player.RunUntil(StartShown, 20f));
        // The revision and id list saved here are what a later start-up compares against to decide
        // whether the id fetch can be skipped.
        Assert.Equal(3, PlayerPrefs.GetInt("item_revision", -1));
        var ids = PrefsUtility.LoadList<string>("all_item_id_list");
        Assert.Equal(9, ids.Count);
        Assert.True(HitomiSkin.IsSkin("hitomi.skins.school"));
        Assert.Equal(AxisMap.Head, HitomiItem.GetInstance("hitomi.items.mimi_cat").Parent);
        // The progress bar must be gone by the time Start appears, so loading has fully ended.
        Assert.Null(Shown("ProgressBar"));

        Run("Title.OnScreenClicked");
        Assert.Equal("Main", Host.ActiveScene);
    }

    [Fact]
    public void AnItemWhoseBundleFailsIsCountedAndTheLoadingStillCompletes()
    {
        // Failing one item's bundle checks that only that item stays unregistered while the others
        // still load.
        server.Failing.Add("hitomi.items.hane_black");
        Begin("Title");
        Assert.True(player.RunUntil(StartShown, 20f));
        Assert.False(HitomiItem.IsItem("hitomi.items.hane_black"));
        Assert.True(HitomiItem.IsItem("hitomi.items.hane_white"));
        Assert.Null(Shown("ProgressBar"));
    }

    [Fact]
    public void NextStartUpWithTheSameRevisionLoadsTheSavedIdsWithoutFetchingThem()
    {
        Begin("Title");
        Assert.True(player.RunUntil(StartShown, 20f));
        // The second start-up only passes if the revision and ids saved by the first survive
        // Restart; clearing the request log after Restart leaves just the second run's requests to
        // check.
        Restart();
        server.Requests.Clear();
        Begin("Title");
        Assert.True(player.RunUntil(StartShown, 20f));
        Assert.Contains("game_data.php check_item_revision", server.Requests);
        Assert.DoesNotContain("game_data.php get_all_item_id", server.Requests);
        Assert.True(HitomiSkin.IsSkin("hitomi.skins.dress"));
    }

    [Fact]
    public void MaintenanceShowsTheEternalPopupAndStopsStartUp()
    {
        server.Maintenance = true;
        Begin("Title");
        Assert.True(player.RunUntil(() => TextOf("PopupText") == "ただいまメンテナンス中です", 5f));
        // Two more seconds give start-up the chance to go on if maintenance did not stop it; no
        // revision check and no finished equipment load show that it stopped.
        player.RunFor(2f);
        Assert.DoesNotContain(server.Requests, r => r.Contains("check_item_revision"));
        Assert.False(Equipment.LoadCompleted);
    }

    [Fact]
    public void NoNetworkShowsTheErrorPopup()
    {
        // With this variable set the network counts as absent, so not a single request may reach
        // the server.
        System.Environment.SetEnvironmentVariable("STANDIN_OFFLINE", "1");
        Begin("Title");
        Assert.True(player.RunUntil(() => TextOf("PopupText") == "インターネット接続がありません。", 2f));
        Assert.Empty(server.Requests);
    }

    [Fact]
    public void ServerErrorOnTheRevisionCheckShowsTheErrorAndItsOkReloadsOnTitle()
    {
        server.Failing.Add("check_item_revision");
        Begin("Title");
        Assert.True(player.RunUntil(() => TextOf("PopupText") == AlertTextList.PopupText[13], 5f));
        // Start must stay hidden while the error popup is up.
        Assert.False(StartShown());

        // Failures are cleared before OK so that the reload on Title can succeed and reset the
        // error flag.
        server.Failing.Clear();
        Run("PopupManager.PanelOKButtonClicked");
        Assert.Equal("Title", Host.ActiveScene);
        Assert.True(player.RunUntil(StartShown, 20f));
        Assert.False(DataLoader.ErrorOccured);
    }

    [Fact]
    public void TitleShowsATipAndTheLoadButtonSwitchesModesSavedOnTheStartingTap()
    {
        Begin("Title");
        Assert.StartsWith("☆", TextOf("Tips"));
        Assert.Equal("高速ロード", TextOf("LoadButtonText"));
        Run("Title.OnLoadButtonClicked");
        Assert.Equal("低速ロード", TextOf("LoadButtonText"));
        // One click switches to the high limit and two more land on it again, so the modes
        // alternate; nothing reaches PlayerPrefs until the starting tap.
        Assert.Equal(AssetBundleGateway.HighLoad, AssetBundleGateway.Instance.CoroutineNumLimit);
        Run("Title.OnLoadButtonClicked", "Title.OnLoadButtonClicked");
        Assert.Equal(AssetBundleGateway.HighLoad, AssetBundleGateway.Instance.CoroutineNumLimit);
        Assert.Equal(-1, PlayerPrefs.GetInt("coroutine_num_limit_key", -1));

        Assert.True(player.RunUntil(StartShown, 20f));
        Run("Title.OnScreenClicked");
        Assert.Equal(AssetBundleGateway.HighLoad, PlayerPrefs.GetInt("coroutine_num_limit_key", -1));
    }

    [Fact]
    public void OldAppTransferChecksTheTokenWithTheServerAndSavesTheUser()
    {
        Begin("OldAppTransfer");
        // Submitting with no token entered shows the invalid-token message at once, with no time
        // stepped.
        Run("OldAppTransferManager.onTransferButtnClicked", "OldAppTransferManager.onSubmitButtonClicked");
        Assert.Equal("無効なトークンです", TextOf("ErrorText"));
        // Stepping 2.1 seconds between attempts lets the previous error run its course before the
        // next one is checked.
        player.RunFor(2.1f);

        // An unknown token is waited on with RunUntil, since its answer comes from the server
        // check.
        Run("input InputText UNKNOWN-TOKEN", "OldAppTransferManager.onSubmitButtonClicked");
        Assert.True(player.RunUntil(() => TextOf("ErrorText") == "無効なトークンです", 2f));
        player.RunFor(2.1f);

        Run("input InputText OLD-APP-1001", "OldAppTransferManager.onSubmitButtonClicked");
        // The result panel counts as open when its x scale reaches 1.
        Assert.True(player.RunUntil(() => Shown("ResultPanel").transform.localScale.x == 1f, 2f));
        Assert.Contains("ユーザID：1001", TextOf("ResultText"));
        Assert.Contains("ユーザ名：たろう", TextOf("ResultText"));

        // Confirming stores the token, id and name from the server's answer and returns to Title.
        Run("OldAppTransferManager.onConfirmButtonClicked");
        Assert.Equal("token-1001", PlayerPrefs.GetString("user_token"));
        Assert.Equal("1001", PlayerPrefs.GetString("user_id"));
        Assert.Equal("たろう", PlayerPrefs.GetString("user_name"));
        Assert.Equal("Title", Host.ActiveScene);
    }

    [Fact]
    public void BackKeyAsksToQuitAndYesQuits()
    {
        Begin("Title");
        // Escape acts as the back key.
        Run("key Escape");
        Assert.Equal("アプリを終了しますか？", TextOf("PopupText"));
        Run("PopupManager.PanelYesButtonClicked");
        Assert.True(Host.QuitRequested);
    }
}
