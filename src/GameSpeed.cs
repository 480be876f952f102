/*
 * Sets the global Time.timeScale back to 1, since that value persists across scene loads.
 */
using UnityEngine;

public class GameSpeed : MonoBehaviour
{
    void Start()
    {
        // ゲームの時間管理を通常速度に設定
        Time.timeScale = 1f;
    }
}
