/*
 * Walks the first screens: FirstRun, the web view, Prologue, OldAppTransfer and Title, each test
 * starting with Begin on a named scene. After each button command the tests check the active
 * scene, the saved first_run flag and preferences file, and the audio sources' played lists. The
 * last test checks that malformed commands return an error text and leave the game able to go on.
 */
using System.Linq;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The first screens: terms, web view, prologue and the old-app transfer screen.</summary>
public class StartTests : GameTest
{
    [Fact]
    public void FirstRunShowsTheTermsUntilAnEarlierRunSavedFirstRun()
    {
        Begin("FirstRun");
        Assert.Equal("FirstRun", Host.ActiveScene);
        Assert.NotNull(Shown("firstView"));
        Assert.Null(Shown("alert"));

        // Once first_run is saved as 1, the next FirstRun start goes straight to Title.
        PlayerPrefs.SetInt("first_run", 1);
        PlayerPrefs.Save();
        Restart();
        Begin("FirstRun");
        Assert.Equal("Title", Host.ActiveScene);
    }

    [Fact]
    public void TermsAndPrivacyOpenInTheWebViewAndCloseBackToFirstRun()
    {
        Begin("FirstRun");
        Run("FirstRun.onUseOfTermsButtonClicked");
        Assert.Equal("WebView", Host.ActiveScene);
        var view = Script<WebViewObject>();
        Assert.Equal(ServiceInfoManager._termsOfService, view.Url);
        Assert.True(view.Visible);

        // Back goes back in the page's history: the game's first page has none, and the web view stays.
        Run("WebViewManager.BackButtonClicked");
        Assert.Equal(ServiceInfoManager._termsOfService, view.Url);
        Assert.Equal("WebView", Host.ActiveScene);

        // Closing goes straight back: the service page is not loaded on the way.
        int servicePages = 0;
        // Wrapping the ServiceInfo loader counts each load of it, so a close that passed through
        // the service page would make the count nonzero.
        var servicePage = Host.Scenes["ServiceInfo"];
        Host.Scenes["ServiceInfo"] = () => { servicePages++; servicePage(); };
        Run("WebViewManager.CloseButtonClicked");
        Assert.Equal("FirstRun", Host.ActiveScene);
        Assert.Equal(0, servicePages);
        Run("FirstRun.onPrivacyPolicyButtonClicked");
        Assert.Equal(ServiceInfoManager._privacyPolicy, Script<WebViewObject>().Url);
    }

    [Fact]
    public void DisagreeShowsTheAlertAndAgreeSavesAndLoadsPrologue()
    {
        Begin("FirstRun");
        Run("FirstRun.onDisAgreeClicked");
        Assert.NotNull(Shown("alert"));
        Assert.Equal("FirstRun", Host.ActiveScene);

        Run("FirstRun.onAgreeClicked");
        Assert.Equal("Prologue", Host.ActiveScene);
        // Agreeing writes the preferences file into the data folder.
        Assert.True(File.Exists(Path.Combine(dataDir, "playerprefs.json")));
    }

    [Fact]
    public void PrologueTypesItsLinesWithSoundsThenLoadsOldAppTransfer()
    {
        Begin("Prologue");
        // After 0.9 seconds only part of the first line is typed: between 10 and 30 characters,
        // and a prefix of the full line.
        player.RunFor(0.9f);
        var text = Shown("mainText").GetComponent<UnityEngine.UI.Text>().text;
        Assert.InRange(text.Length, 10, 30);
        Assert.StartsWith(text, "初めまして、私はAI少女ひとみを開発した人工知能研究者です。");
        // Typing plays the keyboard sound; the tap sound has not played yet.
        Assert.NotEmpty(Shown("keybordSound").GetComponent<AudioSource>().Played);
        Assert.Empty(Shown("tapSound").GetComponent<AudioSource>().Played);
        Assert.NotNull(ManagerList.PopupManager);

        Assert.True(player.RunUntil(() => Host.ActiveScene == "OldAppTransfer", 30f));
        // After the scene change one PopupManager sits on its root, so loading does not add a
        // second one.
        Assert.Single(Host.FindScript<PopupManager>().transform.root.gameObject.GetComponents<PopupManager>());
    }

    [Fact]
    public void OldAppTransferShowsTheInputPanelAndCancelGoesToTitle()
    {
        Begin("OldAppTransfer");
        var panel = Host.Objects.Single(o => o.name == "InputPanel").transform;
        // The input panel is hidden by an x scale of 0 and shown by 1.
        Assert.Equal(0f, panel.localScale.x);
        Run("OldAppTransferManager.onTransferButtnClicked");
        Assert.Equal(1f, panel.localScale.x);
        Assert.Contains("InputText", Host.Screen());
        Run("OldAppTransferManager.onTransferBackButtonClicked");
        Assert.DoesNotContain("InputText", Host.Screen());
        Run("OldAppTransferManager.onCancelButtnClicked");
        Assert.Equal("Title", Host.ActiveScene);
    }

    [Fact]
    public void AMistypedCommandIsToldAndTheGameGoesOn()
    {
        Begin("Title");
        // Execute returns the error text, which starts with the command as it was given.
        foreach (var command in new[] { "key Space", "wait x", "drag 1", "IAPManager.ProcessPurchase" })
            Assert.StartsWith("cannot read the command: " + command, player.Execute(command));
        // After the refused commands the title still reaches its Start prompt, and a tap enters
        // Main.
        Assert.True(player.RunUntil(() => Shown("Start") is not null, 20f));
        Run("Title.OnScreenClicked");
        Assert.Equal("Main", Host.ActiveScene);
    }
}
