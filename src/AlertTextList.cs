/// <summary>
/// Holds the text of every popup confirmation question in one string array, with an integer
/// constant per entry giving its index, so callers can write PopupText[AlertTextList.SellItem]
/// instead of a bare number. The array has 21 entries, indexed 0 to 20, and the constants below
/// cover each of those indexes exactly once.
/// </summary>
public static class AlertTextList {
        //List contents of popup questions
        public static string[] PopupText = new string[] {
                "ご飯をあげますか？",                                            //# 0: GiveFood
                "寝かせますか？",                                                //# 1: Sleep
                "起こしますか？",                                                //# 2: Awake
                "戻りますか？",                                                  //# 3: ReturnToMain
                "新しい質問が届いています！\n回答しますか？", //# 4: Question
                "ガチャを回してアイテムをゲットしますか？",               //# 5: Gatya
                "ストーリーを進めますか？",                                      //# 6: Story
                "覚えられる言葉の数を増やしますか？",                    //# 7: ExtendKeyword
                "ダイアモンドが足りません。ダイアモンドを購入しますか？", //# 8: BugDiamond
                "レアスキルを追加しますか？",                                    //# 9: BuySkill
                "アカウントデータを引き継ぎます、よろしいですか？",      //#10: LoadAccount
                "ひとみの体力を拡張して全回復しますか？",  //#11: AddHp
                "アイテムをダイアモンド１つと交換しますか？", //#12: SellItem
                "通信に失敗しました。\nリトライします。",            //#13: Retry WWW
                "音声認識はiOS10以上でのみご利用になれます。", //#14: WrongIosVersion
                "スクリーンショットを撮ってひとみの写真をシェアしましょう！", //#15: TakePicture
                "エラーが発生しました。\nタイトル画面へ戻ります。", //#16: ErrorDialog
                "ひとみの体力を回復しますか？", //#17: SleepRecovery
                "獲得していないアイテムを装着中です。獲得していないアイテムは保存されませんが戻りますか？", //#18: NotAquiredItem
                "動画を見てひとみの体力を\n回復しますか？",  //#19: AdsRecovery
                "アプリを終了しますか？",  //#20: AppQuit
        };
        /// <summary>
        /// Each constant must equal the position of its string in PopupText. Inserting or removing
        /// an array entry shifts every later position, so every constant from that point on must be
        /// renumbered with it. For example, PopupText[AppQuit] reads entry 20, the last one.
        /// </summary>
        public const int GiveFood = 0;
        public const int Sleep = 1;
        public const int Awake = 2;
        public const int ReturnToMain = 3;
        public const int Question = 4;
        public const int Gatya = 5;
        public const int Story = 6;
        public const int ExtendKeyword = 7;
        public const int BuyDiamond = 8;
        public const int BuySkill = 9;
        public const int LoadAccount = 10;
        public const int AddHp = 11;
        public const int SellItem = 12;
        /// <summary>
        /// The text at this index contains a line break, so the popup shows it on two lines.
        /// </summary>
        public const int RetryWWW = 13;
        public const int WrongIosVersion = 14;
        public const int TakePicture = 15;
        public const int ErrorDialog = 16;
        public const int RecoverHp = 17;
        public const int NotAcquiredItem = 18;
        public const int AdsRecovery = 19;
        public const int AppQuit = 20;
}
