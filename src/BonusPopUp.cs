using System.Collections;
using UnityEngine;

/// <summary>
/// The "round complete" pop-up shown when a career round's objectives are reached, before the
/// bonus shot or the next round.
/// </summary>
public class BonusPopUp : MonoBehaviour
{
    public GameObject _RoundComplete;
    public float _ShowDuration = 3.5f;

    public void ShowRoundComplete()
    {
        gameObject.SetActive(true);
        if (_RoundComplete != null)
            _RoundComplete.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(HideAfter(_ShowDuration));
    }

    IEnumerator HideAfter(float inSeconds)
    {
        yield return new WaitForSeconds(inSeconds);
        if (_RoundComplete != null)
            _RoundComplete.SetActive(false);
        gameObject.SetActive(false);
    }
}
