/*
 * Interface for a friends panel that can be shown and hidden.
 */
using Facebook.Unity;
using UnityEngine;

namespace BRADADEX.PlayWithFriends.UI {
    public interface IFriendsPanel {
        void Show();
        void Hide();
    }
}
