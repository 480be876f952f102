/*
 * Quits the running application when a UI button calls OnCloseButtonClick; the Unity editor
 * ignores the quit.
 */
using UnityEngine;

public class Close : MonoBehaviour
{
    public void OnCloseButtonClick()
    {
        Application.Quit();
    }
}
