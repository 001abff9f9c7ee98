using SelneRa.Gameplay;

/// <summary>
/// Player statuses the tournament player compares against: FINISHED is the status from which a
/// player has done the match's set-up and plays (shots it completes count), and beyond which its
/// match is over.
/// </summary>
public static class PlayerStatus
{
	public const Player.Status FINISHED = Player.Status.StartedPlaying;
}
