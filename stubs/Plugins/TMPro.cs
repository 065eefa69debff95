// Stand-in for the TextMesh Pro text plug-in (TMPro): a 3D text component keeping its text, colour and font.
using UnityEngine;

namespace TMPro
{
    /// <summary>Font asset reference (nothing is rendered).</summary>
    public class TMP_FontAsset : ScriptableObject
    {
    }

    /// <summary>3D text; its colour comes from Graphic.</summary>
    public class TextMeshPro : UnityEngine.UI.Graphic
    {
        public string text = "";
        public TMP_FontAsset font;
    }
}
