using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the live ranking: rank, name, percent and a bar.
/// </summary>
public class UIRealTimeRankingElement : MonoBehaviour
{
    public EditorReferences references = new EditorReferences();

    public void SetDisplay(bool display)
    {
        gameObject.SetActive(display);
    }

    /// <summary>
    /// Shows the percent as e.g. "12.50%"; fill is the bar's fill amount.
    /// </summary>
    public void Set(float percent, string name, int rank, float fill)
    {
        references.Rank.text = rank.ToString();
        references.Name.text = name;
        references.Percent.text = percent.ToString("F2") + "%";
        references.Bar.fillAmount = fill;
        references.BarShadow.fillAmount = fill;
    }

    /// <summary>
    /// Bar in the zone colour, its shadow in the shadow colour, the percent in the score colour.
    /// </summary>
    public void SetBarColor(Color color, Color shadow, Color score)
    {
        references.Bar.color = color;
        references.BarShadow.color = shadow;
        references.Percent.color = score;
    }

    [System.Serializable]
    public class EditorReferences
    {
        public Text Rank;
        public Text Name;
        public Text Percent;
        public Image Bar;
        public Image BarShadow;
    }
}
