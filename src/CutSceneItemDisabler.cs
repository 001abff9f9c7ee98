/*
 * Hides the listed objects when a cutscene starts and shows them again when it finishes, once
 * each. Each handler unsubscribes itself from its static event after its first call. OnDestroy
 * removes only the handlers that never fired, so the static events keep no reference to a
 * destroyed component.
 */
using UnityEngine;
using SelneRa.SoccerHeroes.Cutscene;

public class CutSceneItemDisabler : MonoBehaviour {
    public         GameObject[]   _ObjectsToDisable;

    private         bool            mMovieStarted       = false;
    private         bool            mMovieFinished      = false;

    private void Awake()
    {
        CutsceneManager.OnMovieStart +=  HandleCutSceneStarted;
        CutsceneManager.OnMovieFinished += HandleCutSceneFinished;
    }

    private void OnDestroy()
    {
        if (!mMovieStarted)
            CutsceneManager.OnMovieStart -= HandleCutSceneStarted;

        if (!mMovieFinished)
            CutsceneManager.OnMovieFinished -= HandleCutSceneFinished;
    }

    private void HandleCutSceneStarted( CutSceneBase cutSceneBase )
    {
        mMovieStarted = true;
        
        HandleObjectState(false);

        CutsceneManager.OnMovieStart -= HandleCutSceneStarted;
    }

    private void HandleCutSceneFinished()
    {
        mMovieFinished = true;
        
        HandleObjectState(true);

        CutsceneManager.OnMovieFinished -= HandleCutSceneFinished;
    }

    private void HandleObjectState( bool enable )
    {
        // A null array and null entries are skipped.
        if (_ObjectsToDisable != null)
        {
            for (int i = 0; i < _ObjectsToDisable.Length; ++i)
            {
                if (_ObjectsToDisable[i] != null)
                {
                    _ObjectsToDisable[i].SetActive(enable);
                }
            }
        }
    }


}
