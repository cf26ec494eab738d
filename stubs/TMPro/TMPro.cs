// Stand-in for TextMeshPro (TMPro): a text and an input field that hold their text. Not the
// package's code: a plain replacement written from this project's calls; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
    }
}
