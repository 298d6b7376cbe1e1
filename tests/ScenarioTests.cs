/*
 * Exercises the skill scenarios she runs: the normal and rare skill tabs, server scenarios with
 * lines, choices, text input and jumps, the 21 game, falling skill balls, the debug panel and
 * cancellation. Most tests start from EnterQuietMain, so the greeting is over, then start a skill
 * by command or tap. They follow it through the choice labels, her utterance text and
 * LocalScenarioManager.IsRunning. Choices are read from the four choice labels, so a test sees
 * only what is on screen. TextExtensions reads the labels under a panel in sorted order.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Skills the character performs: the skill panel, server map scenarios, the 21 game, balls, the debug panel.</summary>
public class ScenarioTests : GameTest
{
    const string FreeTalk = "ねえねえ、名無し、何してるの？";

    /// <summary>
    /// Read through GetInstance on every access rather than kept in a field.
    /// </summary>
    LocalScenarioManager Scenarios { get { return LocalScenarioManager.GetInstance(); } }

    /// <summary>
    /// Enters Main, waits for the greeting and half a second more, so a skill started next does not
    /// overlap the greeting.
    /// </summary>
    void EnterQuietMain()
    {
        EnterMain();
        Assert.True(Says(FreeTalk));
        player.RunFor(0.5f);
    }

    /// <summary>She has said a line and the scene has moved on to what follows it.</summary>
    void SaysAndGoesOn(string line)
    {
        // Waiting for the speech to end, plus a tenth of a second, lets the scenario step past the
        // line, so the next input reaches the branch after it.
        Assert.True(Says(line));
        Assert.True(player.RunUntil(() => !ManagerList.SoundManager.IsSpeaking, 1f));
        player.RunFor(0.1f);
    }

    /// <summary>
    /// Drops the labels for which TextOf gives null, so two shown choices give an array of length
    /// two.
    /// </summary>
    string[] ShownChoices()
    {
        return new[] { "choice1", "choice2", "choice3", "choice4" }.Select(TextOf).Where(t => t is not null).ToArray();
    }

    [Fact]
    public void TheNormalTabListsTheServersSkillsAndATapRunsOne()
    {
        EnterQuietMain();
        Run("UIManager.onSkillButtonClicked");
        // GetComponentsInChildrenText sorts its texts, so this order is sorted, not the on-screen
        // order.
        Assert.Equal(new[] { "あいことば", "じゃんけん" }, Shown("_baseListContent").GetComponentsInChildrenText());
        Run("click じゃんけん");
        // Tapping a skill closes the panel at once and starts the scenario.
        Assert.Null(Shown("SkillPanel"));
        Assert.True(Scenarios.IsRunning());
        Assert.True(Says("じゃんけんしよう！"));
    }

    [Fact]
    public void AServerSkillSaysItsLinesOffersChoicesJumpsAndExits()
    {
        EnterQuietMain();
        Run("LocalScenarioManager.Execute じゃんけん");
        Assert.True(Says("じゃんけんしよう！"));
        Assert.True(player.RunUntil(() => ShownChoices().Length == 3, 2f));
        Assert.Equal(new[] { "グー", "チョキ", "パー" }, ShownChoices());
        // A scenario fetched from the server meanwhile is kept, and runs when this one ends.
        Run("MapScenarioExecuter.ExecuteFromServer おはなし");
        // One second lets the fetched scenario arrive while the choices still wait for an answer.
        player.RunFor(1f);
        Run("PopupManager.onChoice2Clicked");
        Assert.True(Says("わたしはグー！わたしの勝ち！"));
        // The chosen branch ends the skill, and the kept scenario then says its first line.
        Assert.True(player.RunUntil(() => !Scenarios.IsRunning(), 2f));
        Assert.Null(Shown("ChoicePanel"));
        Assert.True(Says("お話を三つするね。"));
    }

    [Fact]
    public void ASkillStartedAsleepRunsWhenSheWakesBeforeItsScriptHasCome()
    {
        // With HP at 5, a single sent utterance brings her to Sleeping, which the test waits for.
        PlayerPrefs.SetInt("hp", 5);
        EnterMain(voice: true);
        Assert.True(Says(FreeTalk));
        Run("input UtteranceInput a", "UIManager.SendButtonClicked");
        Assert.True(player.RunUntil(() => ManagerList.BehaviorManager.CurrentBehavior == BehaviorManager.Sleeping, 3f));
        // player.Execute issues the skill with no frame after it, so it is started while she still
        // sleeps and before its script has come.
        player.Execute("LocalScenarioManager.Execute じゃんけん");
        // Raising HP to 50 wakes her, and the waiting skill must then say its first line.
        ManagerList.HPManager.HP = 50;
        Assert.True(Says("じゃんけんしよう！"));
    }

    [Fact]
    public void ATextInputBranchTakesTheNextUtteranceInsteadOfTheChat()
    {
        EnterQuietMain();
        Run("LocalScenarioManager.Execute あいことば");
        SaysAndGoesOn("あいことばを言ってね。");
        // Only chat requests are counted; an unchanged count shows that the typed text went to the
        // scenario's input branch.
        int sent = server.Requests.Count(r => r == "game.php chat");
        Run("input UtteranceInput ひらけごま", "UIManager.SendButtonClicked");
        Assert.True(Says("正解！扉が開いたよ。"));
        Assert.Equal(sent, server.Requests.Count(r => r == "game.php chat"));
        Assert.True(player.RunUntil(() => !Scenarios.IsRunning(), 3f));
    }

    [Fact]
    public void AQuizOffersItsAnswersPlaysTheChosenOneAndItsDefaultAfterAnUnmatchedAnswer()
    {
        EnterQuietMain();
        Run("LocalScenarioManager.Execute 山のクイズ");
        Assert.True(Says("日本で一番高い山はどこでしょう？"));
        Assert.True(player.RunUntil(() => ShownChoices().Length == 2, 2f));
        // The answers come in no fixed order, so they are compared sorted, and the right one is
        // clicked wherever it appears.
        Assert.Equal(new[] { "エベレスト", "富士山" }, ShownChoices().OrderBy(c => c));
        // The choice handlers are numbered from 1, so the array index is shifted by one.
        Run("PopupManager.onChoice" + (System.Array.IndexOf(ShownChoices(), "富士山") + 1) + "Clicked");
        Assert.True(Says("正解！さすがだね。"));
        Assert.True(player.RunUntil(() => !Scenarios.IsRunning(), 3f));

        Run("LocalScenarioManager.Execute なぞなぞ");
        SaysAndGoesOn("パンはパンでも食べられないパンは？");
        // An answer that matches no branch plays the quiz's default line.
        Run("input UtteranceInput 食パン", "UIManager.SendButtonClicked");
        Assert.True(Says("答えはフライパンでした。"));
    }

    [Fact]
    public void AGroupsRandomAllPlaysEveryMemberOnce()
    {
        EnterQuietMain();
        Run("LocalScenarioManager.Execute おはなし");
        Assert.True(Says("お話を三つするね。"));
        // Collects each distinct line ending in the story suffix until the scenario ends; three
        // distinct lines show all three members played, in any order.
        var said = new System.Collections.Generic.List<string>();
        player.RunUntil(() =>
        {
            var text = TextOf("HitomiUtterance");
            if (text.EndsWith("のお話。") && !said.Contains(text)) said.Add(text);
            return !Scenarios.IsRunning();
        }, 20f);
        Assert.Equal(3, said.Count);
        Assert.Contains("いぬのお話。", said);
        Assert.Contains("ねこのお話。", said);
        Assert.Contains("とりのお話。", said);
    }

    [Fact]
    public void TheTwentyOneGameTakesAClickedOrTypedContinuationAndWhoeverSaysTwentyOneLoses()
    {
        EnterQuietMain();
        Run("LocalScenarioManager.Execute 21ゲーム");
        Assert.True(player.RunUntil(() => TextOf("HitomiUtterance")?.StartsWith("交代に１個から3個まで") == true, 5f));
        var choices = new string[0];
        // Twelve turns cap the loop; it stops as soon as the scenario has ended.
        for (int turn = 0; turn < 12 && Scenarios.IsRunning(); turn++)
        {
            // The next turn's choices, not the last ones left standing.
            var last = choices;
            // last holds the previous turn's array, so the wait ends only when new choices replace
            // the old ones, not while the old ones are still shown.
            Assert.True(player.RunUntil(() => (ShownChoices().Length > 0 && !ShownChoices().SequenceEqual(last)) || !Scenarios.IsRunning(), 30f));
            if (!Scenarios.IsRunning()) break;
            choices = ShownChoices();
            Assert.InRange(choices.Length, 1, 3);
            // Every choice continues the count from the same number, so all start with the first
            // part of the first choice; for example "5", "5,6" and "5,6,7" all start with "5".
            Assert.All(choices, c => Assert.StartsWith(choices[0].Split(',')[0], c));
            // Every other turn the choice is typed instead of clicked.
            if (turn % 2 == 0) Run("PopupManager.onChoice1Clicked");
            else Run("input UtteranceInput " + choices[0], "UIManager.SendButtonClicked");
        }
        Assert.False(Scenarios.IsRunning());
        Assert.True(player.RunUntil(() => TextOf("HitomiUtterance") == "楽しかったね、また勝負しようね！", 20f));
    }

    [Fact]
    public void TheRareTabRunsOwnedSkillsAndSellsOthersForDiamonds()
    {
        EnterAsTaro();
        Run("UIManager.onSkillButtonClicked", "SkillListManager.onRareSkillClicked");
        // With 4 diamonds the buy-diamond alert shows; with 5 the buy-skill confirmation shows,
        // and buying leaves 0, so the skill costs five.
        DiamondManager.Instance.SetAllNum(0, 4);
        Run("click なぞなぞ");
        Assert.Equal(AlertTextList.PopupText[AlertTextList.BuyDiamond], TextOf("alertText"));
        Run("PopupManager.CloseDiamondConfirm");

        DiamondManager.Instance.SetAllNum(0, 5);
        Run("click なぞなぞ");
        Assert.Equal(AlertTextList.PopupText[AlertTextList.BuySkill], TextOf("alertText"));
        Run("PopupManager.onDiamondConfirmYesButtonClicked");
        Assert.True(player.RunUntil(() => UserSkillList.HasSkill("なぞなぞ"), 3f));
        Assert.Equal(0, DiamondManager.Instance.GetNum());

        Run("SkillListManager.onRareSkillClicked", "click なぞなぞ");
        Assert.True(Says("パンはパンでも食べられないパンは？"));

        // The server keeps the skill and the spent diamonds when both are started again.
        server.Dispose();
        StartServer();
        Restart();
        EnterMain();
        // Waiting for the free request lets the startup exchange finish before the skill list is
        // checked.
        Assert.True(player.RunUntil(() => server.Requests.Contains("game.php free"), 5f));
        Assert.DoesNotContain("game.php incorrect_skill", server.Requests);
        Assert.True(UserSkillList.HasSkill("なぞなぞ"));

        // The device shows more diamonds than the server holds: the server refuses with its message.
        DiamondManager.Instance.SetAllNum(0, 5);
        Run("UIManager.onSkillButtonClicked", "SkillListManager.onRareSkillClicked", "click おはなし", "PopupManager.onDiamondConfirmYesButtonClicked");
        Assert.True(player.RunUntil(() => TextOf("PopupText") == "ダイアモンドが足りません。", 3f));
        Assert.False(UserSkillList.HasSkill("おはなし"));
    }

    [Fact]
    public void RandomSkillBallsFallAndATapMakesHerDoTheirSkillTheScenarioBallClearingTheOthers()
    {
        EnterQuietMain();
        ManagerList.FallingSkillManager.DropDiamond();
        // The next ball to fall is addressed as SkillBall #(earlier + 1).
        int earlier = SkillBallScript.BallCount;
        // Balls fall at random, a draw a second: each is tapped as it falls, until one starts the 21 game.
        while (!Scenarios.IsRunning())
        {
            Assert.True(player.RunUntil(() => SkillBallScript.BallCount > earlier, 2000f, 1f));
            // The tap alone, with no frame after it in which another ball could fall.
            player.Execute("click SkillBall #" + (earlier + 1));
            // After the tap, either the scenario has started or that ball is gone and the count is
            // back to earlier, so the next ball again gets the number earlier + 1.
            Assert.True(Scenarios.IsRunning() || SkillBallScript.BallCount == earlier);
        }
        // The scenario ball took every ball with it (and no more fall while this is checked).
        ManagerList.FallingSkillManager.enabled = false;
        player.RunFor(0.1f);
        Assert.Null(Shown("SkillBall"));
        Assert.True(player.RunUntil(() => TextOf("HitomiUtterance")?.StartsWith("交代に１個から3個まで") == true, 20f));
    }

    [Fact]
    public void TheSkillDebugPanelRunsATypedSkill()
    {
        EnterQuietMain();
        Run("PopupManager.PopupSkillDebugPanel", "input skillInput じゃんけん", "PopupManager.RunSkillDebugButtonClicked");
        // Running a skill closes the debug panel before its choices show.
        Assert.Null(Shown("SkillDebugPanel"));
        Assert.True(player.RunUntil(() => ShownChoices().Length == 3, 5f));
        Run("PopupManager.onChoice1Clicked");
        Assert.True(player.RunUntil(() => !Scenarios.IsRunning(), 5f));
        // A name the server does not know ends the scenario instead of leaving it waiting.
        Run("PopupManager.PopupSkillDebugPanel", "input skillInput ないスキル", "PopupManager.RunSkillDebugButtonClicked");
        // The server knows no such skill: it ends, and she answers the chat again.
        Assert.True(player.RunUntil(() => !Scenarios.IsRunning(), 2f));
        Run("input UtteranceInput こんにちは", "UIManager.SendButtonClicked");
        Assert.True(Says("こんにちは、名無し！来てくれてうれしいな。"));
    }

    [Fact]
    public void ForcingASkillEndsTheRunningOneWithItsChoicesAndItsWaitForText()
    {
        EnterQuietMain();
        Run("LocalScenarioManager.Execute 山のクイズ");
        Assert.True(player.RunUntil(() => ShownChoices().Length == 2, 5f));
        Run("UIManager.onSkillButtonClicked", "click じゃんけん");
        // Forcing a skill from the panel replaces the quiz's two choices with the new skill's
        // three.
        Assert.True(player.RunUntil(() => ShownChoices().SequenceEqual(new[] { "グー", "チョキ", "パー" }), 5f));
        Run("PopupManager.onChoice1Clicked");
        Assert.True(player.RunUntil(() => !Scenarios.IsRunning(), 5f));

        Run("LocalScenarioManager.Execute あいことば");
        SaysAndGoesOn("あいことばを言ってね。");
        // With the arguments False True, the new skill still replaces the one waiting for text, so
        // the typed answer below is taken as one of the new skill's choices.
        Run("LocalScenarioManager.Execute じゃんけん False True");
        Assert.True(player.RunUntil(() => ShownChoices().Length == 3, 5f));
        Run("input UtteranceInput パー", "UIManager.SendButtonClicked");
        Assert.True(Says("わたしはチョキ！わたしの勝ち！"));
        Assert.Null(Shown("ChoicePanel"));
        Assert.True(player.RunUntil(() => !Scenarios.IsRunning(), 3f));
    }

    [Fact]
    public void LeavingMainCancelsTheChoicesAndTheRunningSkill()
    {
        EnterQuietMain();
        Run("LocalScenarioManager.Execute じゃんけん");
        Assert.True(player.RunUntil(() => ShownChoices().Length == 3, 5f));
        // Kept before leaving Main, so the check is on the instance that was running.
        var skills = Scenarios;
        Run("UIManager.onGachButtonClicked");
        Assert.Equal("Gatya", Host.ActiveScene);
        Assert.Null(Shown("ChoicePanel"));
        Assert.False(skills.IsRunning());
        Assert.False(MapScenarioExecuter.Instance.IsRunning());
    }
}

/// <summary>
/// Reads shown labels through the Host's object list.
/// </summary>
static class TextExtensions
{
    /// <summary>The texts shown under an object, in order.</summary>
    public static string[] GetComponentsInChildrenText(this GameObject root)
    {
        // Only active objects with nonempty Text components are taken, and the texts are sorted.
        return Host.Objects.Where(o => o.activeInHierarchy && IsUnder(o.transform, root.transform))
            .SelectMany(o => o.GetComponents<Text>()).Select(t => t.text).Where(t => t.Length > 0).OrderBy(t => t).ToArray();
    }

    static bool IsUnder(Transform t, Transform root)
    {
        // Walks up the parents until it reaches the root or runs out of parents.
        for (; t is not null; t = t.parent) if (t == root) return true;
        return false;
    }
}
