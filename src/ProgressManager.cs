/*
 * Keeps the highest cleared stage in PlayerPrefs under "SCORE", reading 0 when the key is missing,
 * and saves to disk at once. SaveProgress only raises it: a stored 3 stays 3 when given 2 and
 * becomes 5 when given 5.
 */
using UnityEngine;

public class ProgressManager : MonoBehaviour
{
    private const string ProgressKey = "SCORE";

    public static int GetProgress()
    {
        return PlayerPrefs.GetInt(ProgressKey, 0); // 0は初期値
    }

    public static void SaveProgress(int clearedStage)
    {
        int currentProgress = GetProgress();
        if (clearedStage > currentProgress)
        {
            PlayerPrefs.SetInt(ProgressKey, clearedStage);
            PlayerPrefs.Save();
        }
    }

    public static void ResetProgress()
    {
        PlayerPrefs.DeleteKey(ProgressKey);
        PlayerPrefs.Save();
        Debug.Log("進行データをリセットしました");
    }
}
