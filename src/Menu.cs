using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Pause menu. Escape opens it and stops time, Escape again closes it. MiniGame, StoryManager and
/// StoryManager2 read isPaused to ignore their input while it is open.
/// </summary>
public class Menu : MonoBehaviour
{
    public static bool isPaused = false; // 一時停止中かどうか

    [SerializeField] private GameObject menuPanel; // メニューのパネル

    void Start()
    {
        // シーンは一時停止していない状態で始める
        isPaused = false;
        if (menuPanel != null)
        {
            menuPanel.SetActive(false);
        }
    }

    void Update()
    {
        // Escキーでメニューを開閉
        if (Keyboard.current.escapeKey.wasPressedThisFrame)
        {
            isPaused = !isPaused;
            Time.timeScale = isPaused ? 0f : 1f; // 一時停止中は時間を止める
            if (menuPanel != null)
            {
                menuPanel.SetActive(isPaused);
            }
            Debug.Log(isPaused ? "一時停止しました" : "ゲームを再開しました");
        }
    }
}
