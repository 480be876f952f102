/*
 * Draws the remaining-HP gauge by moving one padding side of a RectMask2D toward a target computed
 * from FailureTracker's failure count. The gauge slides to its new size instead of jumping.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPUI : MonoBehaviour
{
    public float maxBottomValue = 400f; // 残HPゲージの最大下部値
    public float changeSpeed = 100f; // 値が変動する速度

    [SerializeField] private float decrementPerFailure = 50f; // 失敗回数あたりの減少値

    public RectMask2D rectMask;
    public FailureTracker failureTracker;

    void Start()
    {
        // 初期値を設定
        if (rectMask != null)
        {
            rectMask.padding = new Vector4(0, 0, 0, maxBottomValue);
        }
    }

    void Update()
    {
        // failureTrackerの失敗回数を監視し、padding.wを調整
        if (rectMask != null && failureTracker != null)
        {
            int failureCount = failureTracker.GetFailureCount();
            // With the defaults of 400 and 50, each failure lowers the target by 50, so four
            // failures give 200. The clamp keeps the target between 0 and 400.
            float targetValue = Mathf.Clamp(maxBottomValue - (failureCount * decrementPerFailure), 0f, maxBottomValue);
            Vector4 currentPadding = rectMask.padding;
            // The value moves at most changeSpeed units per second. At 100, a 50-unit drop takes
            // 0.5 s, and the movement stops while Time.timeScale is 0.
            currentPadding.w = Mathf.MoveTowards(currentPadding.w, targetValue, changeSpeed * Time.deltaTime);
            rectMask.padding = currentPadding;
        }

    }
}
