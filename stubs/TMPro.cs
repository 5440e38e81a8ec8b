// Stand-in for TextMeshPro (TMPro): not the real package, only the text component that the scripts use.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public Color color = Color.white;

        public void SetText(string texto) { text = texto; }
    }
}
