/*
 * Loads cutscene prefabs by URL through the resource manager and runs at most one at a time,
 * through a component instance that is found or created on first use. StartMovie queues the load
 * with its parent and parameters. When loading completes, the previous cutscene is removed and the
 * new one is instantiated, parented, run and announced through the static OnMovieStart event.
 * StopMovie deletes the current cutscene, raises OnMovieFinished and cancels a pending load, since
 * completion only instantiates while the loading flag is still set.
 */
using UnityEngine;
using System;
using System.IO;

namespace SelneRa.SoccerHeroes.Cutscene {
    public class CutsceneManager : MonoBehaviour {
        public static Action OnMovieFinished = null;
        public static Action<CutSceneBase> OnMovieStart = null;

        private static CutsceneManager mInstance;

        private static bool 				mIsLoadingMovie = false;

        private CutSceneBase mCurrentCutscene = null;

        private bool mIsMovieAlive = false;

        public static bool IsMovieAlive
        {
            // True from a successful load until the cutscene is stopped.
            get { return pInstance.mIsMovieAlive; }
        }

        public static T GetCurrentMovie<T>() where T : CutSceneBase
        {
            // The cast throws if the running cutscene is not of type T; with none running, null is
            // returned.
            return pInstance.mCurrentCutscene != null ? (T)pInstance.mCurrentCutscene : (T)null;
        }

        public static void StartMovie(string movieUrl, GameObject parent = null, params object[] parameters)
        {
            // Moves the player model aligner to a fixed distant position before loading starts.
            PlayerModelAligner.Instance.transform.position = new Vector3(1000, 1000, 100);

            pInstance.ImplStartMovie(movieUrl, parent, parameters);
        }

        public static void StopMovie()
        {
	        mIsLoadingMovie = false;
	        pInstance.ImplStopMovie();
        }

        private void ImplStartMovie(string movieUrl, GameObject parent, params object[] parameters)
        {
            Log(string.Format("Loading Movie Prefab, {0}", (movieUrl)));

            // Unpacked by index in OnLoadingMovie: index 0 is the parent and index 1 the parameter
            // array.
            object[] data = new object[]
			{
				parent, 
				parameters
			};

            mIsLoadingMovie = true;

            ResourceManager.Load(movieUrl, pInstance.OnLoadingMovie, ResourceManager.ResourceType.Object, data, true, false);
        }

        private void ImplStopMovie(bool silent = false)
        {
	        if (mCurrentCutscene != null)
	        {
		        mCurrentCutscene.Delete();

                mIsMovieAlive = false;

		        // When the "EnableCutscene" setting is false, the finish event fires below
		        // instead, even when no cutscene was running, so it fires at most once per call.
		        if(GameDataConfig.GetBool("EnableCutscene", false) && OnMovieFinished != null)
		        {
			        OnMovieFinished();
		        }
	        }
            else if (!silent)
                LogError("Ignoring stop, no movies running");

            if (!GameDataConfig.GetBool("EnableCutscene", false) && OnMovieFinished != null)
            {
                OnMovieFinished();
            }
        }

        private static CutsceneManager pInstance
        {
            get {
                // The found or created instance is cached; a new GameObject is made only when none
                // exists in the scene.
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<CutsceneManager>();

                    if (mInstance == null)
                    {
                        var go = new GameObject ("CutSceneManager");
                        mInstance = go.AddComponent<CutsceneManager> ();
                    }
                }      
                
                return mInstance;
            }
        }
        private static void Log(string message, CGDebug.Mask mask = CGDebug.Mask.None) {
        }
        private static void LogError(string message, CGDebug.Mask mask = CGDebug.Mask.None) {
        }

        private void OnLoadingMovie(ResourceEvent inEvent, string inURL, object inObject, object inUserdata)
        {
	        switch (inEvent)
	        {
		        case ResourceEvent.COMPLETE:
			        {
				        if (mIsLoadingMovie)
				        {
					        // The silent stop removes the previous cutscene without logging; with
					        // the setting off, it still raises OnMovieFinished before the new
					        // cutscene starts.
					        ImplStopMovie(true);

					        GameObject movieObj = (GameObject)Instantiate(inObject as GameObject);
                            mCurrentCutscene = movieObj.GetComponent<CutSceneBase>();

                            object[] data = (object[]) inUserdata;

                            GameObject parent = data[0] != null ? (GameObject) data[0] : null;

					        if (parent != null)
						    {
							    mCurrentCutscene.ParentTo(parent.transform);
						    }

					        Log(string.Format("{0} loaded movie successfully", inURL));

                            object[] parameters = (object[])data[1];

					        // Run happens before the alive flag, the start event and the
					        // transition panel, so listeners see a cutscene that is already
					        // running.
					        mCurrentCutscene.Run(parameters);

					        AudioController.StopCategory("MainMenu");

                            mIsMovieAlive = true;

					        if (OnMovieStart != null)
						    {
						        OnMovieStart(mCurrentCutscene);
						    }

					        GuiManager.HideTransitionPanel(0.3f);
                        }

                        // The reset and the unload run even when a stop cancelled the load and
                        // nothing was instantiated.
                        mIsLoadingMovie = false;

                        ResourceManager.Unload(inURL);

			            break;
			        }

		        case ResourceEvent.ERROR:
                    // The transition panel is hidden before the exception is thrown, because the
                    // throw ends the callback.
                    GuiManager.HideTransitionPanel();
                    throw new FileNotFoundException(string.Format("FATAL ERROR!!! Failed to load the Cutscene data, {0}", inURL));
	        }
        }
    }
}
