/*
 * Applies the equipped ball's catalog stats to kicking. Static helpers look balls up in the game
 * catalog, cache the ball list and find the maximum stats across every ball level. Awake finds the
 * scene's KickHandler, then waits for player initialization before subscribing to ball-equip
 * events. Each equip rewrites the kick distances and curl force from the owned level's speed and
 * curve.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using BRADADEX.WebService;

namespace SelneRa.SoccerHeroes.Gameplay.Ball
{
	public class BallSystemManager : MonoBehaviour {
		private KickHandler mKickHandler;
		private FlickInterpreter mFlickInterpreter;
		/// <summary>
		/// Filled on the first read of pBalls and never refreshed afterwards.
		/// </summary>
		static List<GameItem> mBalls = null;

		#region STATIC METHODS

		public static BallData GetDataForDeprecated(string ID)
		{
			return LockerRoomLogic.articleCat.balls.Find(p => p.ID == ID );
		}

		/// <summary>
		/// Returns null for any exception in the lookup, such as an ID missing from the catalog
		/// dictionary.
		/// </summary>
		public static GameItem GetDataFor(string ID)
		{
			try
			{
				return GSConfiguration.mCatalog.gameItems[ID];
			}
			catch(System.Exception)
			{
				return null;
			}
		}

		public static GameItem GetEquippedBall()
		{
			return GetDataFor(Mannequin.Instance[ArticleType.Ball].ID);
		}

		public static GameItem pCurrentBall
		{
			get
			{
				return GetEquippedBall();
			}
		}

		/// <summary>
		/// Inventory levels count from 1, so level 3 gives index 2; with no equipped ball or no
		/// inventory entry the result is 0.
		/// </summary>
		public static int pCurrentBallLevel
		{
			get{
				int lCurrentBallLevel = 0;

				if(pCurrentBall != null && UserData.pPlayer.inventory != null && UserData.pPlayer.inventory.ContainsKey(pCurrentBall._id))
				{
				   lCurrentBallLevel = UserData.pPlayer.inventory[pCurrentBall._id].level - 1;
				}

				return lCurrentBallLevel;
			}
		}

		public static List<GameItem> pBalls 
		{
			get
			{
				//filter all gameitems for balls
				if(mBalls == null)
					mBalls = GSConfiguration.mCatalog.gameItems.Values.ToList().FindAll(b => b.type == GameItem.ItemType.Ball);

				return mBalls;
			}
		}

		/// <summary>
		/// Highest speed in any level of any ball, or 0 when there are no balls.
		/// </summary>
		public static float GetMaxSpeedStat()
		{
			float lMaxSpeed = 0;
			List<GameItem> lBalls = pBalls;
			foreach(GameItem ball in lBalls)
			{
                foreach(GameItem.ItemLevel level in ball.levels)
				{
					if(level.speed > lMaxSpeed)
					{
						lMaxSpeed = level.speed;
					}
				}
			}
			return lMaxSpeed;
		}

		public static float GetMaxCurveStat()
		{
			float lMaxSpeed = 0;
			List<GameItem> lBalls = pBalls;
			foreach(GameItem ball in lBalls)
			{
				foreach(GameItem.ItemLevel level in ball.levels)
				{
					if(level.curve > lMaxSpeed)
					{
						lMaxSpeed = level.curve;
					}
				}
			}
			return lMaxSpeed;
		}

		public static float GetMaxAccuracy()
		{
			float lMaxSpeed = 0;
			List<GameItem> lBalls = pBalls;
			foreach(GameItem ball in lBalls)
			{
				foreach(GameItem.ItemLevel level in ball.levels)
				{
					if(level.accuracy > lMaxSpeed)
					{
						lMaxSpeed = level.accuracy;
					}
				}
			}
			return lMaxSpeed;
		}

		#endregion

		void Awake() 
		{
			// Needs a KickHandler in the scene, and the FlickInterpreter is read from that same
			// GameObject.
			mKickHandler = FindObjectOfType(typeof(KickHandler)) as KickHandler;
			mFlickInterpreter = mKickHandler.GetComponent<FlickInterpreter>(); 

			AvatarManager.OnPlayerInitialized += new System.Action(OnPlayerInitialized);
		}

		void OnPlayerInitialized() 
		{
			// Unsubscribes after the first call; a new delegate over the same method and target
			// matches the one added in Awake.
			AvatarManager.OnPlayerInitialized -= new System.Action(OnPlayerInitialized);

			if(Mannequin.Instance != null)
			{
				Mannequin.Instance.OnBallEquipped += new System.Action<string>(OnNewBallEquipped);
			}
		}

		void OnNewBallEquipped(string equippedBallId)
		{
			UpdateBallStats(GetDataFor(equippedBallId));
		}
		
		void UpdateBallStats(GameItem article)
		{
			// Unknown balls and balls without levels leave the previous kick settings unchanged.
			if(article == null || article.levels == null || (article.levels != null && article.levels.Count == 0))
			{
				return;
			}

			int lCurrentBallLevel = 0;

			if(UserData.pPlayer.inventory != null && UserData.pPlayer.inventory.ContainsKey(article._id))
			{
				lCurrentBallLevel = UserData.pPlayer.inventory[article._id].level -1;
			}

			if(mKickHandler)
			{
				// Speed 50 gives 26*50/100+8 = 21, and the maximum becomes 21*1.15 = 24.15;
				// headers share these values.
				mKickHandler.minNormalKickDistance = mKickHandler.minNormalHeaderDistance = 26f * article.levels[lCurrentBallLevel].speed / 100f + 8f;
				mKickHandler.maxNormalKickDistance = mKickHandler.maxNormalHeaderDistance = mKickHandler.minNormalKickDistance * 1.15f;
			}

			// While the Banana powerup is active, the ball's curl settings are left alone.
			if(mFlickInterpreter && !PowerupManager.PowerupIsActive(PowerupType.Banana))
			{
				// Curve 50 gives 1.5*0.5+0.3 = 1.05 on both axes; a curve of 0 disables curl.
				mKickHandler.curlMaxForceX = mKickHandler.curlMaxForceY = 1.5f * article.levels[lCurrentBallLevel].curve / 100f + 0.3f;
				mFlickInterpreter.curlEnabled = article.levels[lCurrentBallLevel].curve > 0;
			}
		}
	}
}
