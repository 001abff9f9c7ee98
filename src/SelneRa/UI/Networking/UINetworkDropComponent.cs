/*
 * Toggles three optional indicator objects by network quality. Show hides all of them, then turns
 * on one for Poor, Bad or VeryBad, so any other quality, such as Good, leaves all three hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using SelneRa.Networking;

namespace SelneRa.UI.Networking
{
    public class UINetworkDropComponent : MonoBehaviour
    {
        [SerializeField] GameObject UILowGraphic;
        [SerializeField] GameObject UIMediumGraphic;
        [SerializeField] GameObject UIHighGraphic;

        public void Show(CGMultiplayerManager.NetworkQuality severity)
        {
            Reset();
            switch (severity)
            {
                case CGMultiplayerManager.NetworkQuality.Poor:
                    // Each graphic may be left unassigned; the null check skips it.
                    if(UILowGraphic != null)
                    {
                        UILowGraphic.SetActive(true);
                    }
                    break;
                case CGMultiplayerManager.NetworkQuality.Bad:
                    if(UIMediumGraphic != null)
                    {
                        UIMediumGraphic.SetActive(true);
                    }
                    break;
                case CGMultiplayerManager.NetworkQuality.VeryBad:
                    if(UIHighGraphic != null)
                    {
                        UIHighGraphic.SetActive(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Unity also calls a method named Reset in the editor when the component is added or
        /// reset, which hides the graphics there too.
        /// </summary>
        private void Reset()
        {
            if(UILowGraphic != null)
            {
                UILowGraphic.SetActive(false);
            }
            if(UIMediumGraphic != null)
            {
                UIMediumGraphic.SetActive(false);
            }
            if(UIHighGraphic != null)
            {
                UIHighGraphic.SetActive(false);
            }
        }
    }
}
