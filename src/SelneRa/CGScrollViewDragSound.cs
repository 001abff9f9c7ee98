/*
 * Plays a sound effect on the SFX channel whenever the UIScrollView on this object starts a drag,
 * unless sound is muted. The handler is hooked in Start and unhooked in OnDestroy.
 */
using UnityEngine;

namespace SelneRa
{
    /// <summary>
    /// Plays a sound when dragging of the scroll view starts
    /// </summary>
    public class CGScrollViewDragSound : MonoBehaviour
    {
        private UIScrollView mScrollView;
        public string _DragSound = "Whoosh_Level_Objective";

        void Start()
        {
            mScrollView = GetComponent<UIScrollView>();
            // With no scroll view, nothing is hooked and OnDestroy skips the unhook.
            if (mScrollView != null)
            {
                mScrollView.onDragStarted += OnPlayDragStartSound;
            }
        }

        void OnPlayDragStartSound()
        {
            if (!AudioController.SoundMuted)
            {
                AudioController.PlaySFX(_DragSound, false, "SFX", 1.0f, 1.0f, 0);
            }
        }

        void OnDestroy()
        {
            if (mScrollView != null)
            {
                mScrollView.onDragStarted -= OnPlayDragStartSound;
            }
        }
    }
}
