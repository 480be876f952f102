/*
 * Editor asset holding the ordered elements that MiniGame plays. Each element gives an object to
 * show, two clips that play when it starts, and dialogues shown in list order after it ends. When
 * relatedObject is empty, description serves as a child name for looking up the object.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MiniGameData", menuName = "MiniGame/MiniGameData")]
public class MiniGameData : ScriptableObject
{
    public MiniGameElement[] elements;

    [System.Serializable]
    public class MiniGameElement
    {
        public string description;                         // ミニゲームの説明文
        public GameObject relatedObject;                   // 関連オブジェクト（3Dモデルなど）
        public AudioClip soundEffect;                      // 再生する効果音
        public AudioClip voiceClip;                        // 再生するキャラクターの音声
        public List<Dialogue> dialogues;                   // 会話リスト（件数は可変）

        [System.Serializable]
        public class Dialogue
        {
            public string speaker;                         // キャラクター名
            [TextArea] public string dialogue;             // セリフ（複数行を想定）
        }
    }
}
