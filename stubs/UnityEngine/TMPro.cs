// Stand-in for the TextMeshPro package (not Unity's code): a text and a dropdown's chosen value
// (-1 while a dropdown with a placeholder has no choice).
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text { get; set; } = "";
    }

    public class TMP_Dropdown : UnityEngine.Component
    {
        public int value { get; set; }
    }
}
