/*
 * Editor asset holding the story pages that StoryManager shows in array order; characterObjectName
 * is looked up by name under the scene's parent object.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StoryData", menuName = "Story/StoryData")]
public class StoryData : ScriptableObject
{
    [System.Serializable]
    public class Page
    {
        public string nameText;
        [TextArea] public string mainText;
        public string characterObjectName;
        public AudioClip se;
    }

    public Page[] pages;
}
