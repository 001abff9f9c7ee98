/*
 * One leaderboard row: it shows a player's first name, rank, score and country, a reward bag image
 * on league boards, and a profile picture, and it opens that player's profile when clicked.
 * SetPlayerData with an entry fills the row from the entry; with null it shows the local player
 * from playerRank and playerMedals, which must be set first. Flag textures are pushed in later
 * through pFlagTexture.
 */
using UnityEngine;
using SelneRa;
using SelneRa.UI;
using BRADADEX.WebService;

public class UIPlayerInfo : MonoBehaviour {

    [SerializeField]
    UIProfilePicture2D mPlayerProfilePic;

    [SerializeField]
    UILabel mPlayerName;

    [SerializeField]
    UILabel mPlayerRank;

    [SerializeField]
    UILabel mPlayerPoints;

    [SerializeField]
    UITexture gachaTexture;

    [SerializeField]
    UITexture flagTexture;

    [HideInInspector]
    public string countryCode = string.Empty;

    [HideInInspector]
    public int playerRank;

    [HideInInspector]
    public int playerMedals;

    LeagueLeaderboardEntry entry;

    public Texture pFlagTexture
    {
        set
        {
            flagTexture.mainTexture = value;
        }
    }

    public void SetPlayerData(LeagueLeaderboardEntry mPlayerData=null, bool isGlobalLeaderboard = false)
    {
        if (mPlayerData != null)
        {
            entry = mPlayerData;
            // Only the text before the first space is shown; a name without spaces is shown whole.
            mPlayerName.text = mPlayerData.playerName.Split(' ')[0];

            if (!isGlobalLeaderboard)
                mPlayerRank.text = mPlayerData.rank.ToString();
            else
                mPlayerRank.text = mPlayerData.rank.ToString();

            mPlayerPoints.text = mPlayerData.score.ToString();
            countryCode = mPlayerData.country;

            // Bag images are loaded only on league boards and only for ranks that map to a gacha.
            if(!string.IsNullOrEmpty(LeagueReward.GetGachaByRank((int)mPlayerData.rank)) && !isGlobalLeaderboard)
            {
                LoadBagImage();
            }

            // The local player is recognised by display name, not player id; their row uses the
            // local picture.
            if (!string.IsNullOrEmpty(mPlayerData.profileUrl) && !(entry.playerName.Equals(UserData.pPlayer.displayName)))
            {
                // Non-guest URLs are handed to the picture widget as a user id; guest ones are
                // downloaded and set in OnProfilePicLoaded.
                if (!Utilities.IsGuestUser(mPlayerData.profileUrl))
                {
                    mPlayerProfilePic.UserID = mPlayerData.profileUrl;
                }
                else
                {
                    GSProfileImageInterface.Download(mPlayerData.profileUrl, OnProfilePicLoaded);
                }

            }
            else if (entry.playerName.Equals(UserData.pPlayer.displayName))
                mPlayerProfilePic.SetTexture(UserData.pPicture);

        }
        else //Global Leaderboard
        {
            mPlayerName.text = UserData.pPlayer.displayName;

            mPlayerRank.text = playerRank.ToString();

            mPlayerPoints.text = playerMedals.ToString();

            mPlayerProfilePic.SetTexture(UserData.pPicture);

            countryCode = UserData.pPlayer.countryCode;
            
        }
    }

    public void OnClickInfo()
    {
        if (entry != null)
        {
            UiLoadingCursor.Show(true);
            // The loading cursor is hidden in the callback; a null profile shows the
            // api_fail_response popup, and the profile opens only when a picture texture exists.
            GSRemotePlayerProfile.GetProfile(entry.playerId,(BRADADEX.PlayerData playerData) =>
            {
                UiLoadingCursor.Show(false);
                if (playerData != null)
                {
                    if (mPlayerProfilePic != null && mPlayerProfilePic._pUITexture != null)
                    {
                        UIPlayerProfile.Show(playerData, mPlayerProfilePic._pUITexture.mainTexture);
                    }

                }
                else {
                    Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response", false);
                }
            });
        }
    }

    void LoadBagImage()
    {
        // Looks up the gacha again from the entry's rank; this runs only after SetPlayerData has
        // set entry.
        Gacha gacha = GSConfiguration.mCatalog.gacha[LeagueReward.GetGachaByRank((int)entry.rank)];

        if (gacha != null)
        {
            ResourceManager.Load(gacha.imageAssetId, OnBagTextureLoaded);
        }
    }

    void OnBagTextureLoaded(ResourceEvent inEvent, string inUrl, object inObj, object inData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            Texture texture = (Texture)inObj;

            gachaTexture.mainTexture = texture;
            
        }
    }

    #region Image Loading

    void OnProfilePicLoaded(Texture texture)
    {
        // Unity's overloaded equality makes a destroyed row compare equal to null, so a download
        // finishing after DeInit destroyed the row is ignored.
        if (this != null)
        {
            //Check If null, to avoid Missing reference on the render texture..
            if (texture != null)
            {
              mPlayerProfilePic.SetTexture(texture);
                
            }else
            {
                Debug.LogError("Failed to load pic for: " + entry.profileUrl);
            }
        }
    }
    #endregion
}
