/*
 * Loads a player-world prefab from a bundle, places one copy under the scene's [CONTENT] object,
 * and keeps one of its PrototypePlayer children active as the current player, chosen by comparing
 * tags with the Gender constants. Init starts the load, and the completion callback gathers the
 * players, unloads the bundle and picks by the saved gender. PickPlayerWithGender then switches
 * players, inits Mannequin and PlayerModelAligner and raises OnPlayerInitialized. Until the load
 * completes mPlayers is null, so picking returns early, while SetPlayerPosition and
 * PickRandomGender have no such guard.
 */
using UnityEngine;

namespace SelneRa.SoccerHeroes.Gameplay.Avatar
{
    /// <summary>
    /// Values compared against each PrototypePlayer's tag.
    /// </summary>
    public class Gender
    {
        public const string _Male = "Male";
        public const string _Female = "Female";
    };

    public class AvatarManager : Singleton<AvatarManager>
    {
        /// <summary>
        /// Raised at the end of each pick that switches player, but not when the requested gender
        /// is already active.
        /// </summary>
        public static System.Action OnPlayerInitialized = null;

        private const string mBundlePath = "playerworld/PlayerWorld";

        private GameObject mPlayerWorld = null;

        private PrototypePlayer[] mPlayers = null;
        private PrototypePlayer mCurrentPlayer = null;
        public static PrototypePlayer pCurrentPlayer
        {
            get
            {
                return (Singleton<AvatarManager>.Instance.mCurrentPlayer);
            }
        }

        /// <summary>
        /// Returns Male whatever player is active, so the pick log always reports Male.
        /// </summary>
        public static string GetCurrentGender()
        {
            return Gender._Male;
        }

        public void Init()
        {
            ResourceManager.Load
            (
                URL: mBundlePath,
                onEventCallback: new System.Action<ResourceEvent, string, object, object>(OnPlayerWorldBundleLoad),
                type: ResourceManager.ResourceType.Object
            );
        }

        public void PickPlayerWithGender(bool isMale, bool usePreviousTransforms = false)
        {
            if (mPlayers == null)
                return;

            string gender = isMale ? Gender._Male : Gender._Female;

            // Check if gender is already chosen
            if (mCurrentPlayer != null && mCurrentPlayer.tag == gender)
                return;

            // Keeps the request only when a previous player exists, since that player's position
            // and rotation are copied.
            usePreviousTransforms = usePreviousTransforms ? mCurrentPlayer != null : false;

            //Activate Character with the player's gender
            for (int i = 0; i < mPlayers.Length; i++)
            {
                // Every child with the matching tag is activated and saves the gender, and all
                // other children are deactivated. If no child matches, mCurrentPlayer keeps its
                // earlier value while every child ends inactive.
                if (mPlayers[i].tag.Equals(gender))
                {
                    if (usePreviousTransforms)
                    {
                        // mCurrentPlayer still refers to the previously active player here, until
                        // it is reassigned on the next line.
                        mPlayers[i].transform.position = mCurrentPlayer.transform.position;
                        mPlayers[i].transform.eulerAngles = mCurrentPlayer.transform.eulerAngles;
                    }

                    mCurrentPlayer = mPlayers[i];
                    mCurrentPlayer.gameObject.SetActive(true);

                    UserData.pInstance.SaveGenderType(isMale);
                }
                else
                {
                    mPlayers[i].gameObject.SetActive(false);
                }
            }

            Log("Picked player " + mCurrentPlayer.name + " for gender " + GetCurrentGender());

            Singleton<Mannequin>.Instance.Init();
            Singleton<PlayerModelAligner>.Instance.Init();

            if (usePreviousTransforms)
            {
                // Restarts the default animation on the newly shown player after its pose is
                // copied.
                mCurrentPlayer.pAnimation.Stop();
                mCurrentPlayer.pAnimation.Play();
            }

            //fire event to tell showcase the player was initialized.
            if (OnPlayerInitialized != null)
                OnPlayerInitialized();
        }

        /// <summary>
        /// Activates, moves and animates only the first child with the matching tag. It neither
        /// changes mCurrentPlayer nor hides other children, and it needs mPlayers to be loaded.
        /// </summary>
        public void SetPlayerPosition(bool isMale, Vector3 inPosition, string inAnimationName="")
        {
            string gender = isMale ? Gender._Male : Gender._Female;
            //Activate Character with the player's gender
            for (int i = 0; i < mPlayers.Length; i++)
            {
                if (mPlayers[i].tag.Equals(gender))
                {
                    mPlayers[i].gameObject.SetActive(true);
                    mPlayers[i].transform.position = inPosition;
                    mPlayers[i].pAnimation.Play(inAnimationName);
                    break;
                }
            }
        }

        void Awake()
        {
            RegisterSingleton(this);
        }

        /// <summary>
        /// On COMPLETE the world is instantiated only the first time, and later completions just
        /// repeat the pick. An ERROR only logs.
        /// </summary>
        void OnPlayerWorldBundleLoad(ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inUserData)
        {
            if (inEvent == ResourceEvent.COMPLETE)
            {
                Log("Player world loaded successfully at path : " + inURL);

                if (mPlayerWorld == null)
                {
                    mPlayerWorld = Instantiate(inObject as GameObject) as GameObject;
                    mPlayerWorld.name = "PlayerWorld";
                    // Needs a [CONTENT] object in the scene, or this line fails.
                    mPlayerWorld.transform.parent = GameObject.Find("[CONTENT]").transform;

                    // Passing true includes inactive children, so players hidden in the prefab are
                    // still found.
                    mPlayers = mPlayerWorld.GetComponentsInChildren<PrototypePlayer>(true);

                    // Unload asset bundle to free up memory
                    ResourceManager.Unload(URL: mBundlePath);
                }

                PickPlayerWithGender(UserData.pIsMale);
            }
            else if (inEvent == ResourceEvent.ERROR)
            {
                LogError("Failed to load player world at path " + inURL);
            }
        }

        /// <summary>
        /// Activates one random child across all tags, deactivates the rest, and saves whether that
        /// child is tagged Male.
        /// </summary>
        void PickRandomGender()
        {
            int randomPlayerIndex = UnityEngine.Random.Range(0, mPlayers.Length);
            for (int i = 0; i < mPlayers.Length; i++)
            {
                if (i != randomPlayerIndex)
                {
                    mPlayers[i].gameObject.SetActive(false);
                }
                else
                {
                    mCurrentPlayer = mPlayers[i];
                    mCurrentPlayer.gameObject.SetActive(true);
                }
            }

            UserData.pInstance.SaveGenderType(mCurrentPlayer.tag.Equals(Gender._Male));
        }

        /// <summary>
        /// Log and LogError discard their messages.
        /// </summary>
        void Log(string inMessage)
        {
        }

        void LogError(string inMessage)
        {
        }
    }
}
