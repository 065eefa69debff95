using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level bar over a player: fills with the XP held toward the next level (100 XP a level).
/// </summary>
public class ProgressCanvas : MonoBehaviour
{
    public EditorReferences references = new EditorReferences();

    private Sequence _fillSequence;

    public void SetLevelBarColor(Color color)
    {
        references.LevelBar.color = color;
    }

    /// <summary>
    /// On a level-up the bar first fills up, then starts again from empty.
    /// </summary>
    public void SetFill(int xp, bool leveledUp = false)
    {
        if (_fillSequence != null)
        {
            _fillSequence.Kill();
        }

        _fillSequence = DOTween.Sequence();
        if (leveledUp)
        {
            _fillSequence.Append(references.LevelBar.DOFillAmount(1f, 0.15f));
            _fillSequence.AppendCallback(() => { references.LevelBar.fillAmount = 0f; });
        }
        _fillSequence.Append(references.LevelBar.DOFillAmount(xp / 100f, 0.15f));
    }

    [System.Serializable]
    public class EditorReferences
    {
        public Image LevelBar;
    }
}
