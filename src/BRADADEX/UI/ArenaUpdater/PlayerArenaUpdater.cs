/*
 * Keeps a stadium icon and a tier label in step with the player's arena tier. Start subscribes
 * UpdateArena to the first Facebook link event and to each main menu load of MAINMENU, and
 * OnEnable also runs it. The label is rewritten on every call. The icon is requested from
 * ResourceManager only when the tier differs from mCurrentArena, and OnArenaIconLoaded applies the
 * texture later, when the load completes.
 */
using UnityEngine;
using SelneRa;

// When we select the arena will set the current arena that the player is currently in.
namespace BRADADEX.UI.ArenaUpdater
{
    public class PlayerArenaUpdater : MonoBehaviour
    {
        [SerializeField]
        private UITexture mArena;
        [SerializeField]
        private UILabel mCurrentTier;

        /// <summary>
        /// Starts at -1, so the first UpdateArena call differs from any tier of zero or above and
        /// requests an icon.
        /// </summary>
        private int mCurrentArena = -1;

        void Start()
        {
            UserData.OnFacebookLinkedWithGamesparks += OnConnectedToFacebook;

            if (UiMainMenu.HasInstance())
            {
                UiMainMenu.Instance.OnScreenLoaded += OnScreenChanged;
            }
        }

        private void OnConnectedToFacebook()
        {
            // Unsubscribes itself, so this handler refreshes only on the first link event.
            UserData.OnFacebookLinkedWithGamesparks -= OnConnectedToFacebook;

            UpdateArena();
        }
        private void OnScreenChanged(UiMainMenu.MainScreenType screenType)
        {
            if (screenType == UiMainMenu.MainScreenType.MAINMENU)
            {
                // Reset Arena after going back to mainmenu.
                UpdateArena();
            }
        }

        void OnEnable()
        {
            UpdateArena();
        }

        private void UpdateArena()
        {
            // Subtracts one before the enum cast, so tier 1 becomes (Stage)0 and tier 3 becomes
            // (Stage)2. The member's name then serves as both the localization key and the icon
            // file name.
            string code = ((Stage)(UserData.pPlayer.arenaTier - 1)).ToString();
			// In the TurnBased or PlayWithFriends state, the current stage's name replaces the
			// player's own tier.
			if(BullyFSM.pInstance != null && (BullyFSM.pInstance.current.name == "TurnBased" || BullyFSM.pInstance.current.name == "PlayWithFriends" ))
			{
				code = StageManager.currentStage.ToString();
			}
			if ((bool)mCurrentTier)
            {
                mCurrentTier.text = Localization.Get(code);
            }
            if (mCurrentArena != UserData.pPlayer.arenaTier)
            {
                mCurrentArena = UserData.pPlayer.arenaTier;

                if ((bool)mArena)
                {
                    string file = "stadiumtiericons/" + code;
                    ResourceManager.Load(file, OnArenaIconLoaded, ResourceManager.ResourceType.Object);
                }
            }
        }

        /// <summary>
        /// Loads the current players stadium image.
        /// </summary>
        /// <param name='resourceEvent'>Resource event.</param>
        /// <param name='assetPath'>Asset path.</param>
        /// <param name='asset'>Asset.</param>
        /// <param name='userData'>User data.</param>
        private void OnArenaIconLoaded(ResourceEvent resourceEvent, string assetPath, object asset, object userData)
        {
            // Any other event, or an asset that is not a Texture, leaves the previous icon in
            // place.
            if (resourceEvent == ResourceEvent.COMPLETE)
            {
                if (asset is Texture)
                {
                    mArena.mainTexture = (Texture)asset;
                }
            }
        }
    }
}
