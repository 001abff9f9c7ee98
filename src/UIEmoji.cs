/*
 * Fills two grids from the loaded emoji data, one with emoji sprites and one with localized
 * chat-text buttons, and forwards a clicked widget's name to a static event and to the local
 * tournament player's chat. PopulateEmojis builds widgets only on its first call after
 * construction or after Reset; later calls just refresh the chat button labels from the current
 * localization. Reset destroys every created widget and clears the flag, so the next call rebuilds
 * everything.
 */
using SelneRa;
using System;
using SelneRa.Gameplay;
using System.Collections.Generic;
using UnityEngine;

public class UiEmoji : MonoBehaviour
{
    /// <summary>
    /// UIEmojiPanel subscribes here to close itself after a send.
    /// </summary>
    public static System.Action<string> OnEmojiOrMessageSent;

    #region Fields

    public GameObject _EmojiTemplate;
    public GameObject _ChatButtonTemplate;

    public UIGrid _EmojiGrid;
    public UIGrid _ChatButtonGrid;

    bool mIsPopulated;

    KOTournamentPlayer mLocalPlayer;

    /// <summary>
    /// Every widget PopulateEmojis creates, kept so Reset can destroy them.
    /// </summary>
    List<CGWidget> mPopulatedWidgets                                            = new List<CGWidget>();

    /// <summary>
    /// chatWidgets[i] belongs to chatButtons[i], since both are filled in the same order.
    /// </summary>
    List<CGWidget> chatWidgets;
    List<SelneRa.EmojiData.EmojiItem> chatButtons;

    #endregion

    #region Micro-Methods

    void UpdateEmojiText()
    {
        if (chatWidgets.Count > 0)
        {
            for (int i = 0; i < chatWidgets.Count; i++)
            {
                // Relies on that index pairing to reapply localized text.
                chatWidgets[i]._Label.text                                      = Localization.Get(chatButtons[i]._ID);
            }
        }
    }

    #endregion

    #region Custom methods

    public void PopulateEmojis()
    {
        if (!mIsPopulated)
        {
            chatWidgets                                                         = new List<CGWidget>();
            chatButtons                                                         = new List<SelneRa.EmojiData.EmojiItem>();
            // If the data has not loaded yet, nothing is built but mIsPopulated still becomes
            // true, so nothing is built until Reset.
            if (EmojiData.pInstance != null)
            {
                List<EmojiData.EmojiItem> emojis                                = new List<SelneRa.EmojiData.EmojiItem>();
                // Each grid is filled only when both its grid and its template are assigned;
                // otherwise its list stays empty.
                if (_EmojiGrid != null && _EmojiTemplate != null)
                {
                    emojis                                                      = EmojiData.pInstance.GetEmojisByType(ChatType.Emoji);
                }

                if (_ChatButtonGrid != null && _ChatButtonTemplate != null)
                {
                    chatButtons                                                 = EmojiData.pInstance.GetEmojisByType(ChatType.ChatText);
                }

                if (emojis.Count > 0)
                {
                    for (int j = 0; j < emojis.Count; j++)
                    {
                        CGWidget emojiWidget                                    = Utilities.Instantiate<CGWidget>(_EmojiTemplate, emojis[j]._ID, _EmojiGrid.transform);
                        emojiWidget.name                                        = emojis[j]._ID;
                        emojiWidget.gameObject.SetActive(true);
                        // The emoji ID serves as object name and sprite name, so the click handler
                        // receives the ID.
                        emojiWidget._Sprite.spriteName                          = emojis[j]._ID;
                        mPopulatedWidgets.Add(emojiWidget);
                    }

                    _EmojiGrid.Reposition();
                }

                if (chatButtons.Count > 0)
                {
                    for(int k = 0; k < chatButtons.Count; k++)
                    {
                        CGWidget chatWidget                                     = Utilities.Instantiate<CGWidget>(_ChatButtonTemplate, chatButtons[k]._ID, _ChatButtonGrid.transform);
                        chatWidgets.Add(chatWidget);
                        chatWidget.name                                         = chatButtons[k]._ID;
                        chatWidget._Label.text                                  = Localization.Get(chatButtons[k]._ID);
                        chatWidget.gameObject.SetActive(true);
                        mPopulatedWidgets.Add(chatWidget);
                    }

                    _ChatButtonGrid.Reposition();
                }
            }
            mIsPopulated                                                        = true;
        }
        else
        {
            UpdateEmojiText();
        }
    }

    public void Reset()
    {
        if (mPopulatedWidgets.Count > 0)
        {
            for (int i = 0; i < mPopulatedWidgets.Count; i++)
            {
                Destroy(mPopulatedWidgets[i].gameObject);
            }
            mPopulatedWidgets.Clear();
        }

        mIsPopulated                                                            = false;
    }
    #endregion

    #region UI methods

    public void OnEmojiOrMessageClick(string widgetName)
    {
        if(mLocalPlayer == null)
        {
            // Cached once found; the lookup repeats on each click until a local player exists.
            mLocalPlayer                                                        = PlayerManager.Players.Find(p => p.IsLocal) as KOTournamentPlayer;
        }

        if (OnEmojiOrMessageSent != null)
        {
            // Listeners hear about the send before the chat message goes out.
            OnEmojiOrMessageSent.Invoke(widgetName);
        }

        if (mLocalPlayer != null)
        {
            mLocalPlayer.SendChatMessage(widgetName);
        }
    }
    #endregion
}
