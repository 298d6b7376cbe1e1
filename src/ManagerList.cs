/*
 * Holds one static reference per scene manager, so any script can reach the others without
 * searching the scene. Each manager is expected to assign itself, as NoteManager does in Awake.
 * Every reference starts null, and a caller that runs before the owner registers sees null. Static
 * properties outlive scene loads, so a reference stays set until it is overwritten or cleared. A
 * destroyed manager left here compares equal to null under Unity's object equality.
 */
using UnityEngine;

public static class ManagerList
{
    public static BehaviorManager BehaviorManager { get; set; }

    public static UIManager UIManager { get; set; }

    public static PopupManager PopupManager { get; set; }

    public static SoundManager SoundManager { get; set; }

    public static RalvaliaGateway RalvaliaGateway { get; set; }

    public static UserManager UserManager { get; set; }

    public static HitomiManager HitomiManager { get; set; }

    public static DesireManager DesireManager { get; set; }

    public static AnimationManager AnimationManager { get; set; }

    public static ItemManager ItemManager { get; set; }

    public static DialogManager DialogManager { get; set; }

    public static TouchManager TouchManager { get; set; }

    public static DataLoader DataLoader { get; set; }

    public static QuestionManager QuestionManager { get; set; }

    public static FlashBackManager FlashBackManager { get; set; }

    public static GatyaManager GatyaManager { get; set; }

    public static GatyaType GatyaType { get; set; }

    public static FallingSkillManager FallingSkillManager { get; set; }

    public static KeywordSetting KeywordSetting { get; set; }

    public static LevelManager LevelManager { get; set; }

    public static NoteManager NoteManager { get; set; }

    public static SkillListManager SkillListManager { get; set; }

    public static LocalScenarioManager LocalScenarioManager { get; set; }

    public static HitomisListManager HitomisListManager { get; set; }

    public static SettingPanel SettingPanel { get; set; }

    public static LoadAccountManager LoadAccountManager { get; set; }

    public static HPManager HPManager { get; set; }

    public static ShopItemManager ShopItemManager { get; set; }

    public static NotificationManager NotificationManager { get; set; }

    public static EffectManager EffectManager { get; set; }

    public static SpeechRecognitionManager SpeechRecognitionManager { get; set; }

    public static IAPManager IAPManager { get; set; }

    public static AdsManager AdsManager { get; set; }

    public static DiamondPanel DiamondPanel { get; set; }

    public static SceneTransManager SceneTransManager { get; set; }

    /// <summary>
    /// Resets only PopupManager. PrologueManager treats a null PopupManager as the cue to load the
    /// Popup scene additively, so after this call the next prologue start loads that scene again.
    /// </summary>
    public static void ClearManagers()
    {
        PopupManager = null;
    }
}
