using System.Collections.Generic;
using SelneRa;
using SelneRa.Gameplay;

/// <summary>
/// A player of a knock-out tournament: the group it plays in and the stage it has reached are
/// player properties, so every client in the room sees them. AssignGroup moves the player into a
/// group; every client hears it through OnAssigningGroupId once the property arrives.
/// </summary>
public class CGKOTournamentPlayer : CGTurnBasedPlayer
{
	public const string PROPKEY_GroupId = "KOGRP";
	public const string PROPKEY_CurrentStage = "KOSTG";
	public const string PROPKEY_TournamentsWon = "KOTWN";

	/// <summary>
	/// Raised on every client when the player's group is (re)assigned.
	/// </summary>
	public System.Action<CGKOTournamentPlayer> OnAssigningGroupId;

	/// <summary>
	/// Group within the current stage, from 1; 0 while unassigned.
	/// </summary>
	public int pGroupId
	{
		get { return GetProperty<int>(PROPKEY_GroupId, 0); }
		private set { SetProperty(PROPKEY_GroupId, value); }
	}

	/// <summary>
	/// The stage of the match the player was last put in; None before the first one.
	/// </summary>
	public TournamentStages pCurrentStage
	{
		get { return GetProperty<TournamentStages>(PROPKEY_CurrentStage, TournamentStages.None); }
		set { SetProperty(PROPKEY_CurrentStage, value); }
	}

	/// <summary>
	/// Tournaments this player has won in the room.
	/// </summary>
	public int pTournamentsWonInSession
	{
		get { return GetProperty<int>(PROPKEY_TournamentsWon, 0); }
		set { SetProperty(PROPKEY_TournamentsWon, value); }
	}

	public void AssignGroup(int groupId)
	{
		Log("Assigning group " + groupId, CGDebug.Mask.Gameplay, "CGKOTournamentPlayer");
		pGroupId = groupId;
	}

	/// <summary>
	/// Called when the playing time of the player's match is over.
	/// </summary>
	public virtual void OnMatchTimeOver()
	{
	}

	protected override void OnPropertiesUpdated(Dictionary<string, object> updatedproperties)
	{
		base.OnPropertiesUpdated(updatedproperties);

		if (updatedproperties != null && updatedproperties.ContainsKey(PROPKEY_GroupId) && pGroupId > 0 && OnAssigningGroupId != null)
		{
			OnAssigningGroupId(this);
		}
	}
}
