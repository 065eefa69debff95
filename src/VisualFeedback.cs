/*
 * Shows a coloured message that scales up from nothing with a short overshoot, then after Duration
 * seconds hands itself to UIManager.RemoveFeedBack and destroys its object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short message popped over the game ("+1.25%", "Kill!"), gone after Duration seconds.
/// </summary>
public class VisualFeedback : MonoBehaviour
{
    public EditorReferences references = new EditorReferences();

    public float Duration = 1f;

    public void Pop(string text, Color color)
    {
        references.Text.text = text;
        references.Text.color = color;
        // Starting at zero scale makes every pop grow from nothing, even when the object is
        // reused.
        transform.localScale = Vector3.zero;
        transform.DOScale(1, .2f).SetEase(Ease.OutBack);
        Invoke("Remove", Duration);
    }

    private void Remove()
    {
        // UIManager is told before Destroy runs, while this object still exists.
        UIManager.Instance.RemoveFeedBack(this);
        Destroy(gameObject);
    }

    [System.Serializable]
    public class EditorReferences
    {
        public Text Text;
    }
}
