/*
 * Match-start cutscene that fills marker slots with avatars and then hands over to the warm-up
 * cutscene. Run reads a fixed parameter layout and sets the stage and a random camera type on the
 * two animators. It spawns the local player's group, the opponent groups, and either a goalie or,
 * in multiplayer, a dummy defender, then starts a timer. When the timer runs out, Update calls
 * RunWarmUpScene, which starts the next cutscene through the manager; the manager removes this one
 * once the new prefab loads.
 */
using UnityEngine;
using System;

namespace SelneRa.SoccerHeroes.Cutscene.MatchStart
{
    public class CutsceneMatchStart : CutSceneBase
    {
        public const string             ANIM_PARAM_STAGE        = "Stages";
        public const string             ANIM_PARAM_TYPE         = "Type";

        /// <summary>
        /// Exclusive upper bound for the random camera type.
        /// </summary>
        public int          _CamTypes           = 2;
        [SerializeField]
        private Animator    mCameraController;
        [SerializeField]
        private Animator    mPlayerController;

        public GameObject   _CutSceneMaleAvatar;
        public GameObject   _CutSceneFemaleAvatar;
        public GameObject   _CutScenGoalie;
        public GameObject   _CutSceneDummyDefender;

        public Transform[]  _LocalPlayerMarker;
        public Transform[]  _Opponents1;
        public Transform[]  _Opponents2;
        public Transform[]  _Opponents3;
        public Transform    _Goalie;
        public Transform    _Dummy;

        public float        _AnimDuration = 6;

        private float       mAnimTimer = 0;
        private int         mStage;

        private int         mPlayersCount;

        private OutfitData  mLocalPlayer;
        private OutfitData[]  mOpponentsOutfits;

        public OutfitData pLocalPlayerOutfit { get { return mLocalPlayer; } }
        public OutfitData[] pOpponenetOutfits { get { return mOpponentsOutfits; } }

        /// <summary>
        /// Parameters: 0 stage (int), 1 local outfit, 2 opponent outfit array, 3 goalie outfit, 4
        /// player count (int), 5 multiplayer flag (bool); the casts throw if a value has another
        /// type.
        /// </summary>
        public override void Run(params object [] parameters)
        {
            mStage = (int)parameters[0];
            int camType = UnityEngine.Random.Range(0, _CamTypes);

            bool isMultiPlayer = (bool)parameters[5];

            mPlayerController.SetInteger(ANIM_PARAM_STAGE, mStage);
            mCameraController.SetInteger(ANIM_PARAM_TYPE, camType);
            mCameraController.SetInteger(ANIM_PARAM_STAGE, mStage);

            mLocalPlayer = parameters[1] as OutfitData;

            // Passing Length - 1 makes every marker but the last a defender, and the last one
            // wears the outfit.
            InitializePlayers(_LocalPlayerMarker, mLocalPlayer, _LocalPlayerMarker.Length - 1);
            mOpponentsOutfits = parameters[2] as OutfitData[];
            if(!isMultiPlayer)
            {
                if (mOpponentsOutfits != null && mOpponentsOutfits.Length > 0)
                {
                    if (mOpponentsOutfits[0] != null)
                    {
                        // Resolved outfits are written back into the array that was passed in, so
                        // the caller's array changes and the warm-up scene receives the resolved
                        // outfits.
                        mOpponentsOutfits[0] = CatalogueManager.GetResolveOutfit(mOpponentsOutfits[0]);
                        InitializePlayers(_Opponents1, mOpponentsOutfits[0], _Opponents1.Length - 1);
                        // Without three non-null outfits, groups 2 and 3 become all defenders,
                        // taking their gender from opponent 0.
                        if (mOpponentsOutfits.Length < 3 || mOpponentsOutfits[1] == null || mOpponentsOutfits[2] == null)
                        {
                            InitializePlayers(_Opponents2, mOpponentsOutfits[0], _Opponents2.Length);
                            InitializePlayers(_Opponents3, mOpponentsOutfits[0], _Opponents3.Length);
                        }
                        else
                        {
                            mOpponentsOutfits[1] = CatalogueManager.GetResolveOutfit(mOpponentsOutfits[1]);
                            InitializePlayers(_Opponents2, mOpponentsOutfits[1], _Opponents2.Length - 1);
                            mOpponentsOutfits[2] = CatalogueManager.GetResolveOutfit(mOpponentsOutfits[2]);
                            InitializePlayers(_Opponents3, mOpponentsOutfits[2], _Opponents3.Length - 1);
                        }
                    }
                }
                else
                {
                    // With no opponent outfits, groups 1 and 2 become defenders with the local
                    // player's gender, and group 3 is not filled.
                    InitializePlayers(_Opponents1, null, _Opponents1.Length);
                    InitializePlayers(_Opponents2, null, _Opponents2.Length);
                }
            }

            if (!isMultiPlayer)
            {
                CutSceneAvatar goalie = Utilities.Instantiate<CutSceneAvatar>(_CutScenGoalie, "Goalie", _Goalie);
                goalie._IsDefender = true;
                goalie.Initialize(parameters[3] as OutfitData);
            }
            else
            {
                // Multiplayer shows a dummy defender placed at _Dummy instead of a goalie.
                Animation dummy = Utilities.AddChild(_Dummy, _CutSceneDummyDefender).GetComponent<Animation>();

                if(dummy != null)
                {
                    dummy.gameObject.SetActive(true);
                    dummy.Play("DefenderDummy_Placement");
                }
            }

            mPlayersCount = (int)parameters[4];

            // Arms the countdown that Update uses to start the warm-up scene.
            mAnimTimer = _AnimDuration;
        }

