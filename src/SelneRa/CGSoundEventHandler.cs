/*
 * Plays a click sound, routed by _EventType: Start hooks buttons or toggles once, clicks on the
 * object's collider arrive through OnMouseDown, and animator events call PlaySound or
 * PlaySoundCustom by name. Every play path is skipped while sound is muted.
 */
using UnityEngine;

namespace SelneRa
{
    public class CGSoundEventHandler : MonoBehaviour
    {
        public enum EventType
        {
            Toggles_Buttons,
            AnyObjectClick,
            AnimatorEvent
        }

        public EventType _EventType;
        public bool _ForceButton;

        [Header("To play the sound directly from Animator use \"PlaySound\"")]
        public string _ClickSound = "Click_Small";

        void Start()
        {
            if (_EventType == EventType.Toggles_Buttons)
            {
                UIToggle uiToggle = GetComponent<UIToggle>();

                // A toggle takes precedence unless _ForceButton is set. If neither component is
                // found, nothing is hooked.
                if (uiToggle == null || _ForceButton)
                {
                    UIButton uiBtn = GetComponent<UIButton>();

                    if (uiBtn != null)
                    {
                        EventDelegate.Add(uiBtn.onClick, PlaySound);
                    }
                }
                else
                {
                    EventDelegate.Add(uiToggle.onChange, OnPlayValueChanged);
                }
            }
        }

        void OnMouseDown()
        {
            if (_EventType == EventType.AnyObjectClick && GuiPanel._ExclusiveCount <= 0)
            {
                PlaySound();
            }
        }

        void PlaySound()
        {
            if (!AudioController.SoundMuted)
            {
                AudioController.PlaySFX(_ClickSound, false, "SFX", 1.0f, 1.0f, 0);
            }
        }

        //call by animator
        void PlaySoundCustom(string soundName)
        {
            // The argument is either a name or name:volume, so "Click_Small:0.5" plays at 0.5. A
            // failed parse leaves the volume at 0, because TryParse writes 0 on failure, and any
            // further fields are ignored.
            string[] soundSplit = soundName.Split(new char[] { ':' });

            float soundVolume = 1.0f;
            if (soundSplit.Length >= 2)
            {
                float.TryParse(soundSplit[1], out soundVolume);
            }

            if (!AudioController.SoundMuted)
            {
                AudioController.PlaySFX(soundSplit[0], false, "SFX", soundVolume, 1.0f, 0);
            }
        }

        void OnPlayValueChanged()
        {
            // Sounds only when the toggle switches on, not when it switches off.
            if (!AudioController.SoundMuted && UIToggle.current.value)
            {
                AudioController.PlaySFX(_ClickSound, false, "SFX", 1.0f, 1.0f, 0);
            }
        }
    }
}
