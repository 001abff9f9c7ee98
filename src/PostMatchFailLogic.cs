/*
 * Drives the state shown after a lost single-player match. Init shows the fail panel, hides the
 * HUD and plays a losing voice line, and DeInit hides the panel again. The panel's static
 * try-again event, hooked in OnAwake, saves user data, restarts from round 0 with the stage intro
 * flag set, and returns to the single-player state.
 */
using UnityEngine;

using SelneRa;

using Avatar = SelneRa.SoccerHeroes.Gameplay.Avatar;

public class PostMatchFailLogic : StateBase
{
	public PostMatchFailPanel postMatchFailPanel;
	public OutOfKicksPanel outOfKickPanel;
	public Hud _Hud;

    protected override void OnAwake()
    {
        PostMatchFailPanel.OnTryAgainPressed += HandleOnTryAgainPressed;
    }

    void HandleOnTryAgainPressed()
    {
        UserData.Save();

        StageManager.shouldIntroduceStage = true;
        StageManager.pCurrentRound = 0;

        if (postMatchFailPanel != null && postMatchFailPanel.isShown)
        {
            postMatchFailPanel.Hide(true);
        }
        fsm.ChangeState(States.SinglePlayer);
    }

  void ExitMatch()
  {
      fsm.ChangeState(States.Home);
  }

  protected override void Init()
  {
        postMatchFailPanel.Show(true);
        Debug.LogError("..1...");
        if (_Hud != null)
        {
            _Hud.Hide(true);
        }

        AudioController.PlayVO(Sounds.MatchLoseVOs);
    }

    protected override void DeInit()
    {
        Avatar.AvatarManager.pCurrentPlayer.ShowBlobShadow(false);
        if (postMatchFailPanel != null && postMatchFailPanel.isShown)
        {
            postMatchFailPanel.Hide(true);
        }
    }
}
