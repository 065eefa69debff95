using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Home settings: the privacy policy button (shown when consent applies) and the settings panel.
/// </summary>
public class SettingsBar : MonoBehaviour
{
    public EditorReferences references = new EditorReferences();

    public void HideSettings()
    {
        references.SettingsPanel.SetActive(false);
    }

    [System.Serializable]
    public class EditorReferences
    {
        public Button PolicyButton;
        public Image PolicyImage;
        public GameObject SettingsPanel;
    }
}
