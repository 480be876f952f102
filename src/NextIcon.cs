/*
 * Bobs its object up and down in world space around the position captured at Start; with speed 2
 * and amplitude 0.5 it swings ±0.5 units once every π (about 3.14) seconds.
 */
using UnityEngine;

public class NextIcon : MonoBehaviour
{
    public float speed = 2f; // 揺れの速度
    public float amplitude = 0.5f; // 揺れの幅
    private Vector3 initialPosition; // 初期位置

    void Start()
    {
        // スクリプトがアタッチされたオブジェクトの初期位置を保存
        initialPosition = transform.position;
    }

    void Update()
    {
        // スクリプトがアタッチされていないインスタンスにアクセスしないようにする
        if (!this || !gameObject.activeInHierarchy)
            return;

        // 揺れの計算 (Y軸で揺れをつける)
        float newY = initialPosition.y + Mathf.Sin(Time.time * speed) * amplitude;

        // 新しいY軸の位置を設定
        transform.position = new Vector3(initialPosition.x, newY, initialPosition.z);
    }
}
