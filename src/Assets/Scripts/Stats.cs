/*
 * Keeps game-wide state in static properties and saves progress through PlayerPrefsPlus: the coin
 * balance, unlocked skins, and the best results for each difficulty and level. A coin change
 * refreshes UIController's display, and an unlock refreshes MainMenu's, each only when that
 * instance exists.
 */
using UnityEngine;

public class Stats : MonoBehaviour {

    public static bool isEditorMode { get; set; }
    public static int keys { get; set; }
    public static string openfile { get; set; }
    public static bool set_music { get; set; }              // музыка: да/нет
    public static bool set_sound { get; set; }              // звуки: да/нет
    public static bool isNoLoading { get; set; }
    public static int difficulty { get; set; }


    public static Vector2 checkpointPos { get; set; }

    public static int levelsCompletedOnSession { get; set; }

    public static int GetCoins() { return PlayerPrefsPlus.GetInt("coins", 0); }

    public static void AddCoins(int coins)
    {
        PlayerPrefsPlus.SetInt("coins", PlayerPrefsPlus.GetInt("coins", 0) + coins);
        if (UIController.instance) { UIController.instance.ShowCoins(); }
    }

    public static void SpendCoins(int coins)
    {
        PlayerPrefsPlus.SetInt("coins", PlayerPrefsPlus.GetInt("coins", 0) - coins);
        if (UIController.instance) { UIController.instance.ShowCoins(); }
    }

    public static bool isSkinUnlocked(int skin)
    {
        // Skin 0 is unlocked without a stored key; other skins use keys such as "s3".
        if (skin == 0) { return true; }
        return PlayerPrefsPlus.GetBool("s"+skin, false);
    }

    public static void UnlockSkin(int skin)
    {
        PlayerPrefsPlus.SetBool("s"+skin, true);
        if (MainMenu.instance) { MainMenu.instance.UpdCoins();}
    }

    public static int nextLevel { get; set; }

    public static int GetSkipLevelCost()
    {
        // For example, nextLevel 7 at difficulty 2 gives (7 + 40) * 1.5 = 70.5, truncated to 70.
        return (int)((nextLevel + 20 * difficulty) * 1.5f);
    }

    public static void SetLevelStats(int collected, int max, float time)
    {
        int pct = 100;

        // A level with no collectables counts as 100 percent.
        if (max!=0)
        {
            // The cast truncates: 7 of 9 gives 77.7, stored as 77. The result goes under a key
            // like "1.5" (difficulty 1, level 5) only when it beats the stored value.
            pct = (int)(((float)collected/max)*100);
        }

        //Save coins result in percentage
        if (pct > PlayerPrefsPlus.GetInt(difficulty.ToString() + "." + nextLevel.ToString()))
            PlayerPrefsPlus.SetInt(difficulty.ToString() + "." + nextLevel.ToString(), pct);

        //Save time result
        float tMin = PlayerPrefsPlus.GetFloat(difficulty.ToString() + "t" + nextLevel.ToString(), -1);
        // -1 means no recorded time, so the first finish is always saved and later ones only when
        // faster; keys look like "1t5".
        if (time < tMin || tMin == -1)
            PlayerPrefsPlus.SetFloat(difficulty.ToString() + "t" + nextLevel.ToString(), time);
    }

    public static int GetCoinsStats(int difficulty, int level)
    {
        return PlayerPrefsPlus.GetInt(difficulty.ToString() + "." + level.ToString());
    }

    public static float GetTimeStats(int difficulty, int level)
    {
        return PlayerPrefsPlus.GetFloat(difficulty.ToString() + "t" + level.ToString(), -1);
    }
}
