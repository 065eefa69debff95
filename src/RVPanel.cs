using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Revive offer: a rewarded video brings the local player back; refusing or letting the count
/// run out ends the round.
/// </summary>
public class RVPanel : MonoBehaviour
{
    public EditorReferences references = new EditorReferences();

    public float Duration = 5f;

    private float _timeLeft;
    private bool _waiting;

    /// <summary>
    /// Starts the count; the panel then answers once, by Accept, Refuse or the count's end.
    /// </summary>
    public void StartTimer()
    {
        _timeLeft = Duration;
        _waiting = true;
        references.TimerText.text = Mathf.CeilToInt(_timeLeft).ToString();
    }

    private void Update()
    {
        if (!_waiting)
        {
            return;
        }

        _timeLeft -= Time.deltaTime;
        if (_timeLeft <= 0)
        {
            Refuse();
            return;
        }

        references.TimerText.text = Mathf.CeilToInt(_timeLeft).ToString();
    }

    /// <summary>
    /// An unwatched video leaves the offer and its count running.
    /// </summary>
    public void Accept()
    {
        if (!_waiting)
        {
            return;
        }

        VoodooSauce.ShowRewardedVideo(watched =>
        {
            if (watched && _waiting)
            {
                _waiting = false;
                UIManager.Instance.HideRvPanel();
                ZoneManager.instance.GetPlayerByID(1).Respawn();
            }
        });
    }

    public void Refuse()
    {
        if (!_waiting)
        {
            return;
        }

        _waiting = false;
        UIManager.Instance.HideRvPanel();
        ZoneManager.instance.GetPlayerByID(1).KillPlayer(true);
    }

    [System.Serializable]
    public class EditorReferences
    {
        public Text TimerText;
    }
}
