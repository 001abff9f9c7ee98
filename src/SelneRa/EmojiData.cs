/*
 * Holds emoji and chat-text entries as a ScriptableObject asset that is loaded asynchronously into
 * a static instance. Init shows the loading cursor and starts the load; the callback stores the
 * asset, or null if it is not an EmojiData, and hides the cursor. pInstance therefore stays null
 * until the load completes. Lookups scan the list linearly, by ID or by chat type.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace SelneRa
{
    [Serializable]
    public class EmojiData : ScriptableObject
    {
        #region Inner classes

        [Serializable]
        public class EmojiItem
        {
            public ChatType        _Type;
            public string            _ID;
        }

        #endregion

        #region Fields

        [Header("Note: Emoji IDs are their sprite names and ChatButtonIDs are the button texts localization key")]
        public List<EmojiItem>              _EmojiItems;

        private static EmojiData             mInstance;

        #endregion

        #region Unity methods

        /// <summary>
        /// Null until the load completes, and still null after a load error.
        /// </summary>
        public static EmojiData pInstance                                           { get { return mInstance; } }

        public static void Init()
        {
            UiLoadingCursor.Show(true);
            ResourceManager.Load("emoji/emojidata", OnEmojiDataLoaded, ResourceManager.ResourceType.Object);
        }

        public void DeInit()
        {
            ResourceManager.Unload("emoji/emojidata");
        }

        private static void OnEmojiDataLoaded(ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inUserData)
        {
            switch (inEvent)
            {
                case ResourceEvent.COMPLETE:
                    // The 'as' cast yields null if the loaded object is of another type.
                    mInstance                                                       = inObject as EmojiData;
                    UiLoadingCursor.Show(false);
                    break;

                case ResourceEvent.ERROR:
                    UiLoadingCursor.Show(false);
                    break;
            }
        }
        #endregion

        #region Custom methods

        /// <summary>
        /// With duplicate IDs the first match wins; returns null when no entry matches.
        /// </summary>
        public EmojiItem GetEmojiData(string id)
        {
            for (int i = 0; i < _EmojiItems.Count; i++)
            {
                if (_EmojiItems[i]._ID == id)
                {
                    return _EmojiItems[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a new list in asset order, empty when nothing matches.
        /// </summary>
        public List<EmojiItem> GetEmojisByType(ChatType type)
        {
            List<EmojiItem> emojis = new List<EmojiItem>();
            if (_EmojiItems.Count > 0)
            {
                for (int i = 0; i < _EmojiItems.Count; i++)
                {
                    if (_EmojiItems[i]._Type == type)
                    {
                        emojis.Add(_EmojiItems[i]);
                    }
                }
            }

            return emojis;
        }
        #endregion
    }
}
