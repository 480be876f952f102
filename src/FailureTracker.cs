/*
 * Counts player failures, and each one plays a damage sound and briefly flashes a damage image.
 * When the count reaches four, a coroutine waits one second, plays the game-over sound, fades a
 * black image to opaque over fadeOutDuration, and then loads the game-over scene. Other components
 * read the count through GetFailureCount and can clear it with ResetFailureCount.
 */
using TMPro; // TextMeshPro を使用
using UnityEngine;
using UnityEngine.SceneManagement; // シーンのロードに必要
using System.Collections;
using UnityEngine.UI;

public class FailureTracker : MonoBehaviour
{
	[SerializeField] private float damageEffectDuration = 0.5f; // エフェクトの表示時間
    [SerializeField] private float fadeOutDuration = 1.0f; // フェードアウトの時間
    [SerializeField] private string gameOverSceneName = "GameOver"; // ゲームオーバーシーンの名前
    private int failureCount = 0; // 失敗回数を記録。デフォルトは 0
    [SerializeField] private AudioClip damageSound; // ダメージサウンドクリップ
    [SerializeField] private AudioClip gameOverSound; // ゲームオーバー時のサウンド
    [SerializeField] private AudioSource audioSource; // AudioSource
    [SerializeField] private Image damageEffectImage; // ダメージエフェクト用の画像
    [SerializeField] private Image fadeOutImage; // フェードアウト用の黒画像

    // 失敗回数を増やすメソッド
    public void IncrementFailureCount()
    {
        failureCount++;
        Debug.Log($"現在の失敗回数: {failureCount}");
        PlayDamageFeedback();
        ShowDamageEffect();

        // The check runs after the damage feedback, so the fourth failure still plays its sound
        // and flash before the game-over sequence starts.
        if (failureCount >= 4) // 失敗回数が4回以上でゲームオーバー
        {
            GameOver();
        }
    }
    
    private void GameOver()
    {
        Debug.Log("ゲームオーバーです。フェードアウトを開始します。");
        StartCoroutine(GameOverSequence());
    }

    private IEnumerator GameOverSequence()
    {
        // フェード開始前に少し待機
        yield return new WaitForSeconds(1f);

        // ゲームオーバー時のサウンド再生
        if (audioSource != null && gameOverSound != null)
        {
            audioSource.PlayOneShot(gameOverSound);
        }
        // フェードアウト処理
        if (fadeOutImage != null)
        {
            float elapsedTime = 0f;
            Color color = fadeOutImage.color;
            color.a = 0f;
            fadeOutImage.gameObject.SetActive(true);

            // Alpha is elapsedTime / fadeOutDuration, and Lerp clamps it to 0..1. With 1.0 s and
            // frames of about 0.0167 s, full black comes after about 60 frames. The scene loads
            // only after the loop ends, and a duration of 0 or less skips the fade entirely.
            while (elapsedTime < fadeOutDuration)
            {
                elapsedTime += Time.deltaTime;
                color.a = Mathf.Lerp(0f, 1f, elapsedTime / fadeOutDuration);
                fadeOutImage.color = color;
                yield return null;
            }
        }

        // シーンをロード
        SceneManager.LoadScene(gameOverSceneName);
    }

    // 現在の失敗回数を取得するメソッド
    public int GetFailureCount()
    {
        return failureCount;
    }

    // 失敗回数をリセットするメソッド
    public void ResetFailureCount()
    {
        failureCount = 0;
        Debug.Log("失敗回数がリセットされました。");
        UpdateFailureImage();
    }

    private void PlayDamageFeedback()
    {
        if (audioSource != null && damageSound != null)
        {
            audioSource.PlayOneShot(damageSound);
        }
    }

    private void ShowDamageEffect()
    {
        if (damageEffectImage == null)
        {
            Debug.LogWarning("DamageEffectImageが設定されていません。");
            return;
        }

        StartCoroutine(FadeInAndOut(damageEffectImage, damageEffectDuration));
    }

    /// <summary>
    /// Each half of the effect lasts duration / 2. With the default 0.5 s, alpha rises from 0 to 1
    /// over 0.25 s, falls back to 0 over the next 0.25 s, and the image is then deactivated.
    /// </summary>
    private IEnumerator FadeInAndOut(Image targetImage, float duration)
    {
        if (targetImage == null)
        {
            Debug.LogWarning("ターゲットImageが設定されていません。");
            yield break;
        }

        float elapsedTime = 0f;
        Color color = targetImage.color;

        color.a = 0f; // 初期の透明度を0に
        targetImage.color = color;
        // Alpha is zeroed before the object is activated, so the image does not appear for a frame
        // at the opacity it had before.
        targetImage.gameObject.SetActive(true);

        // フェードイン
        while (elapsedTime < duration / 2f)
        {
            elapsedTime += Time.deltaTime;
            color.a = Mathf.Lerp(0f, 1f, elapsedTime / (duration / 2f));
            targetImage.color = color;
            yield return null;
        }

        // フェードアウト
        elapsedTime = 0f;
        while (elapsedTime < duration / 2f)
        {
            elapsedTime += Time.deltaTime;
            color.a = Mathf.Lerp(1f, 0f, elapsedTime / (duration / 2f));
            targetImage.color = color;
            yield return null;
        }

        // 非表示に戻す
        targetImage.gameObject.SetActive(false);
    }

    private void UpdateFailureImage()
    {
        if (damageEffectImage == null)
        {
            Debug.LogWarning("DamageEffectImageが設定されていません。");
            return;
        }

        Debug.Log("UpdateFailureImageが呼び出されましたが、具体的な処理は未定義です。");
    }

}
