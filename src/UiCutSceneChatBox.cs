/*
 * Shows a chat strip during a cutscene when more than one player is present. OnShown picks the
 * player list and maps each player to a slot in the two- or four-player layout. It points each
 * player's OnChatMessageReceived at that slot, so incoming emoji keys animate on the matching
 * portrait. Emoji clicks are sent through the local player captured in OnShown, and the chat tab
 * toggles between two animations.
 */
using System.Collections.Generic;
using UnityEngine;
using SelneRa;
using SelneRa.Gameplay;
using SelneRa.SoccerHeroes.UI;

/*************** ****************   ************* --------> Cutscene Chat Box ********************* ********************** *****************/

public class UiCutSceneChatBox : GuiPanel {
    /// <summary>
    /// One on-screen slot: a parent object holding the portrait, and an emoji widget that plays
    /// incoming emojis.
    /// </summary>
    [System.Serializable]
    public class UiCutscenePlayerInfo
    {
        public GameObject _Parent;
        public CGWidget _Emoji;

        /// <summary>
        /// Looks the component up on every access instead of caching it.
        /// </summary>
        public UIHUDPlayerPic _HUDProfilePic           { get { return _Parent.GetComponent<UIHUDPlayerPic>(); } }

        /// <summary>
        /// Keys with no emoji entry or whose type is not Emoji are ignored; a match plays the In
        /// animation and sets the sprite to the emoji's ID.
        /// </summary>
        public void OnPlayerSentMessage(string chatMsgKey) {
            if (EmojiData.pInstance != null && _Emoji != null) {
                EmojiData.EmojiItem emojiData = EmojiData.pInstance.GetEmojiData(chatMsgKey);
                if (emojiData != null && emojiData._Type == ChatType.Emoji) {
                    _Emoji.gameObject.SetActive(true);
                    _Emoji.PlayAnim("In");
                    _Emoji._Sprite.spriteName = emojiData._ID;
                }
            }
        }
    }

    /* Members */
    KOTournamentPlayer mLocalPlayer;

    // UI
    public Anim3D _ChatBoxAnimParent;
    public UiEmoji _Emoji;
    /// <summary>
    /// Starts true, so the first tab click plays Go.
    /// </summary>
    public bool _IsChatTabOpened = true;

    public UiCutscenePlayerInfo[] _2Players = new UiCutscenePlayerInfo[2];
    public UiCutscenePlayerInfo[] _4Players = new UiCutscenePlayerInfo[4];

    /* Methods */
    protected override void OnShown()
    {
        base.OnShown();

        // With one player or fewer the panel hides itself and mLocalPlayer stays unset, so emoji
        // clicks send nothing.
        if (PlayerManager.Players.Count > 1)
        {
            mLocalPlayer = PlayerManager.GetLocalPlayer<KOTournamentPlayer>();
            _Emoji.PopulateEmojis();

            List<KOTournamentPlayer> allPlayers = null;
            if (CGMatch.pCurrentMatch != null)
            {
                allPlayers = CGMatch.pCurrentMatch.GetPlayersInMatch<KOTournamentPlayer>();
            }
            else {
                allPlayers = PlayerManager.GetPlayersAs<KOTournamentPlayer>();
            }

            int index = 0;
            foreach (KOTournamentPlayer player in allPlayers)
            {
                // The local player always takes slot 0, and each non-local player takes the next
                // slot in list order. For example, A, local, B, C gives 1, 0, 2, 3.
                int tmpIndex = 0;
                if (player.IsLocal == false)
                    tmpIndex = ++index;

                if (allPlayers.Count == 2)
                {
                    // Two-player matches use the two-slot layout, except turn-based ones, which
                    // put the opponent in the last four-player slot, so tmpIndex 1 becomes 3.
                    if (StageManager.CurrentMatchType != MatchData.Type.TurnBasedMultiplayer)
                    {
                        // Assignment replaces any earlier handler on the player rather than adding
                        // one.
                        player.OnChatMessageReceived = _2Players[tmpIndex].OnPlayerSentMessage;
                        _2Players[tmpIndex]._Parent.SetActive(true);
                        _2Players[tmpIndex]._HUDProfilePic.Set(player);
                    }
                    else
                    {
                        tmpIndex = tmpIndex == 0 ? tmpIndex : _4Players.Length - 1;
                        player.OnChatMessageReceived = _4Players[tmpIndex].OnPlayerSentMessage;
                        _4Players[tmpIndex]._Parent.SetActive(true);
                        _4Players[tmpIndex]._HUDProfilePic.Set(player);
                    }
                }
                else if (allPlayers.Count == 4)
                {
                    player.OnChatMessageReceived = _4Players[tmpIndex].OnPlayerSentMessage;
                    _4Players[tmpIndex]._Parent.SetActive(true);
                    _4Players[tmpIndex]._HUDProfilePic.Set(player);
                }
            }
        }
        else {
            gameObject.SetActive(false);
        }
    }

    public void OnChatTabClicked()
    {
        // Plays Go while open and Show while closed, then flips the flag to match.
        if (_IsChatTabOpened == true)
            _ChatBoxAnimParent.Play("Go");
        else
            _ChatBoxAnimParent.Play("Show");

        _IsChatTabOpened = !_IsChatTabOpened;
    }

    public void OnEmojiIconClicked(string emojiId)
    {
        if (mLocalPlayer != null)
            mLocalPlayer.SendChatMessage(emojiId);
    }
}
