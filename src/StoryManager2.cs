/*
 * Plays a paged conversation from a StoryData2 asset. Each page types its text one letter at a
 * time, shows the character found by name under a fixed parent object, and plays the page's sound.
 * Space or left click skips the typing, or advances once the page is complete; the A key toggles
 * an auto mode that advances nine seconds after a page finishes. Turning a page hides the
 * conversation UI for 2.5 s before the new text types, and after the last page the configured next
 * scene loads. The flags isSkipping and isTextFullyDisplayed coordinate typing, input and auto
 * mode.
 */
using TMPro; // TextMeshPro を使用
using UnityEngine;
using System.Collections; // コルーチンのために必要
using UnityEngine.InputSystem; // 新しい Input System を使用
using UnityEngine.SceneManagement;

public class StoryManager2 : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI mainText; // メインテキストを表示する UI 要素
    [SerializeField] private TextMeshProUGUI nameText; // 名前を表示する UI 要素
    [SerializeField] private StoryData2 storyData; // 物語データ
    [SerializeField] private GameObject NextIconObject; // NEXT表示などのアイコン
    [SerializeField] private GameObject characterObject; // 現在表示中のキャラクターオブジェクト
    public GameObject[] conversationUIElements; // 会話中のみ表示するUI要素
    [SerializeField] private AudioSource seSource; // SE用AudioSource

    /// <summary>
    /// Kept so SetMainText can stop a typing run still in progress; otherwise two coroutines would
    /// append letters to the same text.
    /// </summary>
    private Coroutine typingCoroutine; // 現在実行中のコルーチンを保持
    private bool isSkipping = false;   // テキストスキップフラグ
    /// <summary>
    /// Set by TypeText when typing ends or is skipped, and cleared when typing or a page delay
    /// starts. Update and AutoModeRoutine read it to choose between skipping and advancing.
    /// </summary>
    private bool isTextFullyDisplayed = false; // テキスト表示完了フラグ
    private int currentPage = 0;       // 現在のページインデックス

    [SerializeField] private string nextSceneName; // 次のシーンの名前

    private bool isAutoMode = false; // 自動モードフラグ
    private Coroutine autoModeCoroutine; // 自動モードのコルーチン
    [SerializeField] private GameObject AutoModeUI; // 自動モード中に表示するUI

    public void SetMainText(string text)
    {
        if (typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
        }
        // TypeText resets the skip and completion flags when it starts, so a skip request from the
        // previous run does not carry over.
        typingCoroutine = StartCoroutine(TypeText(mainText, text));
    }

    public void SetNameText(string text)
    {
        if (nameText != null)
        {
            nameText.text = text;
        }
    }

    public void SetCharacterObjectByName(string characterName)
    {
        // The search root is looked up by this literal name on every call, and GameObject.Find
        // returns only active objects. If the root is missing, the current character stays as it
        // is.
        GameObject parentObject = GameObject.Find("ParentObjectName"); // 親オブジェクトを名前で検索
        if (parentObject == null)
        {
            Debug.LogError("親オブジェクト 'ParentObjectName' が見つかりませんでした。");
            return;
        }

        // The search is depth-first through all descendants, so deeply nested characters are
        // found. If names repeat, the first match in hierarchy order wins.
        Transform foundTransform = FindChildByName(parentObject.transform, characterName); // 親オブジェクトの子を検索

        if (foundTransform != null)
        {
            GameObject newCharacter = foundTransform.gameObject;

            // 現在のキャラクターを非表示にする
            if (characterObject != null)
            {
                characterObject.SetActive(false);
            }

            // 新しいキャラクターを設定し、表示する
            characterObject = newCharacter;
            characterObject.SetActive(true);
        }
        else
        {
            Debug.LogWarning($"キャラクター '{characterName}' が見つかりませんでした。");
        }
    }

    private Transform FindChildByName(Transform parent, string name)
    {
        // Enumerating a Transform yields its direct children, inactive ones included, so hidden
        // characters can be found and then activated.
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                return child;
            }

            Transform found = FindChildByName(child, name); // 再帰的に検索
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
    
    public void PlaySE(AudioClip se)
    {
        if (seSource != null)
        {
            // Stopping first cuts off the previous page's sound, even when the new page has no
            // clip.
            seSource.Stop(); // 前のSEを止める
            if (se != null)
            {
                seSource.PlayOneShot(se);
            }
        }
    }

    IEnumerator TypeText(TextMeshProUGUI textComponent, string text)
    {
        textComponent.text = ""; // 一度テキストを空にする
        isSkipping = false;      // スキップフラグをリセット
        isTextFullyDisplayed = false; // 完了フラグをリセット
        NextIconObject.SetActive(false); // アイコンを非表示に

        // Each letter waits 0.03 s, so a 100-character line takes about 3 s. The skip flag is
        // checked before every letter.
        foreach (char letter in text)
        {
            if (isSkipping)
            {
                textComponent.text = text; // 残りのテキストを一気に表示
                isTextFullyDisplayed = true; // 完了フラグを立てる
                NextIconObject.SetActive(true); // アイコンを表示
                yield break; // コルーチンを終了
            }
            textComponent.text += letter; // 一文字ずつ追加
            yield return new WaitForSeconds(0.03f); // タイピングの速度を調整
        }
        isTextFullyDisplayed = true; // 完了フラグを立てる
        NextIconObject.SetActive(true); // 完了時にアイコンを表示
    }


    // Update is called once per frame
     // 新しいInput System
    void Update()
    {
        // While this static flag is true, neither clicks nor the A key are handled.
        if (Menu.isPaused) return; // 一時停止中なら処理を中断
        
        // 自動モードでないときのみクリック・スペースで進行/スキップ可能
        if (!isAutoMode && (Keyboard.current.spaceKey.wasPressedThisFrame || Mouse.current.leftButton.wasPressedThisFrame))
        {
            // During the 2.5 s delay of DisplayTextWithDelay the new page is not fully displayed
            // yet, so a click there starts no other page turn.
            if (isTextFullyDisplayed) // テキストが表示完了していたら次へ
            {
                GoToNextPage();
            }
            else // テキスト表示中ならスキップ
            {
                // This only raises the flag. TypeText sees it before its next letter and shows the
                // full text, and the click after that advances the page.
                isSkipping = true;
            }
        }
        
        // Aキーで自動モードON/OFF切り替え
        if (Keyboard.current.aKey.wasPressedThisFrame)
        {
            // Clicks are ignored while this is true, so in auto mode pages advance only through
            // AutoModeRoutine.
            isAutoMode = !isAutoMode;

            if (isAutoMode)
            {
                Debug.Log("自動モード開始");
                // Switching the mode off stops the previous coroutine, so only one AutoModeRoutine
                // runs at a time.
                autoModeCoroutine = StartCoroutine(AutoModeRoutine());
            }
            else
            {
                Debug.Log("自動モード終了");
                if (autoModeCoroutine != null)
                {
                    StopCoroutine(autoModeCoroutine);
                    autoModeCoroutine = null;
                }
                // The UI is hidden here because StopCoroutine ends AutoModeRoutine before the
                // cleanup after its loop can run.
                if (AutoModeUI != null) AutoModeUI.SetActive(false);
            }
        }
    }
    
    private IEnumerator AutoModeRoutine()
    {
        // 自動モードUIを表示
        if (AutoModeUI != null)
        {
            AutoModeUI.SetActive(true);
        }

        // The loop polls once per frame while typing and waits nine seconds once the text is
        // complete. Turning auto mode off during that wait ends the coroutine through Update, not
        // through this condition.
        while (isAutoMode)
        {
            // テキストが表示完了しているか
            if (isTextFullyDisplayed)
            {
                // 指定秒数だけ待って次のページへ
                yield return new WaitForSeconds(9f);
                // The next page's text starts typing only after 2.5 s; DisplayTextWithDelay clears
                // isTextFullyDisplayed at once, so the loop waits for that page to be typed.
                GoToNextPage();
            }
            else
            {
                
                // テキスト表示中は待機
                yield return null;
            }
        }

        // 自動モードUIを非表示
        if (AutoModeUI != null)
        {
            AutoModeUI.SetActive(false);
        }
    }
    
    private void GoToNextPage()
    {
        // まだページが残っているなら次のページへ
        if (currentPage < storyData.pages.Length - 1)
        {
            // With five pages, currentPage moves from 0 up to 4. A press on page 4 takes the else
            // branch and loads nextSceneName.
            currentPage++;

            // 次のページ内容を設定
            SetCharacterObjectByName(storyData.pages[currentPage].characterObjectName);
            // The character and sound change at once, while the new text appears only after
            // DisplayTextWithDelay's 2.5 s pause.
            PlaySE(storyData.pages[currentPage].se);

            // テキスト表示演出を開始
            StartCoroutine(DisplayTextWithDelay());
        }
        else
        {
            Debug.Log("最後のページです。");
            
            if (!string.IsNullOrEmpty(nextSceneName))
            {
                SceneManager.LoadScene(nextSceneName);
            }
            else
            {
                Debug.LogError("次のシーン名が設定されていません！");
            }
        }
    }

    /// <summary>
    /// 次ページ表示にタメを作るための演出コルーチン
    /// </summary>
    private IEnumerator DisplayTextWithDelay()
    {
        // --- 文章を非表示にする ---
        // Inspectorで指定した会話UI要素を非表示に
        if (conversationUIElements != null)
        {
            foreach (var uiElement in conversationUIElements)
            {
                if (uiElement != null) uiElement.SetActive(false);
            }
        }
        // 念のためメインとネームテキストも非表示に
        if (mainText != null) mainText.gameObject.SetActive(false);
        if (nameText != null) nameText.gameObject.SetActive(false);
        if (NextIconObject != null) NextIconObject.SetActive(false);
        // A click during the pause only sets isSkipping. TypeText resets that flag when it starts,
        // so the click has no effect.
        isTextFullyDisplayed = false; // 暗転中は表示完了ではない

        // 2.5秒待つ (画面が暗い状態のタメ時間)
        yield return new WaitForSeconds(2.5f);

        // --- 文章を新しい内容に設定する ---
        SetMainText(storyData.pages[currentPage].mainText);
        // Typing starts while the text objects are still inactive. The coroutine runs on this
        // component, so the letters are already typing when the objects are activated below.
        SetNameText(storyData.pages[currentPage].nameText);

        // --- 文章を表示する ---
        if (mainText != null) mainText.gameObject.SetActive(true);
        if (nameText != null) nameText.gameObject.SetActive(true);
        if (conversationUIElements != null)
        {
            foreach (var uiElement in conversationUIElements)
            {
                if (uiElement != null) uiElement.SetActive(true);
            }
        }
        if (NextIconObject != null)
        {
             // Shown here only when the text is already complete; otherwise TypeText shows it
             // when typing ends.
             NextIconObject.SetActive(isTextFullyDisplayed); 
        }
    }

    /// <summary>
    /// The conversation UI is hidden here and shown again by StartConversation in the same frame.
    /// The first page appears without the 2.5 s pause used for later pages.
    /// </summary>
    private void Start()
    {
        // 会話UI要素を非表示に設定
        if (conversationUIElements != null)
        {
            foreach (var uiElement in conversationUIElements)
            {
                if (uiElement != null) uiElement.SetActive(false);
            }
        }

        if (AutoModeUI != null)
        {
            AutoModeUI.SetActive(false);
        }

        // 最初のページの会話を開始
        StartConversation();
    }
    
    private void StartConversation()
    {
        // 最初のページの内容を設定
        if (storyData != null && storyData.pages.Length > 0)
        {
            // Unlike GoToNextPage, this sets the text before the character and sound and does not
            // use the delay coroutine.
            SetMainText(storyData.pages[currentPage].mainText);
            SetNameText(storyData.pages[currentPage].nameText);
            SetCharacterObjectByName(storyData.pages[currentPage].characterObjectName);
            PlaySE(storyData.pages[currentPage].se);
        }
        else
        {
            Debug.LogError("StoryData が設定されていないか、ページが空です。");
        }
        
        //NextIconObjectを非表示に
        if (NextIconObject != null) NextIconObject.SetActive(false);

    // 会話UI要素を表示
        if (conversationUIElements != null)
        {
            foreach (var uiElement in conversationUIElements)
            {
                if (uiElement != null) uiElement.SetActive(true);
            }
        }
    }
}
