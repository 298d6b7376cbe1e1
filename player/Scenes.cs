// The host's part: the scene table. Scenes are not written; each entry creates the objects (name or path) and the
// project's scripts on them, as the code implies (what scripts find by name, who registers where, what persists).
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Every object in the table is created through this one helper, which passes the path and the
    /// scripts to Host.Make; a slash-separated path such as "Canvas/firstView" places the object
    /// under the named parents.
    /// </summary>
    static GameObject Make(string path, params System.Type[] scripts) { return Host.Make(path, scripts); }

    /// <summary>A row template, like a prefab: not shown itself; the copies that scripts make of it are scaled up.</summary>
    static void Template(string path, params string[] parts)
    {
        // A zero scale makes Player.Visible fail, because it checks localScale.x of the object and
        // of every parent. So "click" finds no button in the template or its parts until a script
        // scales a copy up.
        Make(path).transform.localScale = new Vector3(0f, 0f, 0f);
        // Each part becomes a child under the template's path. For example,
        // Template("QuestionAnswer", "Question", "AnswerInput") makes QuestionAnswer/Question and
        // QuestionAnswer/AnswerInput, and both stay hidden with their zero-scaled parent.
        foreach (var part in parts) Make(path + "/" + part);
    }

    /// <summary>
    /// Called once, from the Player constructor. Each entry only stores a builder under a scene
    /// name, and no object exists until Host runs that builder. Host.Start does this with the name
    /// Player.Start passes, which is "FirstRun" by default.
    /// </summary>
    public static void Register()
    {
        Host.Scenes["FirstRun"] = () =>
        {
            Make("FirstRun", typeof(FirstRun));
            Make("Canvas/firstView");
            Make("Canvas/alert");
        };
        Host.Scenes["Title"] = () =>
        {
            // The Title script and its observer share one object; Start, Tips and LoadButton are
            // plain children of it.
            Make("Title", typeof(Title), typeof(TitleSceneObserver));
            Make("Title/Start");
            Make("Title/Tips");
            Make("Title/LoadButton/LoadButtonText");
            // The managers that live on across scenes start here.
            Make("DataLoader", typeof(DataLoader));
            Make("APIGateway", typeof(APIGateway));
            Make("AssetBundleGateway", typeof(AssetBundleGateway));
            Make("ServiceStateCheck", typeof(ServiceStateCheck));
            Make("HPManager", typeof(HPManager));
            Make("IAPManager", typeof(IAPManager));
            Make("BackGroundMusic", typeof(BGMManager));
        };
        Host.Scenes["Main"] = () =>
        {
            // The managers that live on from here: the player's account, the game server's gateway and the voice.
            Make("UserManager", typeof(UserManager));
            Make("RalvaliaGateway", typeof(RalvaliaGateway));
            Make("Sound", typeof(SoundManager), typeof(AITalkGateway), typeof(AITalkVoicePlayer), typeof(SpeechRecognitionManager));
            Make("Sound/HitomiSpeaker");
            // The room.
            Make("MainSceneObserver", typeof(MainSceneObserver));
            Make("UIManager", typeof(UIManager));
            Make("BehaviorManager", typeof(BehaviorManager));
            Make("HitomiManager", typeof(HitomiManager));
            Make("AnimationManager", typeof(AnimationManager));
            Make("TouchManager", typeof(TouchManager));
            Make("LevelManager", typeof(LevelManager));
            Make("DesireManager", typeof(DesireManager));
            Make("DialogManager", typeof(DialogManager));
            Make("NotificationManager", typeof(NotificationManager));
            Make("QuestionManager", typeof(QuestionManager));
            Make("ItemManager", typeof(ItemManager));
            Make("FallingSkillManager", typeof(FallingSkillManager));
            Make("EffectManager", typeof(EffectManager));
            Make("AdsManager", typeof(AdsManager));
            // ListScenarioExecuter starts every scene's line coroutine on
            // LocalScenarioManager.GetInstance(), and this is the scene that creates that script,
            // together with the map executer that jumps and exits go to.
            Make("LocalScenarioManager", typeof(LocalScenarioManager), typeof(SkillChoicesManager), typeof(MapScenarioExecuter));
            Make("SESpeaker", typeof(SoundEffectManager));
            Make("FrontCanvas");
            // The questionnaire's answer form and its backdrop are shown by scaling them up.
            Template("QuestionAnswer", "Question", "AnswerInput");
            // A single hidden object with no parts.
            Template("BackGround");
            Template("FallingSkillManager/SkillBall");
            Template("FallingSkillManager/DiamondBall");
            Make("FallingSkillManager/SkillBall", typeof(SkillBallScript));
            Make("FallingSkillManager/DiamondBall", typeof(SkillBallScript));
            // These are the character's touchable parts. "touch" and "tap" pick the first active
            // object with the given name, so "touch Head" presses the Head object made from
            // Hitomi/Body/Neck/Head.
            foreach (var part in new[] { "Hitomi/Body/Secret", "Hitomi/Body/Neck/Head", "Hitomi/Body/RightUpperArm/RightForeArm", "Hitomi/Body/LeftUpperArm/LeftForeArm",
                "Hitomi/Body/RightThigh/RightCalf", "Hitomi/Body/LeftThigh/LeftCalf" })
                Make(part);
        };
        Host.Scenes["Gatya"] = () =>
        {
            Make("GatyaManager", typeof(GatyaManager), typeof(GatyaType), typeof(GachaSceneObserver));
            Make("SESpeaker", typeof(SoundEffectManager));
            foreach (var path in new[] { "gatya", "ball", "toggle", "gatyaType0", "gatyaType1", "gatyaType2", "SceneBackButton",
                "gatyaTypeView", "gatyaTypeText", "GachaItemView/itemRank", "GachaItemView/itemName", "GachaItemView/itemImage" })
                Make(path);
            // The two scripted objects come after the plain list, which has already made
            // GachaItemView's itemRank, itemName and itemImage children.
            Make("flashLay", typeof(Popup));
            Make("GachaItemView", typeof(ItemView));
        };
        Host.Scenes["shop"] = () =>
        {
            Make("ShopItemManager", typeof(ShopItemManager));
            foreach (var path in new[] { "shopItemName", "shopRankName", "fittingButton/Text", "rankText",
                "ShopItemManager/ItemList/_itemListContent", "ShopItemManager/CategoryList/_categoryListContent" })
                Make(path);
            // These are row templates for the item and category lists, each with its image part
            // and an overlay or label part.
            Template("ShopItemManager/_itemNode", "itemImage", "overLay");
            Template("ShopItemManager/_categoryNode", "categoryImage", "categoryText");
        };
        Host.Scenes["Keyword"] = () =>
        {
            Make("KeywordSetting", typeof(KeywordSetting));
            // KeywordSetting.Awake finds these two objects by name and takes their InputField and
            // Text. The command "input keywordInput <word>" fills this field, and Teach then reads
            // it as CurrentKeyword.
            Make("KeywordSetting/keywordInput");
            Make("KeywordSetting/keywordCount");
        };
        // A scene with a single object is written as one expression.
        Host.Scenes["Menu"] = () => Make("Menu", typeof(LoadAccountManager));
        Host.Scenes["WebView"] = () => Make("WebViewManager", typeof(WebViewManager));
        Host.Scenes["ServiceInfo"] = () =>
        {
            Make("ServiceInfoManager", typeof(ServiceInfoManager));
            Make("Canvas/VersionText");
            Make("Canvas/IdText");
        };
        Host.Scenes["Prologue"] = () =>
        {
            Make("PrologueManager", typeof(PrologueManager));
            Make("Canvas/mainText");
            Make("keybordSound");
            Make("tapSound");
        };
        Host.Scenes["OldAppTransfer"] = () =>
        {
            Make("OldAppTransferManager", typeof(OldAppTransferManager));
            // The panels are shown by scaling them up, so they start scaled down.
            Make("OldAppTransferManager/InputPanel").transform.localScale = new Vector3(0f, 0f, 0f);
            Make("OldAppTransferManager/ResultPanel").transform.localScale = new Vector3(0f, 0f, 0f);
            // The children of the zero-scaled panels are hidden from "click" as well, because
            // Player.Visible walks up through every parent.
            Make("OldAppTransferManager/InputPanel/InputText");
            Make("OldAppTransferManager/InputPanel/ErrorText");
            Make("OldAppTransferManager/ResultPanel/ResultText");
        };
        Host.Scenes["Popup"] = () =>
        {
            // PopupManager keeps its canvas across scenes, and with it the panels it found.
            const string canvas = "PopupCanvas/";
            Make("PopupCanvas", typeof(PopupManager), typeof(SceneTransManager));
            // These four panels each show a message, so each gets a PopupText child as well as its
            // Popup script.
            foreach (var panel in new[] { "PopupPanel", "PopupEternalPanel", "PopupPanelYesNo", "PopupPanelThree" })
            {
                Make(canvas + panel, typeof(Popup));
                Make(canvas + panel + "/PopupText");
            }
            foreach (var panel in new[] { "BackGroundOverlay", "DiamondPanel", "DiamondConfirmPanel", "flashBack", "HitomisPanel",
                "ChoicePanel", "NotePanel", "Note", "SkillPanel", "DisablePanel", "InputTokenPanel", "AccountInfoPanel",
                "SkillDebugPanel", "NetworkAlertPanel", "NotificationPanel" })
                Make(canvas + panel, typeof(Popup));
            Make(canvas + "BlackoutOverlay", typeof(Overlay));
            // flashBack already has a Popup from the loop above and now also gets the typing
            // script. FlashBackManager.Awake looks up its child "flashText", which the next line
            // creates.
            Make(canvas + "flashBack", typeof(FlashBackManager));
            Make(canvas + "flashBack/flashText");
            // These panels get Popup here, and MenuPanel, SettingPanel, LogPanel and KeywordPanel
            // then each receive their own script below.
            foreach (var panel in new[] { "MenuPanel", "SettingPanel", "KeywordPanel", "LogPanel", "PopupScrollPanel" })
                Make(canvas + panel, typeof(Popup));
            Make(canvas + "MenuPanel", typeof(MenuPanel));
            Make(canvas + "MenuPanel/ItemList");
            Make(canvas + "SettingPanel", typeof(SettingPanel));
            Make(canvas + "SettingPanel/ItemList/_itemListContent");
            Template(canvas + "SettingPanel/_itemNode", "SettingText");
            Make(canvas + "LogPanel", typeof(LogPanel));
            Make(canvas + "LogPanel/logText");
            Make(canvas + "KeywordPanel", typeof(KeywordPanel));
            // KeywordPanel.InitializeKeywordList writes the word list into the child named exactly
            // "keywordText", so this name must stay in step with that lookup.
            Make(canvas + "KeywordPanel/keywordText");
            // The diamond shop: a row per product, then the seller notice row.
            Make(canvas + "DiamondPanel", typeof(DiamondPanel));
            Make(canvas + "DiamondPanel/diamondNum");
            Make(canvas + "DiamondPanel/ItemList/_itemListContent");
            // Product rows show a diamond count and a price. The separate settings-style template
            // holds the seller notice row.
            Template(canvas + "DiamondPanel/_itemNode", "diamondNum", "price");
            Template(canvas + "DiamondPanel/_settingNode", "SettingText");
            // The owned items: rows of three buttons, skins or items.
            Make(canvas + "HitomisPanel", typeof(HitomisListManager));
            Make(canvas + "HitomisPanel/hitomiButton/Text");
            Make(canvas + "HitomisPanel/itemButton/Text");
            Make(canvas + "HitomisPanel/indexText");
            Make(canvas + "HitomisPanel/ItemList/_baseListContent");
            Template(canvas + "HitomisPanel/_itemNode", "itemName", "itemImage");
            Template(canvas + "HitomisPanel/_baseNode");
            // The nested loops give three buttons times four parts, so twelve objects under the
            // hidden row template, for example HitomisPanel/_baseNode/itemButton2/count.
            foreach (var button in new[] { "itemButton1", "itemButton2", "itemButton3" })
                foreach (var part in new[] { "overlay", "count", "itemName", "itemImage" })
                    Make(canvas + "HitomisPanel/_baseNode/" + button + "/" + part);
            // The skills: rows of three buttons, normal or rare.
            Make(canvas + "SkillPanel", typeof(SkillListManager));
            Make(canvas + "SkillPanel/itemList/_baseListContent");
            Make(canvas + "SkillPanel/normalButton/Text");
            Make(canvas + "SkillPanel/rareButton/Text");
            Template(canvas + "SkillPanel/_baseNode");
            // Here it is three buttons times two parts, so six objects under the hidden skill row
            // template.
            foreach (var button in new[] { "itemButton1", "itemButton2", "itemButton3" })
                foreach (var part in new[] { "overlay", "itemName" })
                    Make(canvas + "SkillPanel/_baseNode/" + button + "/" + part);
            // The diary: one page per date, each page listing the learned words.
            Make(canvas + "Note", typeof(NoteManager));
            Make(canvas + "Note/itemList/_itemListContent");
            Template(canvas + "Note/_itemNode", "_itemListContent", "_dateText", "_mainText", "_smallText1", "_smallText2");
            // The page template gets the NotePanel script on top of the parts made just above.
            Make(canvas + "Note/_itemNode", typeof(NotePanel));
            // A second template nested inside the page template, Note/_itemNode/_itemNode with its
            // learnedText part, is the row used for each learned word.
            Template(canvas + "Note/_itemNode/_itemNode", "learnedText");
            // The remaining parts are made directly under the canvas prefix, so
            // "ChoicePanel/choice1" becomes PopupCanvas/ChoicePanel/choice1 under the ChoicePanel
            // made earlier.
            foreach (var path in new[] { "AudioSource", "LoadingText", "ProgressBar", "DiamondConfirmPanel/useDiamondNum",
                "DiamondConfirmPanel/diamondNum", "DiamondConfirmPanel/alertText", "ChoicePanel/choice1", "ChoicePanel/choice2",
                "ChoicePanel/choice3", "ChoicePanel/choice4", "InputTokenPanel/tokenField", "AccountInfoPanel/accountInfo",
                "SkillDebugPanel/skillInput" })
                Make(canvas + path);
        };
    }
}
