/*
 * Friends panel base that shows and hides by toggling its GameObject's active state.
 */
using UnityEngine;

namespace BRADADEX.PlayWithFriends.UI
{
public class UIFriendsPanelBase : MonoBehaviour, IFriendsPanel
{
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }
    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
}
