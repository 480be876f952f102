/*
 * Restores the BGM volume saved in PlayerPrefs when the scene starts and shows it on the slider.
 * Every later slider change is written to both the AudioSource and PlayerPrefs, so the level
 * carries over between sessions.
 */
using UnityEngine;
using UnityEngine.UI;

public class BGM : MonoBehaviour
{
    [SerializeField] private AudioSource bgmSource;   // BGM再生用のAudioSource
    [SerializeField] private Slider volumeSlider;    // 音量調整用のスライダー

    private const string VolumeKey = "BGMVolume"; // PlayerPrefsに保存するキー

    void Start()
    {
        // PlayerPrefsから音量を取得 (保存された値がなければデフォルト1を使用)
        if (bgmSource != null)
        {
            float savedVolume = PlayerPrefs.GetFloat(VolumeKey, 1f); // デフォルトは1f
            bgmSource.volume = savedVolume;
        }

        // スライダーの値をBGMの音量に設定
        if (volumeSlider != null)
        {
            volumeSlider.value = bgmSource.volume; // スライダーの初期値をBGM音量に合わせる
            // The listener is added after the slider value is set. Because of this order, that
            // first assignment does not call SetVolume and save the value again.
            volumeSlider.onValueChanged.AddListener(SetVolume); // スライダー値変更時にリスナーを登録
        }
    }

    void SetVolume(float volume)
    {
        if (bgmSource != null)
        {
            bgmSource.volume = volume; // BGMの音量を変更
        }

        // 音量をPlayerPrefsに保存
        PlayerPrefs.SetFloat(VolumeKey, volume);
        PlayerPrefs.Save(); // 保存を確定
    }
}
