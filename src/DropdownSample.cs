/*
 * On a button press, shows in a text field the selected option indices of two TMP dropdowns; when
 * the placeholder dropdown's value is -1 or lower, an error message is shown instead.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// TMP_Dropdownの簡易サンプルクラス.
/// </summary>
public class DropdownSample : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        text.text = dropdownWithPlaceholder.value > -1
            ? "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value
            : "Error: Please make a selection";
    }
}
