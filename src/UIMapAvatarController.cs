using System.Collections;
using UnityEngine;

/// <summary>
/// The player's marker on one stage of the career map: stands on a level's slot, or walks from
/// one slot to the next over _MoveDuration seconds.
/// </summary>
public class UIMapAvatarController : MonoBehaviour
{
    public Transform _Avatar;
    public Vector3 _Offset = Vector3.zero;
    public float _MoveDuration = 1.0f;

    public void PlaceAvatar(Transform inSlot)
    {
        if (_Avatar == null || inSlot == null)
        {
            return;
        }
        StopAllCoroutines();
        _Avatar.gameObject.SetActive(true);
        _Avatar.position = inSlot.position + _Offset;
    }

    public void MoveAvatar(Transform inFrom, Transform inTo)
    {
        if (_Avatar == null || inFrom == null || inTo == null)
        {
            return;
        }
        StopAllCoroutines();
        _Avatar.gameObject.SetActive(true);
        if (!gameObject.activeInHierarchy || _MoveDuration <= 0f)
        {
            _Avatar.position = inTo.position + _Offset;
            return;
        }
        StartCoroutine(Move(inFrom.position + _Offset, inTo.position + _Offset));
    }

    IEnumerator Move(Vector3 inFrom, Vector3 inTo)
    {
        float time = 0f;
        _Avatar.position = inFrom;
        while (time < _MoveDuration)
        {
            time += Time.deltaTime;
            _Avatar.position = Vector3.Lerp(inFrom, inTo, time / _MoveDuration);
            yield return null;
        }
        _Avatar.position = inTo;
    }
}
