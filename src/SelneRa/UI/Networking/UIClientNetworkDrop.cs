/*
 * Shows Good on start, then every five seconds re-reads connectivity and shows Good when online
 * and VeryBad otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SelneRa.Networking;

namespace SelneRa.UI.Networking
{
    public class UIClientNetworkDrop : MonoBehaviour
    {
        [SerializeField] UINetworkDropComponent Component;

        private void Start()
        {
            Component.Show(CGMultiplayerManager.NetworkQuality.Good);
            StartCoroutine(CheckNetworkStabilityEvery(5f));
        }
        private IEnumerator CheckNetworkStabilityEvery(float sec)
        {
            // Runs for the life of the component; Unity stops the coroutine when the object is
            // disabled or destroyed.
            while(true)
            {
                yield return new WaitForSeconds(sec);
                var quality = ConnectivityMonitor.pStatus == ConnectivityMonitor.Status.Online ? 
                    CGMultiplayerManager.NetworkQuality.Good : CGMultiplayerManager.NetworkQuality.VeryBad;
                Component.Show(quality);
            }
        }
    }
}
