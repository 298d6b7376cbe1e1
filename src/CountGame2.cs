/*
 * Plays a counting game against the user: each side in turn counts one to three numbers upward,
 * and whoever has to say 21 loses. GoNext speaks the rules once, then picks the game's count, says
 * it and offers the user choices through SkillChoicesManager. Choosed receives the pick, checks
 * for an end and otherwise calls GoNext again. currentCount is the last number said by either
 * side. Cancel ends the scenario through the manager and makes later choice callbacks do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CountGame2: BaseLocalScenario, ISkillChoicesReceiver
{
    int currentCount = 0;
    SkillChoicesManager scm = SkillChoicesManager.GetInstance();
    int threasholdToWin = 0;
    int goalNumber  = 21;
    int maxNumberInTurn = 3;

    System.Random random = new System.Random();

    bool isCanceling = false;

    string[] textsWin = new string[]{
        "わたしの勝ちだね！やったー！！",
        "わーい勝ったー！！うれしい！！",
        "あなたの負けだよ！！やーいやーい!!",
    };

    string[] textsLose = new string[]{
        "21.... 私の負け... 次は負けないからね...!!!",
        "21.... 悔しい.... 許さない...",
        "21.... うえええん... ひっくひっく...",
        "21.... 負けた.... おとなげないよ....",
        "21.... くそうくそう.... くそうくそう....",
    };

    bool isStarted;

    bool isPausing;

    public CountGame2 (LocalScenarioManager manager) : base(manager)
    {
        
    }

    /// <summary>
    /// A paused start only records the pause, and Resume starts the game later.
    /// </summary>
    public override void Execute(bool isPausing)
    {
        this.isPausing = isPausing;
        if (!isPausing)
        {
            GoNext();
        }
        
    }

    public override void Next(string userUtterance)
    {

    }

    public override void Pause()
    {
        isPausing = true;
        Debug.LogWarning("Unimplemented");
    }

    /// <summary>
    /// Starts the game only when the pause came before its start; a later pause leaves the turn to
    /// the user.
    /// </summary>
    public override void Resume()
    {
        if (isPausing)
        {
            isPausing = false;
            if (!isStarted)
            {
                GoNext();
            }
        }
    }


    public override void Cancel()
    {
        base.Cancel();
        ManagerList.SoundManager.StopSpeak();
        isCanceling = true;
    }

    public bool IsCanceling()
    {
        return isCanceling;
    }

    public void Choosed(SkillChoicesManager man, int choiceId)
    {
        if (isCanceling)
        {
            return;
        }
        // choiceId is the index into the list built by SetChoices, where index 0 means one number;
        // with currentCount 9, a choiceId of 2 gives 12.
        int ans = currentCount + 1 + choiceId;

        // The user said 21 and so lost, so the game speaks a winning line.
        if (ans == goalNumber)
        {
            string lose = textsWin[random.Next(0, textsWin.Length)];
            SoundEffectManager.GetInstance().Vibrate();

            Say(lose);
            Say("楽しかったね、また勝負しようね！");

            Finished();
        }
        else if (ans + 1 == goalNumber)
        {
            string win = textsLose[random.Next(0, textsLose.Length)];
            SoundEffectManager.GetInstance().Vibrate();
            Say(win);
            Finished();
        }
        else
        {
            currentCount = ans;
            GoNext();    
        }
        
    }

    private void GoNext()
    {
        // The first call speaks the rules, marks the game started and calls itself once to make
        // the opening move.
        if (!isStarted)
        {
            BGMManager.Instance.PlayInSkill(BGMManager.Instance.bgmKyujitsu);
            string text = "交代に１個から3個まで数字をカウントして、最後に21を言ったほうが負けだよ!!。例えばわたしが「5,6」って言ったら、「7,8,9」みたいに続けてね！　いくよ!!";
            Say(text);
            isStarted = true;
            GoNext();
            return;
        }

        if (isCanceling)
        {
            return;
        }

        int number = chooseNumberStrong(currentCount);
        // The spoken range starts one above the old count, so going from 8 to 11 gives "9,10,11".
        string message = MakeText(convertNumbersToText(currentCount + 1, number));
        currentCount = number;
        Say(message);
        SetChoices();
    }

    public void Canceled (SkillChoicesManager man)
    {
        Cancel();
    }

    private void SetChoices()
    {
        

        List<string> ls_choice = new List<string>();
        // Only choices that stay within 21 are offered, so at a count of 19 the list holds "20"
        // and "20,21".
        for (int i = 1; i <= 3; i++)
        {
            if (currentCount + i > goalNumber)
            {
                break;
            }
            ls_choice.Add(convertNumbersToText(currentCount + 1, currentCount + i));
        }


        scm.SetChoicesAfterSpeaking(this, ls_choice);
    }

    private string convertNumbersToText (int min, int max)
    {
        string res = string.Empty;

        // Returns null when max is below min; min equal to max gives just that number.
        if (max < min)
        {
            return null;
        }
        for (int i = min; i < max; i++)
        {
            res += i.ToString();
            res += ",";
        }
        res += max.ToString();

        return res;
    }

    private int chooseNumberRand(int currentCount)
    {
        // Near the end it jumps straight to 20, so the user must say 21.
        if (currentCount + maxNumberInTurn >= goalNumber - 1)
        {
            return goalNumber - 1;
        }

        // The upper bound of Random.Next is exclusive, so this yields one or two numbers past the
        // count, for example 5 or 6 from 4.
        return random.Next(currentCount + 1, currentCount + maxNumberInTurn);

    }

    private int chooseNumberStrong(int currentCount)
    {   
        // The counts 16, 12, 8 and 4 are winning spots. When the count is already on one, no other
        // can be reached, so the move falls back to random.
        if ((goalNumber - currentCount - 1) % (maxNumberInTurn + 1) == 0)
        {
            return chooseNumberRand(currentCount);
        }

        // Otherwise it steps to the next winning spot: from 5, (20-5)%4 is 3, which gives 8.
        return currentCount + (goalNumber - currentCount - 1) % (maxNumberInTurn + 1);
    }

    private string MakeText(string num)
    {
        const int MAX_PATTERN = 2;
        string res;
        // Random.Next(1, 3) yields 1 or 2, choosing between the two phrasings.
        switch (random.Next(1, MAX_PATTERN + 1))
        {
            case 1:
                res = "じゃあ、" + num + "!!";
                break;
            case 2:
                res =  "うーんと、" + num + "、かな";
                break;

            default:
                res = "じゃあ、" + num + "!!";
                break;

        }
        return res;

    }

}
