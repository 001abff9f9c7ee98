/*
 * One row for a player whose app is out of focus. Init places it under the parent's grid, shows
 * the name and starts a once-a-second countdown to the time-out; the row removes and destroys
 * itself once the player is back in focus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SelneRa.Gameplay;
using SelneRa.Networking;

namespace SelneRa.UI.Networking
{
    public class UIConnectionLost : MonoBehaviour
    {
        public UILabel mName;
        public UILabel mTimer;

        Player mPlayer;

        UIPlayerConnectivityIssue mParent;
        DateTime mTimeOut;

        public Player pPlayer { get { return mPlayer; } }

        public void Init(Player player, UIPlayerConnectivityIssue parent)
        {
            mPlayer = player;
            mParent = parent;
            gameObject.transform.parent = mParent.pGrid.gameObject.transform;
            mName.text = mPlayer.Name;
            mTimeOut = pPlayer.pLastOutOfFocus.AddSeconds(CGMultiplayerManager.pPlayerTTL / 1000);
            StartCoroutine(UpdateEvery(1f));
        }

        public void DestroySelf()
        {
            mParent.Remove(this);
            Destroy(gameObject);
        }

        UIWidget pWidget
        {
            get
            {
                return this.GetComponent<UIWidget>();
            }
        }

        IEnumerator UpdateEvery(float sec)
        {
            // Checked before the first tick, so a player who is not out of focus at Init makes the
            // row remove itself during Init.
            while(pPlayer.pAppStatus == Player.AppStatus.OutOfFocus)
            {
                var sec_left = (float)(mTimeOut - CGMultiplayerManager.pRoomTime).TotalSeconds;
                sec_left = sec_left < 0 ? 0 : sec_left;
                // Clamped at zero and formatted with two digits, so 7.6 seconds shows as 08s.
                mTimer.text = sec_left.ToString("00") + "s";
                yield return new WaitForSeconds(sec);
            }
            DestroySelf();
        }
    }
}
