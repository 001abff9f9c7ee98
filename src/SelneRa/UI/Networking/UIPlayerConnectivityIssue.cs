using System.Collections.Generic;
using UnityEngine;
using SelneRa.Gameplay;

namespace SelneRa.UI.Networking
{
    /// <summary>
    /// During a match, lists the other players whose app is out of focus (lost connection), one
    /// UIConnectionLost entry each with the time they have left to come back. Enabled by the match
    /// manager while a match is played.
    /// </summary>
    public class UIPlayerConnectivityIssue : MonoBehaviour
    {
        public UIGrid _Grid;

        /// <summary>
        /// The entry made for each player (a child of the grid).
        /// </summary>
        public UIConnectionLost _Template;

        static UIPlayerConnectivityIssue mInstance;
        static bool mEnabled;

        readonly List<UIConnectionLost> mEntries = new List<UIConnectionLost>();

        public UIGrid pGrid
        {
            get { return _Grid; }
        }

        /// <summary>
        /// Turns the list on or off; off removes every entry.
        /// </summary>
        public static void Enable(bool state)
        {
            mEnabled = state;
            if (!state && mInstance != null)
            {
                mInstance.Clear();
            }
        }

        /// <summary>
        /// Called by an entry that removes itself (its player came back or ran out of time).
        /// </summary>
        public void Remove(UIConnectionLost entry)
        {
            mEntries.Remove(entry);
            if (_Grid != null)
            {
                _Grid.repositionNow = true;
            }
        }

        void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
            }
        }

        void OnDestroy()
        {
            if (mInstance == this)
            {
                mInstance = null;
            }
        }

        void Update()
        {
            if (!mEnabled || _Template == null || _Grid == null)
            {
                return;
            }

            foreach (Player player in PlayerManager.Players)
            {
                if (player == null || player.IsLocal || player.pAppStatus != Player.AppStatus.OutOfFocus)
                {
                    continue;
                }
                if (mEntries.Find(e => e != null && e.pPlayer == player) != null)
                {
                    continue;
                }
                GameObject go = NGUITools.AddChild(_Grid.gameObject, _Template.gameObject);
                go.SetActive(true);
                UIConnectionLost entry = go.GetComponent<UIConnectionLost>();
                mEntries.Add(entry);
                entry.Init(player, this);
                _Grid.repositionNow = true;
            }
        }

        void Clear()
        {
            foreach (UIConnectionLost entry in mEntries.ToArray())
            {
                if (entry != null)
                {
                    Destroy(entry.gameObject);
                }
            }
            mEntries.Clear();
        }
    }
}
