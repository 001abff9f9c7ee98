using System;
using System.Collections.Generic;
using BRADADEX.WebService;
using UnityEngine;

namespace TalmeVia.UI.BallLoadOuts
{
	/// <summary>
	/// One ball of the loadout strip shown before each kick: its picture, level and ability icon.
	/// A tap reports the ball (SubscribeOnClick). The selected ball is lifted, and when its ability
	/// is unlocked, not used yet this round and a full mana bar is there, a second tap may fire it
	/// (pCanAbilityActivate). A kicked ball stops being interactable until every ball has been used.
	/// </summary>
	public class BallTemplate : MonoBehaviour
	{
		/// <summary>
		/// Sprite name of each ability's icon.
		/// </summary>
		public static readonly Dictionary<GameItem.AbilityType, string> _powerUpIcons = CreatePowerUpIcons();

		/// <summary>
		/// Mana of one full ability bar (UIAbilityProgressTracker).
		/// </summary>
		const float mFullMana = 100f;

		public int _Id = -1;
		public GameObject _SelectionCircle;
		public UITexture _BallTexture;
		public UISprite _AbilityIcon;
		public UILabel _LevelLabel;
		public Vector3 _ActivatedOffset = new Vector3(0f, 20f, 0f);

		[HideInInspector]
		public bool _isAbilityAvailable;

		bool mIsInteractable = true;
		bool mAbilityEnabled = true;
		bool mCanAbilityActivate;
		bool mIsActivated;
		GameItem mGameItem;
		BoxCollider mCollider;
		Vector3 mRestPosition;
		bool mRestPositionKept;
		Action<GameItem, int> mOnClick;

		static Dictionary<GameItem.AbilityType, string> CreatePowerUpIcons()
		{
			Dictionary<GameItem.AbilityType, string> icons = new Dictionary<GameItem.AbilityType, string>();
			foreach (GameItem.AbilityType type in Enum.GetValues(typeof(GameItem.AbilityType)))
			{
				icons[type] = type == GameItem.AbilityType.None ? string.Empty : "Icon-Ability-" + type;
			}
			return icons;
		}

		public bool pIsInteractable
		{
			get { return mIsInteractable; }
			set { mIsInteractable = value; }
		}

		/// <summary>
		/// True while the ball is the selected one and its ability may be fired.
		/// </summary>
		public bool pCanAbilityActivate
		{
			get { return mCanAbilityActivate; }
		}

		public GameItem pGameItemData
		{
			get { return mGameItem; }
		}

		/// <summary>
		/// The box collider that takes the taps (a child of the ball); tutorials point at it.
		/// </summary>
		public BoxCollider pCollider
		{
			get
			{
				if (mCollider == null)
				{
					mCollider = GetComponentInChildren<BoxCollider>(true);
				}
				return mCollider;
			}
		}

		/// <summary>
		/// Shows the catalog ball inItem in slot inId at the level the player owns it.
		/// </summary>
		public void Init(GameItem inItem, int inId)
		{
			mGameItem = inItem;
			_Id = inId;
			mIsInteractable = true;
			mIsActivated = false;
			mCanAbilityActivate = false;

			int level = 1;
			if (inItem != null && UserData.pPlayer != null && UserData.pPlayer.inventory != null && UserData.pPlayer.inventory.ContainsKey(inItem._id))
			{
				level = UserData.pPlayer.inventory[inItem._id].level;
			}

			_isAbilityAvailable = inItem != null && inItem.abilityType != GameItem.AbilityType.None && level >= inItem.unlockAbilityLevel;

			if (_LevelLabel != null)
			{
				_LevelLabel.text = level.ToString();
			}
			if (_AbilityIcon != null && inItem != null)
			{
				_AbilityIcon.spriteName = _powerUpIcons[inItem.abilityType];
			}
			if (_SelectionCircle != null)
			{
				_SelectionCircle.SetActive(false);
			}
			SetAbilityStatus(_isAbilityAvailable);

			if (_BallTexture != null && inItem != null && !string.IsNullOrEmpty(inItem.previewImgId))
			{
				SelneRa.ResourceManager.Load(CatalogueManager.GetBundleNameByType(ArticleType.Ball, inItem.previewImgId), OnBallTextureLoaded, SelneRa.ResourceManager.ResourceType.Texture, inItem);
			}
		}

		void OnBallTextureLoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserData)
		{
			if (inEvent == SelneRa.ResourceEvent.COMPLETE && inUserData == mGameItem && _BallTexture != null)
			{
				_BallTexture.mainTexture = inObject as Texture;
			}
		}

		public void DeInit()
		{
			mOnClick = null;
			MarkBallToDefaultState();
			mGameItem = null;
		}

		public void SubscribeOnClick(Action<GameItem, int> inOnClick)
		{
			mOnClick = inOnClick;
		}

		void OnClick()
		{
			OnSelect();
		}

		/// <summary>
		/// What a tap does: reports the ball, unless it has been kicked already.
		/// </summary>
		public void OnSelect()
		{
			if (!mIsInteractable || mGameItem == null)
			{
				return;
			}
			if (mOnClick != null)
			{
				mOnClick(mGameItem, _Id);
			}
		}

		/// <summary>
		/// Turns the ball's ability on for this round, or off once it has been used.
		/// </summary>
		public void SetAbilityStatus(bool inEnabled)
		{
			mAbilityEnabled = inEnabled;
			if (_AbilityIcon != null)
			{
				_AbilityIcon.gameObject.SetActive(inEnabled && _isAbilityAvailable);
			}
			if (!inEnabled)
			{
				mCanAbilityActivate = false;
			}
		}

		/// <summary>
		/// The ball is the selected one: it is lifted, and its ability may fire when a full bar of
		/// the inTotalMana is there.
		/// </summary>
		public void MarkBallToActivatedState(float inTotalMana)
		{
			KeepRestPosition();
			mIsActivated = true;
			mCanAbilityActivate = _isAbilityAvailable && mAbilityEnabled && inTotalMana >= mFullMana;
			transform.localPosition = mRestPosition + _ActivatedOffset;
		}

		public void MarkBallToDefaultState()
		{
			KeepRestPosition();
			mIsActivated = false;
			mCanAbilityActivate = false;
			transform.localPosition = mRestPosition;
		}

		/// <summary>
		/// Called when the strip has laid the balls out again: the ball's new place becomes its
		/// resting place.
		/// </summary>
		public void OnReposition()
		{
			mRestPosition = mIsActivated ? transform.localPosition - _ActivatedOffset : transform.localPosition;
			mRestPositionKept = true;
		}

		void KeepRestPosition()
		{
			if (!mRestPositionKept)
			{
				mRestPosition = transform.localPosition;
				mRestPositionKept = true;
			}
		}
	}
}
