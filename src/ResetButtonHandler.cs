/*
 * Button hook that deletes saved progress through ProgressManager.ResetProgress.
 */
using UnityEngine;

public class ResetButtonHandler : MonoBehaviour
{
    public void OnResetButtonClicked()
    {
        ProgressManager.ResetProgress();
        Debug.Log("リセットボタンが押されました");
    }
}
