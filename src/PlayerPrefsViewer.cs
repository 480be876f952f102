/*
 * At start, shows the progress stored under the "SCORE" key, or a no-data message when that key
 * was never saved or has been reset.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerPrefsViewer : MonoBehaviour
{
    public Text progressText;

    void Start()
    {
        if (PlayerPrefs.HasKey("SCORE"))
        {
            progressText.text = $"現在の進行度: {PlayerPrefs.GetInt("SCORE")}";
        }
        else
        {
            progressText.text = "進行データが存在しません";
        }
    }
}
