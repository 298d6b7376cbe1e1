/// <summary>
/// Skill IDs index into SkillName, so ID n must match element n; Say is 0 and pairs with the empty
/// first entry.
/// </summary>
public static class SkillList
{
    // 重要なのはID
    // 番号は0始まりで連番にすること、さもないと不具合発生する。
    // ダイヤは特例

    public const int Diamond = -1;          // ダイヤのセリフのID
    /// <summary>
    /// Diamond is -1, so it never indexes SkillName and sits outside the numbered skill range.
    /// </summary>
    public const int Say = 0;               // 「言う」の箇所のID、登場時等のセリフ用

    // ↓スキルIDはこっから
    public const int HighVoice = 1;
    public const int LowVoice = 2;
    public const int FastVoice = 3;

    public const int Food = 4;
    public const int Joke = 5;

    // ↓スキルIDはここまで

    // もし消すなら、消した部分より後ろの番号全部前詰めにすること。
    // 通常言うの前に普通のセリフを挿入するなら何か言う>通常スキル>レアスキルの順に並べる
    public static string[] SkillName =      // スキル名、日本語なので文字化けしないように配慮するのがコツ。
    {
		string.Empty,							// 「言う」用, 絶対消すなよ！絶対だぞ！？
		"高い声", "低い声", "早口", "ポテチ", "ギャグ"
		// 通常スキル
    };
}