        void Update()
        {
            if (mAnimTimer > 0)
            {
                mAnimTimer -= Time.deltaTime;

                // Fires once: RunWarmUpScene zeroes the timer, so the outer check stays false
                // afterwards.
                if (mAnimTimer <= 0)
                {
                    RunWarmUpScene();
                }
            }
        }

        void InitializePlayers(Transform[] markers, OutfitData outfit, int defendersCount)
        {
            for (int i = 0; i < markers.Length; ++i)
            {
                // A null outfit takes the local player's gender, so mLocalPlayer must be set
                // before any call.
                string gender = outfit == null ? mLocalPlayer._Gender : outfit._Gender;

                CutSceneAvatar avatar = (gender == "Male") ? Utilities.Instantiate<CutSceneAvatar>(_CutSceneMaleAvatar, markers[i].name, markers[i])
                                                          : Utilities.Instantiate<CutSceneAvatar>(_CutSceneFemaleAvatar, markers[i].name, markers[i]);


                // The first defendersCount markers become defenders. Example with 3 markers and a
                // count of 2: markers 0 and 1 are defenders, and marker 2 gets the outfit.
                avatar._IsDefender = defendersCount > 0;
                if (avatar._IsDefender)
                {
                    OutfitData defaultDefenderOutfit = new OutfitData();
                    defaultDefenderOutfit.hair = CatalogueManager.GetDefaultArticleByType(ArticleType.Hair) as Hair;
                    // The default hair is re-resolved for this avatar's gender before it is
                    // loaded.
                    defaultDefenderOutfit.hair = CatalogueManager.GetResolvedArticle(ArticleType.Hair, defaultDefenderOutfit.hair.ID, gender) as Hair;

                    avatar.Initialize(defaultDefenderOutfit); //Defender has no outfit, so only face or hair is valid.
                }
                else
                    avatar.Initialize(outfit);

                defendersCount--;

                avatar.PlayWalkAnim();

				// The ball is hidden on every avatar spawned here, after Initialize.
				avatar.ballRenderer.enabled = false;
            }
        }

        public void RunWarmUpScene()
        {
            // Zeroed so that a direct call also stops Update from starting the scene again.
            mAnimTimer = 0;

            // The goalie outfit slot is passed as null.
            CutsceneManager.StartMovie("cutscenes/PfPlayer_Warmup", null, mStage, mLocalPlayer, mOpponentsOutfits, null, mPlayersCount);
        }

    }
}
