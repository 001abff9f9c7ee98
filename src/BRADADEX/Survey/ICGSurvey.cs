/*
 * Interface for a survey placement: set it up, show it, and react to state changes from the survey
 * manager. Callback properties report a reward, the wall being shown, the survey being hidden, or
 * a failure.
 */
using System;
using UnityEngine;

namespace BRADADEX.Survey {
    public interface ICGSurvey {
        void Init();
        void ShowSurvey();
        void HandleSurveyState(System.Object inSender, CGSurveyManager.SurveyState surveyState);
        void InitPlacement();
        Action<TRReward> pOnSurveyRewarded { get; set; }
        Action pOnSurveyWallShown { get; set; }
        Action pOnSurveyHidden { get; set; }
        Action pOnSurveyFailed { get; set; }
        bool IsSurveyPlacementAvailable { get; }
    }
}
