using System;
using UnityEngine;

/// <summary>
/// Something on the career map the player can tap (a bag on a tile). A tap plays the item's "Click"
/// animation when it has one and reports the item once the animation is over.
/// </summary>
public class MapClickableItem : MonoBehaviour
{
    public event Action<MapClickableItem> OnClickAnimDone;

    public Animation _Animation;
    public string _ClickAnimName = "Click";

    protected virtual void OnClick()
    {
        if (_Animation != null && _Animation.GetClip(_ClickAnimName) != null && gameObject.activeInHierarchy)
        {
            _Animation.Play(_ClickAnimName);
            Invoke("RaiseClickAnimDone", _Animation.GetClip(_ClickAnimName).length);
        }
        else
        {
            RaiseClickAnimDone();
        }
    }

    void RaiseClickAnimDone()
    {
        if (OnClickAnimDone != null)
        {
            OnClickAnimDone(this);
        }
    }
}
