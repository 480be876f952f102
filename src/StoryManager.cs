/*
 * Shows the pages of a StoryData asset one at a time: each page types its text into mainText, sets
 * the speaker name, switches to the named character object and plays its sound effect. Start hides
 * the conversation and auto UI, then shows page 0 and reveals the UI. Update, which uses the Input
 * System, lets Space or left click finish typing or call GoToNextPage, and the A key toggles
 * AutoModeRoutine, which advances 4 s after a page finishes. Passing the last page loads
 * nextSceneName. Input is ignored while Menu.isPaused is set.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class StoryManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI mainText;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private StoryData storyData;
    [SerializeField] private GameObject NextIconObject;
    [SerializeField] private GameObject characterObject;
    public GameObject[] conversationUIElements;  // UIオブジェクトを格納する配列
    [SerializeField] private AudioSource seSource;

    private Coroutine typingCoroutine;
    /// <summary>
    /// Set by Update when a press arrives mid-typing; TypeText checks it for each character and
    /// resets it at the start of each page.
    /// </summary>
    private bool isSkipping = false;
    /// <summary>
    /// True once the current page is fully shown; Update advances only then, and AutoModeRoutine
    /// waits for it.
    /// </summary>
    private bool isTextFullyDisplayed = false;
    /// <summary>
    /// Index into storyData.pages of the page on screen. Only GoToNextPage advances it, and
    /// AutoModeRoutine compares against it to detect a manual advance.
    /// </summary>
    private int currentPage = 0;

    [SerializeField] private string nextSceneName;

    // === オート機能用変数 ===
    private bool isAutoMode = false;
    /// <summary>
    /// Kept so that turning auto mode off can stop the running routine, even in the middle of its 4
    /// s wait.
    /// </summary>
    private Coroutine autoModeCoroutine;

    [SerializeField] private GameObject AutoModeUI; // ← オート表示用のUI


    public void SetMainText(string text)
    {
        // Stops the previous page's typing, so only one coroutine writes to mainText.
        if (typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
        }
        // StartCoroutine runs TypeText up to its first wait immediately, so the text is cleared
        // and the first character appears within this call.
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
        // 親オブジェクトを見つける
        GameObject parentObject = GameObject.Find("ParentObjectName");
        if (parentObject == null)
        {
            Debug.LogError("親オブジェクト 'ParentObjectName' が見つかりませんでした。");
            return;
        }

        // 親オブジェクト内の指定された名前のキャラクターを再帰的に検索
        Transform child = FindChildByName(parentObject.transform, characterName);
        // The character is swapped only when the name is found; otherwise the previous character
        // stays visible.
        if (child != null)
        {
            GameObject newCharacter = child.gameObject;

            // 現在のキャラクターを非アクティブ化
            if (characterObject != null)
            {
                characterObject.SetActive(false);
            }

            // 新しいキャラクターをアクティブ化
            characterObject = newCharacter;
            characterObject.SetActive(true);
        }
        else
        {
            Debug.LogWarning($"キャラクター '{characterName}' が親オブジェクト 'ParentObjectName' の子として見つかりませんでした。現在のキャラクターオブジェクトは変更されません。");
        }
    }

    // 再帰的に子オブジェクトを探す補助メソッド
    private Transform FindChildByName(Transform parent, string name)
    {
        // Searches depth-first in child order: each child is checked, then its whole subtree,
        // before the next sibling, so when names repeat the first match in that order wins.
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                return child;
            }
            // 再帰的に子オブジェクトを探索
            Transform found = FindChildByName(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null; // 見つからない場合は null
    }

    public void PlaySE(AudioClip se)
    {
        // A null clip or a missing source plays nothing, so pages without a sound effect are
        // allowed.
        if (seSource != null && se != null)
        {
            seSource.PlayOneShot(se); // 効果音を再生（一度だけ）
        }
    }

    /// <summary>
    /// Types one character every 0.03 s; when isSkipping is set, the next pass shows the whole page
    /// and ends early. Both endings set isTextFullyDisplayed and show the next icon, so either
    /// leads to the same state.
    /// </summary>
    private IEnumerator TypeText(TextMeshProUGUI textComponent, string text)
    {
        textComponent.text = "";
        // Reset for each page, so a skip press from the previous page does not carry over.
        isSkipping = false;
        isTextFullyDisplayed = false;
        NextIconObject.SetActive(false);

        foreach (char letter in text)
        {
            if (isSkipping)
            {
                textComponent.text = text;
                isTextFullyDisplayed = true;
                NextIconObject.SetActive(true);
                yield break;
            }

            textComponent.text += letter;
            yield return new WaitForSeconds(0.03f);
        }

        isTextFullyDisplayed = true;
        NextIconObject.SetActive(true);
    }

    void Update()
    {
        if (Menu.isPaused)
        {
            return;
        }

        // クリックまたはスペースキーで進む
        if ((Keyboard.current.spaceKey.wasPressedThisFrame || Mouse.current.leftButton.wasPressedThisFrame))
        {
            // A press while the page is typing only sets isSkipping; the page advances on a later
            // press, once the text is complete.
            if (isTextFullyDisplayed)
            {
                GoToNextPage();
            }
            else
            {
                isSkipping = true;
            }
        }

        // Aキー（キーボード）でオートモード切り替え
        if (Keyboard.current.aKey.wasPressedThisFrame)
        {
            // Each switch-on starts a fresh AutoModeRoutine, which first waits for the current
            // page to finish typing.
            isAutoMode = !isAutoMode;

            if (isAutoMode)
            {
                Debug.Log("自動モード開始");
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

                // StopCoroutine ends the routine without running its closing lines, so the auto UI
                // is hidden here as well.
                if (AutoModeUI != null)
                {
                    AutoModeUI.SetActive(false); // ← オートモードUI非表示
                }
            }
        }
    }

    // オート進行処理（一時停止・UI表示付き）
    private IEnumerator AutoModeRoutine()
    {
        if (AutoModeUI != null)
        {
            AutoModeUI.SetActive(true); // ← オートモードUI表示
        }

        // Waits 4 s after the text is fully shown, then advances, unless the player advanced during
        // the wait. On the last page that advance loads the next scene.
        while (isAutoMode)
        {
            if (isTextFullyDisplayed)
            {
                int page = currentPage;
                yield return new WaitForSeconds(4.0f); // 表示後に待つ
                if (page == currentPage) GoToNextPage(); // 手動で進めていたら待ち直す
            }
            else
            {
                yield return null; // 表示が終わるまで待つ
            }
        }

        if (AutoModeUI != null)
        {
            AutoModeUI.SetActive(false); // ← 終了時にもUI非表示
        }
    }

    void GoToNextPage()
    {
        // With 5 pages, currentPage moves from 0 to 4; a call on page 4 (Length − 1) loads the
        // next scene instead.
        if (currentPage < storyData.pages.Length - 1)
        {
            currentPage++;
            // SetMainText starts typing at once; the name, character and sound follow in the same
            // frame.
            SetMainText(storyData.pages[currentPage].mainText);
            SetNameText(storyData.pages[currentPage].nameText);
            SetCharacterObjectByName(storyData.pages[currentPage].characterObjectName);  // キャラクター画像切り替え
            PlaySE(storyData.pages[currentPage].se);
        }
        else
        {
            Debug.Log("最後のページです。");
            // シーン遷移処理を呼び出す

            Debug.Log("終了しました");
            if (!string.IsNullOrEmpty(nextSceneName))
            {
                // With an empty nextSceneName the last page stays on screen, and each further
                // advance logs the error again.
                SceneManager.LoadScene(nextSceneName);
            }
            else
            {
                Debug.LogError("次のシーン名が設定されていません！");
            }
        }
    }

    void Start()
    {
        // 会話UI（テキストやアイコンなど）をすべて非アクティブにする
        if (conversationUIElements != null)
        {
            // Hidden first, so the conversation UI only appears after StartConversation has filled
            // in page 0.
            foreach (var uiElement in conversationUIElements)
            {
                if (uiElement != null)
                {
                    uiElement.SetActive(false);
                }
            }
        }

        if (AutoModeUI != null)
        {
            AutoModeUI.SetActive(false); // 最初はオート表示も非表示
        }

        StartConversation
        ();
    }


    void StartConversation()
    {
        // Page 0 is shown here because currentPage starts at 0; GoToNextPage handles every later
        // page.
        if (storyData != null && storyData.pages.Length > 0)
        {
            SetMainText(storyData.pages[currentPage].mainText);
            SetNameText(storyData.pages[currentPage].nameText);
            SetCharacterObjectByName(storyData.pages[currentPage].characterObjectName);  // 最初のキャラクター設定
            PlaySE(storyData.pages[currentPage].se);
        }
        else
        {
            Debug.LogError("StoryData が設定されていないか、ページが空です。");
        }

        if (NextIconObject != null)
        {
            NextIconObject.SetActive(false);
        }

        // Shown last, after the first page's text, name and character have been set.
        if (conversationUIElements != null)
        {
            foreach (var uiElement in conversationUIElements)
            {
                if (uiElement != null)
                {
                    uiElement.SetActive(true);
                }
            }
        }
    }
}
