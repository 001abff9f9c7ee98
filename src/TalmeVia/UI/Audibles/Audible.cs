/*
 * Displays one selectable audible card. Init parses the type name into the enum, loads a preview
 * texture, shows the owned count or an infinite marker, sets the localized name and hides the
 * description. Awake registers a click listener and the description key map. A click with
 * subscribers and a parsed type runs the callbacks, shows a description limited by a per-type
 * count saved to player data, plays the card particle and finishes the current tutorial step.
 */
using SelneRa;
using BRADADEX;
using BRADADEX.WebService;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalmeVia.UI.Audibles
{
    public class Audible : MonoBehaviour
    {
        #region Serialize Fields

        [SerializeField]
        private UILabel mName;
        [SerializeField]
        private UITexture mTexture;
        [SerializeField]
        private UILabel mQuantityLeft;
        [SerializeField]
        private UISprite mInfiniteQuantity;
        [SerializeField]
        private UILabel mAudibleDescription;
        [SerializeField]
        private GameObject mAudibleDescriptionParent;
        /// <summary>
        /// Number of times a description is shown after Tutorial_Explore is complete; before then
        /// it is always shown.
        /// </summary>
        [SerializeField]
        private int mMaxDescriptionsToShow = 2;
        [SerializeField]
        private Transform mAudibleParticleParent;
        [SerializeField]
        private ParticleSystem mAudibleParticleSystem;

        #endregion


        #region Private Members

        /// <summary>
        /// Stays null when the name fails to parse, and clicks are then ignored.
        /// </summary>
        private AudibleManager.AudibleType? mType;
        private Action<AudibleManager.AudibleType> OnClick;
        private Dictionary<AudibleManager.AudibleType, string> mAudibleDescriptionMap;

        #endregion


        #region Properties

        public AudibleManager.AudibleType? pType { get { return mType; } }

        #endregion


        #region Public Methods

        /// <summary>
        /// The string must be an enum name and also serves as the config item id and inventory key.
        /// </summary>
        public void Init(string audibleType)
        {
            CacheAudibleType(audibleType);

            this.LoadTexture(audibleType);

            this.SetQuantity(audibleType);

            if(mName != null)
            {
                mName.text = Localization.Get(audibleType.ToString());
            }
            
            if(mAudibleDescriptionParent != null)
            {
                mAudibleDescriptionParent.SetActive(false);
            } 
        } 

        /// <summary>
        /// Callbacks accumulate, so subscribing the same one twice calls it twice per click.
        /// </summary>
        public void SubscribeOnClickEvent(Action<AudibleManager.AudibleType> OnSelectCallback)
        {
            OnClick += OnSelectCallback;
        }   

        public void RefreshQuantity()
        {
            if(mType != null)
            {
                // ToString on a non-null nullable gives the enum name, matching the inventory key
                // used in Init.
                this.SetQuantity(mType.ToString());
            }           
        } 

        #endregion


        #region Private Methods

        // Use this for initialization
        void Awake()
        {
            UIEventListener.Get(gameObject).onClick += HandleOnSelect;

            mAudibleDescriptionMap = new Dictionary<AudibleManager.AudibleType, string>()
            {
                { AudibleManager.AudibleType.Approach, "approach_audible_desc" },
                { AudibleManager.AudibleType.Guard, "guard_audible_desc" },
                { AudibleManager.AudibleType.Goalie, "goalie_audible_desc" },
                { AudibleManager.AudibleType.StrongerWind, "wind_audible_desc" },
                { AudibleManager.AudibleType.ReverseWind, "reversewind_audible_desc" },
                { AudibleManager.AudibleType.Rain, "rain_audible_desc" },
                { AudibleManager.AudibleType.DeflateBall, "deflate_audible_desc" },
                { AudibleManager.AudibleType.Wall, "wall_audible_desc" },
                { AudibleManager.AudibleType.Runner, "runner_Audible_desc" },
            };
        }

        /// <summary>
        /// Only a completed load assigns the texture; other events leave the current one.
        /// </summary>
        private void OnTextureLoaded(ResourceEvent resourceEvent, string url, object data, object userData)
        {
            if (resourceEvent == ResourceEvent.COMPLETE)
            {
                if (mTexture)
                {
                    mTexture.mainTexture = (Texture)data;
                }
            }
        }

        private void CacheAudibleType(string audibleType)
        {
            try
            {
                // Enum.Parse is case-sensitive and throws on unknown names; the exception is
                // caught, leaving mType unchanged, which is null on first use.
                mType = (AudibleManager.AudibleType)System.Enum.Parse(typeof(AudibleManager.AudibleType), audibleType);
            }
            catch
            {
            }        
        }

        private void LoadTexture(string id)
        {
            // Without a config item, no load starts and the texture is left as is.
            GameItem item = GSConfiguration.GetItem(id);
            if(item != null)
            {
                ResourceManager.Load(
                    item.previewImgId,
                    OnTextureLoaded,
                    ResourceManager.ResourceType.Object,
                    null,
                    true,
                    false);
            }         
        }
        
        private void SetQuantity(string audibleType)
        {
            // With no inventory entry, both quantity indicators keep their previous state.
            if(UserData.pPlayer.inventory.ContainsKey(audibleType))
            {
                LocalPlayerData.InventoryEntry inventoryEntry = UserData.pPlayer.inventory[audibleType];

                // An owned count of 0 means unlimited; 3 shows "x3" and hides the infinite marker.
                bool hasInfiniteOwnership = (inventoryEntry.owned == 0);

                if (mInfiniteQuantity)
                {
                    mInfiniteQuantity.gameObject.SetActive(hasInfiniteOwnership);
                }

                if (mQuantityLeft)
                {
                    mQuantityLeft.gameObject.SetActive(!hasInfiniteOwnership);
                    
                    if (!hasInfiniteOwnership)
                    {
                        mQuantityLeft.text = "x" + inventoryEntry.owned;
                    }
                }

               
            }
            
        }

        private void HandleOnSelect(GameObject go)
        {
            if (OnClick != null && mType != null)
            {
                OnClick((AudibleManager.AudibleType)mType);
                ShowAudibleDescription();
                TriggerCardParticle();
                FinishTutorials();
            }
        }
        
        /// <summary>
        /// Requires mType to be set. During the tutorial the description is always shown and the
        /// count is left alone; afterwards it appears only while the saved count is below
        /// mMaxDescriptionsToShow.
        /// </summary>
        public void ShowAudibleDescription()
        {
            if(mAudibleDescriptionMap != null && mAudibleDescriptionMap.ContainsKey(mType.Value) && mAudibleDescription != null)
            {
                if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore") ||
                    UpdateDescriptionShownCount())
                {
                    mAudibleDescription.text = Localization.Get(mAudibleDescriptionMap[mType.Value]);
                    mAudibleDescriptionParent.SetActive(true);
                }
            }
        }

        /// <summary>
        /// With a limit of 2: no key stores 1 and returns true, 1 becomes 2 and returns true, and 2
        /// returns false without saving. Only the changed key is sent to SavePlayerData.
        /// </summary>
        private bool UpdateDescriptionShownCount()
        {
            bool shouldUpdateShownCount = false;

            if (UserData.pPlayer.publicData != null)
            {
                string AudibleShownKey = mType.Value.ToString() + "_UsedCount";
                if (UserData.pPlayer.publicData.ContainsKey(AudibleShownKey))
                {                   
                    // Convert accepts whatever numeric type the stored value has.
                    int shownCount = Convert.ToInt32(UserData.pPlayer.publicData[AudibleShownKey]);
                    if(shownCount < mMaxDescriptionsToShow)
                    {
                        UserData.pPlayer.publicData[AudibleShownKey] = shownCount + 1;
                        shouldUpdateShownCount = true;
                    }                 
                }
                else
                {
                    UserData.pPlayer.publicData.Add(AudibleShownKey, 1);
                    shouldUpdateShownCount = true;
                }

                if(shouldUpdateShownCount)
                {
                    Dictionary<string, object> dataToUpdate = new Dictionary<string, object>(){
                    { AudibleShownKey, UserData.pPlayer.publicData[AudibleShownKey] },
                    };

                    BRADADEX.WebService.GSUserData.SavePlayerData(dataToUpdate);
                }
            }

            return shouldUpdateShownCount;
        }

        private void TriggerCardParticle()
        {
            if (mAudibleParticleParent != null && mAudibleParticleSystem != null)
            {
                // Reparenting and zeroing the position makes the particle play at this card.
                mAudibleParticleSystem.transform.SetParent(mAudibleParticleParent);
                mAudibleParticleSystem.transform.localPosition = Vector3.zero;
                mAudibleParticleSystem.Play(true);               
            }
        }

        private void FinishTutorials()
        {
            // Finishes the tutorial step only while observer_shot2-2 is incomplete.
            if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("observer_shot2-2"))
            {
                Singleton<TutorialManager>.Instance.FinishTutorial();
            }
        }
        #endregion
    }
}
