/*
 * Plays the elements of a MiniGameData asset in order as timed challenges: pressing E fills a
 * gauge that drains over time, and filling it before timeLimit runs out clears the element. Start
 * hides both UI groups and clears the text, then InitializeGame shows the game UI and starts the
 * first element. Clearing or failing (a failure is also counted on FailureTracker) hides the game
 * UI and shows the element's dialogues, typed out by TypeText and stepped with Space or left
 * click. After the last dialogue the next element starts, unless the failure count has reached 4;
 * after the final element nextSceneName loads. isInConversation and isGameCleared decide which
 * part of Update runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement; // ← シーン遷移用に追加

public class MiniGame : MonoBehaviour
{
    public MiniGameData miniGameData;
    /// <summary>
    /// Index into miniGameData.elements of the element being played; only
    /// ExecuteNextMiniGameElement advances it.
    /// </summary>
    private int currentIndex = 0;
    /// <summary>
    /// Position in the current element's dialogues list; it is reset to 0 after an element's last
    /// line, so the next element starts at its first dialogue.
    /// </summary>
    private int currentDialogueIndex = 0;
    private AudioSource audioSource;
    public Slider gaugeSlider;
    /// <summary>
    /// Gauge value, kept between 0 and maxGauge and reset to 0 each time an element starts.
    /// </summary>
    private float currentGauge = 0f;
    public float maxGauge = 100f;
    public float gaugeIncreaseAmount = 10f;
    public float gaugeDecreaseRate = 5f;
    public float timeLimit = 10f;
    /// <summary>
    /// When true, Update skips the timer and gauge. It is set when an element ends, when the
    /// failure limit is hit and after the last element, and it is cleared as
    /// ExecuteNextMiniGameElement begins.
    /// </summary>
    private bool isGameCleared = false;
    /// <summary>
    /// While true, Update only handles dialogue input, so the timer and gauge are paused during
    /// conversations.
    /// </summary>
    private bool isInConversation = false;
    /// <summary>
    /// Time.time at which the current element started; the countdown is measured from it.
    /// </summary>
    private float startTime;

    [SerializeField] private TextMeshProUGUI timerText;
    [SerializeField] private FailureTracker failureTracker;

    private GameObject currentObject;
    public GameObject[] uiElements;

    public GameObject[] conversationUIElements;
    [SerializeField] private TextMeshProUGUI mainText;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private GameObject nextIcon;

    /// <summary>
    /// The running TypeText coroutine, kept so that a new line can stop the previous one before it
    /// starts typing.
    /// </summary>
    private Coroutine typingCoroutine;
    /// <summary>
    /// Shared between TypeText and Update: Update sets it to make the typing loop print the whole
    /// line, and TypeText sets it once the line is complete.
    /// </summary>
    private bool isTextFullyDisplayed = false;

    [SerializeField] private string nextSceneName; // ← シーン名は Inspector で入力（ロード先指定用）

    void Start()
    {
        SetUIVisibility(false, uiElements);
        SetUIVisibility(false, conversationUIElements);
        if (mainText != null) mainText.text = "";
        if (nameText != null) nameText.text = "";
        if (nextIcon != null) nextIcon.SetActive(false);

        InitializeGame();
    }

    void Update()
    {
        // Input, the countdown display and the gauge drain are all skipped while the static
        // Menu.isPaused flag is set.
        if (Menu.isPaused) return;

        if (isInConversation)
        {
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
            {
                Debug.Log("会話中: スペースキーまたは左クリックが押されました。");
                // A press while the line is typing only completes it; a later press moves on, so a
                // single press never both skips and advances.
                if (isTextFullyDisplayed)
                {
                    GoToNextConversation();
                }
                else
                {
                    Debug.Log("会話中: テキストが完全に表示されていないため、全文を表示します。");
                    isTextFullyDisplayed = true;
                }
            }
            return;
        }

        if (isGameCleared) return;

        // Remaining time is clamped at zero. For example, with timeLimit 10 and startTime 3, it
        // shows 4.5 at Time.time 8.5; at 14 it is 0 and the element fails.
        float remainingTime = Mathf.Max(0, timeLimit - (Time.time - startTime));
        if (timerText != null)
            timerText.text = $"残り時間: {remainingTime:F1}秒";

        if (remainingTime <= 0)
        {
            Debug.Log("制限時間を超えました。ミニゲーム失敗！");
            OnMiniGameFail();
            return;
        }

        // The drain is time-based: with gaugeDecreaseRate 5 the gauge loses 5 per second at any
        // frame rate, and it is applied before this frame's E press.
        DecreaseGauge(Time.deltaTime * gaugeDecreaseRate);

        // Each E press adds gaugeIncreaseAmount. With the defaults 10 and 5, and the gauge staying
        // above zero, 12 presses within 4 s net 120 − 20 = 100 and clear the element.
        if (Input.GetKeyDown(KeyCode.E))
            IncreaseGauge();
    }

    private void InitializeGame()
    {
        // Reuses an AudioSource on this object or adds one, so element clips have a source to play
        // through.
        audioSource = gameObject.GetComponent<AudioSource>();
        if (audioSource == null)
            audioSource = gameObject.AddComponent<AudioSource>();

        if (gaugeSlider != null)
        {
            gaugeSlider.maxValue = maxGauge;
            gaugeSlider.value = currentGauge;
        }

        // ExecuteMiniGameElement sets startTime and the gauge again when the first element runs,
        // so these values only stand when there is no element to run.
        startTime = Time.time;
        if (timerText != null)
            timerText.text = $"残り時間: {timeLimit:F1}秒";

        currentGauge = 0f;
        isGameCleared = false;

        SetUIVisibility(true, uiElements);

        // Only the first element is started here; later elements are reached through the
        // clear/fail and dialogue path.
        if (miniGameData != null && miniGameData.elements.Length > 0)
        {
            ExecuteMiniGameElement(currentIndex);
        }
        else
        {
            Debug.LogWarning("MiniGameDataが設定されていないか、要素が空です。");
        }
    }

    private void IncreaseGauge()
    {
        currentGauge += gaugeIncreaseAmount;
        // Reaching maxGauge clamps the value and ends the element. OnMiniGameClear can run
        // straight into the next element when there are no dialogues, which zeroes currentGauge,
        // so the slider update below then shows the new element's empty gauge.
        if (currentGauge >= maxGauge)
        {
            currentGauge = maxGauge;
            Debug.Log("ミニゲームクリア！");
            OnMiniGameClear();
        }
        if (gaugeSlider != null)
            gaugeSlider.value = currentGauge;
    }

    private void DecreaseGauge(float amount)
    {
        currentGauge -= amount;
        // The gauge is clamped at zero, so a long idle stretch leaves no debt that the player must
        // fill before progress shows.
        if (currentGauge < 0)
            currentGauge = 0;

        if (gaugeSlider != null)
            gaugeSlider.value = currentGauge;
    }

    /// <summary>
    /// Both outcomes share one path and show the current element's dialogues from
    /// currentDialogueIndex. With no dialogues, no conversation starts and the next element follows
    /// at once.
    /// </summary>
    private void OnMiniGameClearOrFail()
    {
        Debug.Log("ミニゲームが終了しました！");
        // Marking the element done stops the countdown, so the fail check cannot fire again on
        // later frames while the conversation is being set up.
        isGameCleared = true;
        SetUIVisibility(false, uiElements);

        var currentElement = miniGameData.elements[currentIndex];
        if (currentElement.dialogues != null && currentElement.dialogues.Count > 0)
        {
            if (currentDialogueIndex < currentElement.dialogues.Count)
            {
                var dialogue = currentElement.dialogues[currentDialogueIndex];
                // StartConversation sets isInConversation; from then on, Update routes Space and
                // left click to the dialogue instead of the game.
                StartConversation(dialogue.dialogue, dialogue.speaker);
            }
            else
            {
                Debug.LogWarning("会話データが終了しています。");
            }
        }
        else
        {
            Debug.LogWarning("会話データが存在しません。");
            // With no dialogues, the element ends at once and the next one starts within this same
            // call.
            ExecuteNextMiniGameElement();
        }
    }

    private void OnMiniGameClear()
    {
        Debug.Log("ミニゲームがクリアされました！");
        OnMiniGameClearOrFail();
    }

    private void OnMiniGameFail()
    {
        Debug.Log("ミニゲームが失敗しました！");
        if (failureTracker != null)
        {
            // The tracker's count is what ExecuteNextMiniGameElement checks against 4 to stop
            // progression.
            failureTracker.IncrementFailureCount();
        }
        else
        {
            Debug.LogWarning("FailureTrackerが設定されていません。");
        }
        OnMiniGameClearOrFail();
    }

    private void StartConversation(string message, string speaker)
    {
        isInConversation = true;

        // Stops a line that is still typing, so two TypeText coroutines never write to mainText at
        // once.
        if (typingCoroutine != null)
            StopCoroutine(typingCoroutine);

        SetUIVisibility(true, conversationUIElements);

        if (nameText != null)
            nameText.text = speaker;

        if (mainText != null)
            typingCoroutine = StartCoroutine(TypeText(message));
    }

    /// <summary>
    /// Types the line at one character every 0.03 s, so a 100-character line takes at least 3 s. If
    /// Update sets isTextFullyDisplayed partway through, the next loop pass prints the whole line
    /// and stops. An empty line finishes at once and shows nextIcon.
    /// </summary>
    private IEnumerator TypeText(string text)
    {
        mainText.text = "";
        // Cleared before typing, so a press during typing counts as a skip rather than an advance.
        isTextFullyDisplayed = false;
        if (nextIcon != null) nextIcon.SetActive(false);

        foreach (char c in text)
        {
            if (isTextFullyDisplayed)
            {
                mainText.text = text;
                break;
            }

            mainText.text += c;
            yield return new WaitForSeconds(0.03f);
        }

        // Also set on a normal finish, so the next press advances.
        isTextFullyDisplayed = true;
        if (nextIcon != null) nextIcon.SetActive(true);
    }

    private void GoToNextConversation()
    {
        var currentElement = miniGameData.elements[currentIndex];

        // Repeats Update's check, so a call made while the line is typing only completes it.
        if (!isTextFullyDisplayed)
        {
            isTextFullyDisplayed = true;
            return;
        }

        // With 3 dialogues the index goes 0→1→2; at 2, which equals Count − 1, the conversation
        // ends and the next element starts.
        if (currentDialogueIndex < currentElement.dialogues.Count - 1)
        {
            currentDialogueIndex++;
            var dialogue = currentElement.dialogues[currentDialogueIndex];
            StartConversation(dialogue.dialogue, dialogue.speaker);
        }
        else
        {
            Debug.Log("会話が終了しました。次のミニゲーム要素に進みます。");
            // Reset so that OnMiniGameClearOrFail starts the next element's dialogues from its
            // first line.
            currentDialogueIndex = 0;
            isInConversation = false;
            ExecuteNextMiniGameElement();
        }
    }

    private void ExecuteMiniGameElement(int index)
    {
        // An out-of-range index logs a warning and returns without touching the current object,
        // the timer or the gauge.
        if (index < 0 || index >= miniGameData.elements.Length)
        {
            Debug.LogWarning($"ExecuteMiniGameElement: 無効なインデックス {index}");
            return;
        }

        MiniGameData.MiniGameElement element = miniGameData.elements[index];

        // The previous element's object is hidden before the new one is chosen, so it does not
        // stay visible next to the new one.
        if (currentObject != null)
        {
            currentObject.SetActive(false);
            Debug.Log("前のオブジェクトを非アクティブ化: " + currentObject.name);
            currentObject = null;
        }

        // A child named by description is looked up under "ParentObjectName" only when
        // relatedObject is empty. If that lookup fails, no object is shown for this element.
        if (element.relatedObject == null && !string.IsNullOrEmpty(element.description))
        {
            GameObject parentObject = GameObject.Find("ParentObjectName");
            if (parentObject != null)
            {
                Transform child = parentObject.transform.Find(element.description);
                if (child != null)
                {
                    currentObject = child.gameObject;
                    Debug.Log("親オブジェクトから検索: " + currentObject.name);
                }
                else
                {
                    Debug.LogWarning($"親オブジェクト内に '{element.description}' に対応するオブジェクトが見つかりませんでした。");
                }
            }
            else
            {
                Debug.LogWarning("親オブジェクトが見つかりませんでした。");
            }
        }
        else
        {
            currentObject = element.relatedObject;
        }

        if (currentObject != null)
        {
            currentObject.SetActive(true);
            Debug.Log("現在のオブジェクトをアクティブ化: " + currentObject.name);
        }
        else
        {
            Debug.LogWarning($"ExecuteMiniGameElement: 関連オブジェクトが設定されていません (index = {index}, description = {element.description})");
        }

        // The sound effect and the voice are both started with PlayOneShot, so they overlap rather
        // than one replacing the other.
        if (element.soundEffect != null)
        {
            audioSource.PlayOneShot(element.soundEffect);
            Debug.Log("SEを再生: " + element.soundEffect.name);
        }

        if (element.voiceClip != null)
        {
            audioSource.PlayOneShot(element.voiceClip);
            Debug.Log("ボイスを再生: " + element.voiceClip.name);
        }

        // Each element gets a fresh countdown and an empty gauge.
        startTime = Time.time;
        currentGauge = 0f;

        if (gaugeSlider != null)
        {
            gaugeSlider.value = currentGauge;
            gaugeSlider.gameObject.SetActive(true);  // スライダーを表示状態にする
            Debug.Log($"ゲージを初期化: currentGauge = {currentGauge}, maxGauge = {maxGauge}");
        }
        else
        {
            Debug.LogWarning("gaugeSliderが設定されていません。");
        }

        SetUIVisibility(true, uiElements);  // すべてのUIを表示状態にする
        Debug.Log("uiElementsを表示しました。");

        Debug.Log($"ExecuteMiniGameElement: currentIndex = {index}, description = {element.description}");
    }

    private void ExecuteNextMiniGameElement()
    {
        // Hides the finished element's object; currentObject keeps its reference until
        // ExecuteMiniGameElement replaces it.
        if (currentObject != null)
        {
            currentObject.SetActive(false);
            Debug.Log("前のミニゲームオブジェクトを非アクティブ化: " + currentObject.name);
        }

        // 会話中のテキスト、アイコン、ボイス消去
        if (mainText != null) mainText.text = "";
        if (nameText != null) nameText.text = "";
        if (nextIcon != null) nextIcon.SetActive(false);
        if (audioSource != null) audioSource.Stop();

        SetUIVisibility(false, conversationUIElements);

        // Cleared first so the next element's countdown runs; the branches below set it again when
        // progression stops.
        isGameCleared = false;
        isInConversation = false;

        // Progression stops once GetFailureCount reports 4 or more. isGameCleared stays true, so
        // Update neither counts down nor accepts E, and no further element or scene is loaded.
        if (failureTracker != null && failureTracker.GetFailureCount() >= 4)
        {
            Debug.Log("失敗数が4回以上のため、ミニゲームを進めません。");
            isGameCleared = true;
            return;
        }

        // For example, with 3 elements, finishing index 2 makes currentIndex 3, which is past the
        // end and triggers the scene change below.
        currentIndex++;
        if (currentIndex < miniGameData.elements.Length)
        {
            Debug.Log($"次のミニゲーム要素に進みます: {currentIndex}");
            ExecuteMiniGameElement(currentIndex);
        }
        else
        {
            Debug.Log("すべてのミニゲーム要素が終了しました。");
            isGameCleared = true;

            // クリア時の処理
            Debug.Log("ゲームクリア！おめでとうございます！");
            // With an empty nextSceneName nothing loads, and the game stays idle with
            // isGameCleared true.
            if (!string.IsNullOrEmpty(nextSceneName))
            {
                SceneManager.LoadScene(nextSceneName);
            }
            else
            {
                Debug.LogWarning("次のシーン名が設定されていません！");
            }
        }

        Debug.Log($"ExecuteNextMiniGameElement: currentIndex = {currentIndex}, elements.Length = {miniGameData.elements.Length}");
    }


    /// <summary>
    /// Null entries are ignored, so unassigned array slots in the Inspector are skipped.
    /// </summary>
    private void SetUIVisibility(bool isVisible, GameObject[] elements)
    {
        foreach (GameObject element in elements)
        {
            if (element != null)
                element.SetActive(isVisible);
        }
    }
}
