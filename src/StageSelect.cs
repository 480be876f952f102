/*
 * Shows only the stage entries that saved progress allows: entry i is active when i is below the
 * progress, so progress 2 shows entries 0 and 1 and hides the rest.
 */
using UnityEngine;

public class StageSelect : MonoBehaviour
{
    public int Save_num = 0;
    public GameObject[] stageSelect;
    
    void Start()
    {
        Save_num = ProgressManager.GetProgress();
    for (int i = 0; i < stageSelect.Length; i++)
    {
     if (i < Save_num)
               {
                    // データがある場合はそのまま表示
                     stageSelect[i].SetActive(true);
                     }
            else
             {
                  // データがない場合は非表示にする
                     stageSelect[i].SetActive(false);
                   }
                }
    }
}
