/*
 * An asset listing a conversation's pages in order. Each page holds a speaker name, body text, the
 * name of the character object to show, and an optional sound effect.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StoryData2", menuName = "Story/StoryData2")]
public class StoryData2 : ScriptableObject
{
    // 1つのページ（セリフやアクション）を表すクラス
    [System.Serializable]
    public class Page
    {
        public string nameText;             // 名前表示
        [TextArea] public string mainText;  // メインテキスト
        public string characterObjectName; // 表示するキャラクターオブジェクト名
        public AudioClip se; // SE
    }

    // ページのリスト
    public Page[] pages;
}
