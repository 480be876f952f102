/*
 * On scene start, records currentStage as cleared through ProgressManager, which only ever raises
 * the stored value, then logs what is stored under "SCORE".
 */
using UnityEngine;

public class Counting : MonoBehaviour
{
    public int currentStage;

    void Start()
    {
        ProgressManager.SaveProgress(currentStage);
        Debug.Log($"ステージ {currentStage} の進行度を保存しました");
        Debug.Log("現在のステージ進行度：" + PlayerPrefs.GetInt("SCORE", 0));
    }

    void Update()
    {
    }
}
