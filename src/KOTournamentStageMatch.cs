/*
 * Runs one knockout tournament stage match inside a Photon room. The master generates the match
 * data, publishes it as JSON in a room property and applies it locally, while every other client
 * waits for that key and then applies the same data. Once players are ready, the master runs bot
 * readiness timers and draws backup random winners, and a synchronous match counts down a timer
 * that triggers time-over handling. A tie starts extra-time rounds up to the arena's limit,
 * settled first by goals scored and then by the stored random picks. Medal counts for bots and
 * players are adjusted by stage when the match ends or aborts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SelneRa.Gameplay.KOTournament;
using ExitGames.Client.Photon;
using BRADADEX.WebService;
using System.Linq;

public class KOTournamentStageMatch : CGKOTournamentStageMatch
{
	/// <summary>
	/// Room property key prefixes, each suffixed with stage and group id, so for stage Final in
	/// group 2 the first becomes "RndWnrFinal2". They hold the first, second and third random
	/// picks, which IdentifyWinner tries in that order.
	/// </summary>
	public const string		PropKeyRandomWinnerUserId 		= "RndWnr";
	public const string		PropKeyRandomWinnerUserIdII 	= "RndWnrII";
	public const string		PropKeyRandomWinnerUserIdIII 	= "RndWnrIII";
	/// <summary>
	/// Raised after each completed shot with the score table rebuilt in descending score order.
	/// </summary>
	public Action<Dictionary<KOTournamentPlayer, int>> OnLeadingPlayerScoreChange;


    const      string   LogIdentity                  = "[KOTournamentStageMatch] -";

    protected  float    mDefaultMatchDuration;
    protected  float    mExtraTimeDuration;
    float      			mCountdownDuration;
    /// <summary>
    /// Seconds left in the current round. It is counted down only while a synchronous match is
    /// Started, and it is clamped to zero when time runs out.
    /// </summary>
    protected  double   mRemainingTime;
    bool       			mIsPlayingExtraTime;
    /// <summary>
    /// Extra-time rounds played so far. Once it equals the arena's maximum, a tie is settled by
    /// goals and random picks instead of another round.
    /// </summary>
    int        			mExtraTimeRoundCount;
    /// <summary>
    /// Seconds until the master marks bots ready to play (this one) and count-down done (the next
    /// one). Both are reset to the arena countdown time whenever players become ready for a round.
    /// </summary>
    float      			mBotPowerupSelectionCountdown;
    float      			mBotFinalCountdown;   
    MatchData   		mTempMatch;

	public Action OnMatchTimeOver;

	MultiplayerMatch 				mMultiplayerMatchData = new MultiplayerMatch();
	/// <summary>
	/// Bots are kept apart from the other players so the master can advance their statuses on its
	/// own timers.
	/// </summary>
	List<KOTournamentBotPlayer>  	mBotPlayers = new List<KOTournamentBotPlayer>();
	/// <summary>
	/// Score for each player, filled in OnMatchStart.
	/// </summary>
	public Dictionary<KOTournamentPlayer, int> _PlayerScores = new Dictionary<KOTournamentPlayer, int>();

    public float    pCurrentMatchCountDownDuration { get { return mCountdownDuration; } }

	/// <summary>
	/// Only the tied players take part in an extra-time round, so their count replaces the arena's
	/// players per match.
	/// </summary>
	protected override int MaxPlayersCount
	{
		get { return mScoreTiedPlayers != null && mScoreTiedPlayers.Count > 0 ? mScoreTiedPlayers.Count : mArena._PlayersPerMatch; }
	}

	//////////////////////////////////////////////////// Public Methods /////////////////////////////////////////////////	

	public override void Init( params object[] initParams )
	{
		base.Init( initParams );

		// initParams[0] must be the arena settings. Its match type selects synchronous play for
		// real-time multiplayer and turn-based play for every other type.
		mArena = ( CGMatchArenaSettings.CGMatchAreana )initParams[ 0 ];

		SetGameMode( mArena._MatchType == MatchData.Type.RealTimeMultiplayer ? SelneRa.Gameplay.CGMatch.GameMode.Synchronous : SelneRa.Gameplay.CGMatch.GameMode.TurnBased );

		mDefaultMatchDuration 	= mArena._PlayDuration;
        mCountdownDuration      = mArena._CountDownTime;
        mExtraTimeDuration    	= mArena._ExtraTimeOnMatchTie;

        var hastable = PhotonNetwork.room.CustomProperties;

		// Room key unique to the stage and group, for example "Final2md" for stage Final in group
		// 2.
		string matchDataKey = pStage.ToString() + pGroupId + "md";
    
        mMultiplayerMatchData.Init( mArena._MatchType );
		if ( SelneRa.Networking.CGMultiplayerManager.pIsMaster )
		{	// Init match data for master.
			// The master generates the data with a separate MultiplayerMatch, stores it as JSON in
			// the room and then applies it locally, so all clients end up with the same data.
			var multiPlayerMatchData = new MultiplayerMatch();
			multiPlayerMatchData.Init( mArena._MatchType );

			MultiplayerMatchData matchData = null;
			if ( pGameMode != SelneRa.Gameplay.CGMatch.GameMode.TurnBased )
			{ matchData = multiPlayerMatchData.GenerateRandomMatchData( mArena._Id ); }
			else
			{ matchData = multiPlayerMatchData.GenerateRandomTurnbasedMatch( mArena._Id ); }

			SelneRa.Networking.CGMultiplayerManager.SetRoomProperty( matchDataKey, JsonUtility.ToJson( matchData ) );

			SetMatchData( matchData );
		}
		else
		{	// For slaves, wait untill match data is sent by master.
			CoroutineManager.Instance.StartCGCoroutine( WaitTillMatchDataKeyAndDoSetup( matchDataKey ) );
		}
	}

	/// <summary>
	/// Polls every frame until the master's property appears, then parses and applies it. If there
	/// is no room or property table at the start, nothing is set up, and an empty value is ignored.
	/// </summary>
	IEnumerator WaitTillMatchDataKeyAndDoSetup( string matchDataKey )
	{
		if ( PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties != null )
		{
			yield return new WaitUntil( () => { return PhotonNetwork.room.CustomProperties.ContainsKey( matchDataKey ); } );

			string matchData = SelneRa.Networking.CGMultiplayerManager.GetRoomProperty<string>( matchDataKey, string.Empty );
			if ( !string.IsNullOrEmpty( matchData ) ) { SetupMatchDataFor( matchData ); }
		}
	}

	void HandleOnShotCompleted(KOTournamentPlayer inPlayer, int inScore)
	{
		// Stores the player's current Score rather than the score passed in, and only for players
		// registered in OnMatchStart.
		if (_PlayerScores.ContainsKey(inPlayer))
		{
			_PlayerScores[inPlayer] = inPlayer.Score;
		}

		// The table is rebuilt by inserting the highest score first. OrderByDescending is stable,
		// so equal scores keep their earlier relative order.
		_PlayerScores = _PlayerScores
			.OrderByDescending(s => s.Key.Score)
			.ToDictionary(p => p.Key, p => p.Value);

		if( OnLeadingPlayerScoreChange != null )
		{
			OnLeadingPlayerScoreChange(_PlayerScores);
		}
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();

		if( SelneRa.Networking.CGMultiplayerManager.pIsMaster )
		{
            // On the master, bot readiness follows two timers. When the first expires during
            // BeginningMatch, every bot is marked ready to play; when the second expires during
            // PlayersReadyToPlay, every bot is marked count-down done. The > 0 check makes each
            // timer fire once per round.
            if ( mStatus == SelneRa.Gameplay.CGMatch.Status.BeginningMatch )
            {
                if ( mBotPowerupSelectionCountdown > 0 )
                {
                    mBotPowerupSelectionCountdown -= Time.deltaTime;
                    if ( mBotPowerupSelectionCountdown <= 0 )
                    {
                        mBotPlayers.ForEach( ( bot ) => { SetStatusReadyToPlay( bot ); } );
                    }
                }
            }
            else if ( mStatus == SelneRa.Gameplay.CGMatch.Status.PlayersReadyToPlay )
            {
                if ( mBotFinalCountdown > 0 )
                {
                    mBotFinalCountdown -= Time.deltaTime;
                    if ( mBotFinalCountdown <= 0 )
                    {
						mBotPlayers.ForEach( ( bot ) => { SetStatusCountDownDone( bot ); } );
                    }
                }
            }
		}

        if ( mStatus == SelneRa.Gameplay.CGMatch.Status.Started && ( int )pGameMode == ( int )GameMode.Synchronous )
        {
            // While offline with a single player, the recorded start time moves forward by each
            // frame's delta.
            if ( !SelneRa.ConnectivityMonitor.pIsInternetAvailable && mPlayers.Count == 1 )
			{
				mMatchStartedTime += Time.deltaTime;
			}

			if ( mRemainingTime > 0 )
			{
				// The remaining time is recomputed from the base duration and elapsed time rather
				// than decremented. After it hits zero, the outer check fails, so OnTimeOver runs
				// only once.
				mRemainingTime = mMatchDuration - mMatchElapsedTime;
				if ( mRemainingTime <= 0 )
				{
					mRemainingTime = 0;
					OnTimeOver();
				}
			}
		}
	}

	public override void AddPlayersToMatch<T>( T inPlayer )
	{
		base.AddPlayersToMatch<T>( inPlayer );

		if ( inPlayer.IsBot )
		{
			var botPlayer = inPlayer as KOTournamentBotPlayer;
			mBotPlayers.Add( botPlayer );
		}
	}

    protected override void OnPlayersReadyForMatch()
    {
        base.OnPlayersReadyForMatch();

        // A start time other than -1 means a round has already been played, so this readiness
        // begins an extra-time round that uses the extra-time duration.
        mIsPlayingExtraTime = mMatchStartedTime != -1;
        mMatchDuration = mIsPlayingExtraTime ? mExtraTimeDuration : mDefaultMatchDuration;

        mBotFinalCountdown      = mArena._CountDownTime;
        mBotPowerupSelectionCountdown = mArena._CountDownTime;
        mRemainingTime          = mMatchDuration;
        
        int botPlayerIndex = 0;
        for ( int i = 0; i < mPlayers.Count; i++ )
        {
			if( mPlayers[ i ].IsBot )
			{
				var bot = mPlayers[ i ] as KOTournamentBotPlayer;
				// Bots get the arena's play duration even during extra time.
				bot._MatchDuration = mArena._PlayDuration;
				// Only the first bot receives the list of players in the match; every later bot
				// gets an empty list.
				bot.DecideToalSuccessfulShots(botPlayerIndex == 0 ? GetPlayersInMatch<KOTournamentPlayer>() : new List<KOTournamentPlayer>());
				botPlayerIndex++;
			}
		}

        EnterGamePlay();

		if( SelneRa.Networking.CGMultiplayerManager.pIsMaster )
		{
			// The master draws the random picks in advance, so a later tie can be settled from
			// room properties on every client.
			DecideRandomWinner( mPlayers );
		}
    }

	public override void OnPlayersReadyToPlay()
    {
		base.OnPlayersReadyToPlay();

		if ( SelneRa.Networking.CGMultiplayerManager.pIsMaster )
		{
			for( int i = 0; i < mPlayers.Count; i++ )
			{
				if( mPlayers[ i ].IsBot )
				{
					var bot = mPlayers[ i ] as KOTournamentBotPlayer;
					bot.StopChatMessages();
				}
			}
		}
	}

	protected override void OnMatchStart()
	{
		base.OnMatchStart();

		// The ContainsKey guard stops a player from being added, or subscribed to, twice if
		// OnMatchStart runs again.
		mPlayers.ForEach( ( p ) => {
			var player = ( p as KOTournamentPlayer );
			if ( !_PlayerScores.ContainsKey( player ) )
			{
				_PlayerScores.Add( player, 0 );
				player.OnShotCompleted += HandleOnShotCompleted;
			}
		});
	}

	protected virtual void UpdatePlayerMedals( SelneRa.Gameplay.Player winner )
	{
		// With no winner, the only change is that each bot's cached medals are set to its current
		// medals.
		if( winner == null )
		{
			for( int i = 0; i < mPlayers.Count; i++ )
			{
				KOTournamentBotPlayer bot = mPlayers[ i ] as KOTournamentBotPlayer;
				if( bot )
				{
					bot.CachedMedals = bot.CurrentMedal;
				}
			}

			return;
		}
		else
		{
			// Games with friends change no medals.
			if( KOTournamentManager.CurrentGameType != GameType.WithFriends )
			{
				int medalEarnedOnWinning = 0;
				int medalsDeductOnLosing = 0;

				if( GSConfiguration.mCatalog != null && GSConfiguration.mCatalog.pvpMedals != null )
				{
					// Catalog entries are keyed by the current stage plus one. A missing catalog
					// or entry leaves both amounts at zero.
					int key = ( int )StageManager.currentStage + 1;
					if( GSConfiguration.mCatalog.pvpMedals.ContainsKey( key ) )
					{
						var medals = GSConfiguration.mCatalog.pvpMedals[ key ];
						medalEarnedOnWinning = medals.victoryMedals;
						medalsDeductOnLosing = medals.loseMedals;
					}
				}

				for( int i = 0; i < mPlayers.Count; i++ )
				{
					if( mPlayers[ i ].IsBot )
					{
						// Only the master changes bot records.
						if( SelneRa.Networking.CGMultiplayerManager.pIsMaster )
						{
							KOTournamentBotPlayer bot = mPlayers[ i ] as KOTournamentBotPlayer;
							if( winner != null )
							{
								if( winner.UserID == bot.UserID )
								{
									// A win adds medals and stats only in the Final stage; a win
									// in an earlier stage changes nothing.
									if( pStage == TournamentStages.Final )
									{
										bot.TotalMatches++;
										bot.TotalMatchesWon++;
										bot.WinningStreak++;

										bot.TotalMedalsEarned += medalEarnedOnWinning;
										bot.CurrentMedal += medalEarnedOnWinning;
										// A negative cached value is replaced by the current
										// count, which has already been increased.
										bot.CachedMedals = bot.CachedMedals >= 0 ? bot.CachedMedals + medalEarnedOnWinning : bot.CurrentMedal;
									}				
								}
								else
								{							
									bot.TotalMatches++;
									// The loss is clamped at zero; for example, 5 medals with a
									// deduction of 8 gives 0.
									int tempMedal = bot.CurrentMedal - medalsDeductOnLosing;
									bot.CachedMedals = bot.CurrentMedal = ( tempMedal < 0 ? 0 : tempMedal );
									bot.WinningStreak = 0;
								}
							}
						}
					}
					else
					{
						var player = mPlayers[ i ] as KOTournamentPlayer;
						if( winner.UserID == player.UserID )
						{
							if( pStage == TournamentStages.Final )
							{
								// Only the local player's own CurrentMedal changes and records an
								// event. The cached value is updated on every client's copy, using
								// current plus earnings when the cached value is negative.
								if( winner.IsLocal )
								{
									player.CurrentMedal += medalEarnedOnWinning; 
									CGMatchEvents.RecordMedalsEarnedEvent( medalEarnedOnWinning );
								}
								player.CachedMedals = player.CachedMedals >= 0 ? player.CachedMedals + medalEarnedOnWinning : player.CurrentMedal + medalEarnedOnWinning;
							}							
						}
						else
						{
							int tempMedal = player.CurrentMedal - medalsDeductOnLosing;
							tempMedal = tempMedal < 0 ? 0 : tempMedal;
							if( player.IsLocal )
							{
								player.CurrentMedal = tempMedal;
								CGMatchEvents.RecordMedalsEarnedEvent( -medalsDeductOnLosing );
							}
							player.CachedMedals = tempMedal;
						}
					}
				}
			}
		}
	}

	protected override void OnMatchEnded()
	{
		SelneRa.Gameplay.Player winner = GetWinner();
		// Medals are updated only when there is a winner, and before the base end handling runs.
		if( winner == null )
		{
			base.OnMatchEnded();
		}
		else
		{
			UpdatePlayerMedals( winner );
			base.OnMatchEnded();
		}		
	}

	protected override void OnMatchAborted( SelneRa.Gameplay.Player playerAborted )
	{
		// This runs even without a winner, in which case it only syncs the bots' cached medals.
		UpdatePlayerMedals( GetWinner() );
		base.OnMatchAborted( playerAborted );
	}

	public override void OnPlayersCountDownDone()
	{
		base.OnPlayersCountDownDone();
		Log( "Both players count down done >> " + pStage + "\t" + pGroupId );
		StartMatch();
	}

	void SetMatchData( MultiplayerMatchData data )
	{
		mMultiplayerMatchData.SetMatchData( data );
	}

	public MatchData GetMatchDataToSetup()
	{
		// Real-time and turn-based multiplayer use the generated data, target shooting uses the
		// match given to SetCustomMatch, and any other type falls back to tutorial match data.
		if( mArena._MatchType == MatchData.Type.RealTimeMultiplayer ||
			mArena._MatchType == MatchData.Type.TurnBasedMultiplayer )
		{
			return mMultiplayerMatchData.GetMatchDataToSetup();
		}
		else if( mArena._MatchType == MatchData.Type.TurnbasedTargetShooting )
		{
			return mTempMatch;
		}

		return SHBasicsTutorialFlowManager.GetFTUEMatchData();
	}

	public MultiplayerMatchData GetGeneratedMatchData() { return mMultiplayerMatchData.GetGeneratedMatchData(); }

	public void SetCustomMatch( MatchData match )
	{
		mTempMatch = match;
		StageManager.SetCustomMatchData( match );
	}

	void SetupMatchDataFor( string matchDataJson )
	{
		MultiplayerMatchData data = JsonUtility.FromJson<MultiplayerMatchData>( matchDataJson );
		SetMatchData( data );
	}

	// Returns the time to play in seconds
	public float GetMatchDuration() { return mMatchDuration; }
	// Returns the remaining time in seconds
	public double GetRemainingTime() { return mRemainingTime; } 
	public void SetRemainingTime( float value )
	{
		// Only turn-based multiplayer matches take an outside value; every other type ignores it.
		if( mArena._MatchType == MatchData.Type.TurnBasedMultiplayer )
			mRemainingTime = value;
	}

	/// <summary>
	/// Returns the time to play in seconds
	/// </summary>
	/// <returns>The duration.</returns>
	public float GetDuration() 
	{
		// Unlike GetMatchDuration, this stays the default duration during extra time.
		return mDefaultMatchDuration; 
	}


	protected void OnTimeOver()
    {
		// During extra time, only the tied players are notified and compared.
		var players = new List<KOTournamentPlayer>( mScoreTiedPlayers.Count > 0 ? GetTiedPlayersInMatch<KOTournamentPlayer>() : GetPlayersInMatch<KOTournamentPlayer>() );

        foreach (var player in players)
        {
			player.OnMatchTimeOver();
		}

		if (OnMatchTimeOver != null)
			OnMatchTimeOver();

		// Takes the highest score among players whose AppStatus is None. It starts at 0, so if no
		// player qualifies, or every player scored 0, the highest score is 0.
		var highestScore = 0;
		foreach (var player in players)
		{
			if (player.pAppStatus != SelneRa.Gameplay.Player.AppStatus.None)
				continue;

			if (player.Score > highestScore)
			{
				highestScore = player.Score;
			}
		}

		// The tie test counts every listed player at that score, whatever their AppStatus. Scores
		// 3, 3, 1 count as a tie and start no result processing here; scores 3, 2 do start it.
		var hasTiedPlayers = players.FindAll(x => x.Score == highestScore).Count > 1;

		if (!hasTiedPlayers) 
			CoroutineManager.Instance.StartCGCoroutine (WaitAndProcessMatchResults ());
    }

	IEnumerator WaitAndProcessMatchResults()
	{
		var wait = new WaitForSeconds (0.5f);
		var playersRef = ( mScoreTiedPlayers.Count == 0 ? mPlayers : mScoreTiedPlayers );
		var localPlayer = playersRef.Find( ( p ) => p.IsLocal );
		// Polls every half second until the match has ended, or until a local player exists with
		// AppStatus None while at least one player has an AppStatus above None.
		while (mStatus != SelneRa.Gameplay.CGMatch.Status.Ended && ( localPlayer == null || localPlayer.pAppStatus != SelneRa.Gameplay.Player.AppStatus.None || playersRef.Find( ( p ) => p.pAppStatus > SelneRa.Gameplay.Player.AppStatus.None ) == null ))
		{
			yield return wait;
		}

		yield return new WaitForSeconds(3f);

        // After a further three seconds, a match that is still Started picks a winner when more
        // than one player is involved, and is then marked Ended.
        if (mStatus == SelneRa.Gameplay.CGMatch.Status.Started)
        {
			if( playersRef.Count > 1 )
			{
	            IdentifyWinner(false);
			}
            SetStatus(SelneRa.Gameplay.CGMatch.Status.Ended);
		}
	}

	public bool IsPlayingUnderExtraTime()
    {
        return mIsPlayingExtraTime;
    }

    public int GetRewardAmount()
    {
		return mArena._WinnerAmount;
    }

	public int GetBetAmount()
	{
		return mArena._BetAmount;
	}

	public int GetStage()
	{
		return mArena._Id;
	}
	
	protected override void IdentifyWinner( bool isMatchAborted )
	{
		base.IdentifyWinner( isMatchAborted );

		// Turn-based matches stop after the base class logic.
		if( pGameMode == SelneRa.Gameplay.CGMatch.GameMode.TurnBased )
		{
			return;
		}

		Log( "Identify winner" + isMatchAborted + "\t" + mScoreTiedPlayers.Count );
		
		// If score tied, identify the winner or decide the winner if still tied
		bool isSpecialCaseMatchTied = mScoreTiedPlayers != null && mScoreTiedPlayers.Count > 0 && mScoreTiedPlayers.Find( ( x ) => { return mScoreTiedPlayers[ 0 ].Score != x.Score; } ) == null;

		Log( "Is special cas match tied" + isSpecialCaseMatchTied );
		if ( isSpecialCaseMatchTied && !isMatchAborted )
		{
			var players = GetPlayersInMatch<KOTournamentPlayer>();
			var tiedPlayers = GetTiedPlayersInMatch<KOTournamentPlayer>();
			// Finds a tied player whose IsBot is not true, so a null result means every tied
			// player is a bot.
			var tiedBotPlayer = tiedPlayers.Find( p => p.IsBot != true );

			Log( "Is only bot player tied" + ( tiedBotPlayer == null ) );

			// With two players in the match and only bots tied, the winner is the first random
			// pick stored in the room.
			if( players.Count == 2 && tiedBotPlayer == null )
			{        
				SetWinner( tiedPlayers.Find( ( player ) => player.UserID == SelneRa.Networking.CGMultiplayerManager.GetRoomProperty<string>( PropKeyRandomWinnerUserId + pStage + pGroupId, string.Empty ) ) );
			}
			else if ( mExtraTimeRoundCount == mArena._MaxExtraTimeAllowed )
			{
				// After the last allowed extra-time round, the most goals wins. If goals are also
				// tied, the three random picks are tried in order, and any pick that is not among
				// the tied players is skipped.
				int highestGoalsScored = tiedPlayers.Max(player => player.GoalsScored);
				var winners = tiedPlayers.FindAll( ( player ) => player.GoalsScored == highestGoalsScored );

				Log( "Extra time count " + winners.Count );
				if( winners.Count == 1 )
				{
					SetWinner( tiedPlayers.Find( ( player ) => player.GoalsScored == highestGoalsScored ) );
				}				
				else
				{
					SelneRa.Gameplay.Player finalWinner = tiedPlayers.Find( ( player ) => player.UserID == SelneRa.Networking.CGMultiplayerManager.GetRoomProperty<string>( PropKeyRandomWinnerUserId + pStage + pGroupId, string.Empty ) );

					if( finalWinner == null )
					{
						finalWinner = tiedPlayers.Find( ( player ) => player.UserID == SelneRa.Networking.CGMultiplayerManager.GetRoomProperty<string>( PropKeyRandomWinnerUserIdII + pStage + pGroupId, string.Empty ) );
					}

					if( finalWinner == null )
					{
						finalWinner = tiedPlayers.Find( ( player ) => player.UserID == SelneRa.Networking.CGMultiplayerManager.GetRoomProperty<string>( PropKeyRandomWinnerUserIdIII + pStage + pGroupId, string.Empty ) );
					}

					Log( "Winner is null?" + ( finalWinner == null ) );

					SetWinner( finalWinner );
				}
			}
			else
			{
				// Otherwise another extra-time round starts. The master marks every player below
				// the top score among AppStatus None players as Exited and draws new picks from
				// the tied players only. Every client counts the round.
				if( SelneRa.Networking.CGMultiplayerManager.pIsMaster )
				{
					// Find max score and all the other player other players that are not tied.
					int highestScore = 0;
					foreach (var player in mPlayers)
					{
						if (player.pAppStatus != SelneRa.Gameplay.Player.AppStatus.None)
							continue;

						if (player.Score > highestScore)
						{
							highestScore = player.Score;
						}
					}
					var playersNotTied = mPlayers.FindAll( ( player )  => player.Score < highestScore );
					Log( "NON tied players list count" + playersNotTied.Count );

					// Update others as exited player as they are not tied.
					for( int i = 0; i < playersNotTied.Count; i++ )
					{
						Log( "Non tied player " + playersNotTied[ i ] );
						if( playersNotTied[ i ].pStatus != SelneRa.Gameplay.Player.Status.Exited )
						{
							playersNotTied[ i ].pStatus = SelneRa.Gameplay.Player.Status.Exited;
						}	
					}

					DecideRandomWinner( mScoreTiedPlayers );
				}
				mExtraTimeRoundCount++;
			}
		}
	}

	void SetStatusCountDownDone( SelneRa.Gameplay.Player player )
	{
		// Runs once the client is connected and in a room, and only moves the status forward: a
		// player already past PlayerCountDownDone keeps their status.
		CoroutineManager.Instance.StartCGCoroutine( WaitAndDoWhenConnectionIsAvailable( 0.5f, ( x ) => { if ( player.pStatus <= SelneRa.Gameplay.Player.Status.PlayerCountDownDone ) { player.pStatus = ( SelneRa.Gameplay.Player.Status )x[ 0 ]; } }, SelneRa.Gameplay.Player.Status.PlayerCountDownDone ) );
	}

	void SetStatusReadyToPlay( SelneRa.Gameplay.Player player )
	{
		// Same as above, with ReadyToPlay as the target and the upper limit.
		CoroutineManager.Instance.StartCGCoroutine( WaitAndDoWhenConnectionIsAvailable( 0.5f, ( x ) => { if ( player.pStatus <= SelneRa.Gameplay.Player.Status.ReadyToPlay ) { player.pStatus = ( SelneRa.Gameplay.Player.Status )x[ 0 ]; } }, SelneRa.Gameplay.Player.Status.ReadyToPlay ) );
	}

	/// <summary>
	/// Checks the connection every updateEvery seconds. If the connection was missing at the start,
	/// the action waits an extra half second after it returns; an existing connection runs the
	/// action at once. The parameters array is passed to the action unchanged.
	/// </summary>
	protected IEnumerator WaitAndDoWhenConnectionIsAvailable( float updateEvery, Action<object[]> function, params object[] parameters )
	{
		var wait = new WaitForSeconds( updateEvery );
		float sync_delay = ( SelneRa.Networking.CGMultiplayerManager.pIsConnected && SelneRa.Networking.CGMultiplayerManager.pIsInRoom ) ? 0 : 0.5f;
		while ( !SelneRa.Networking.CGMultiplayerManager.pIsConnected || !SelneRa.Networking.CGMultiplayerManager.pIsInRoom ) { yield return wait; }
		if( sync_delay > 0 )
		{
			yield return new WaitForSeconds( sync_delay );
		}
		if( function != null ) { function( parameters ); }
	}

	/// <summary>
	/// Stores up to three distinct user ids under this stage's and group's random winner keys. The
	/// list must not be empty. With one player, the second pick repeats the first, and a third pick
	/// is stored only for three or more players.
	/// </summary>
	void DecideRandomWinner( List<SelneRa.Gameplay.Player> playersToConsider )
	{
		// Range with ints excludes the maximum, so indices run from 0 to Count - 1.
		var randomWinnerPos = UnityEngine.Random.Range( 0, playersToConsider.Count );
		SelneRa.Networking.CGMultiplayerManager.SetRoomProperty( PropKeyRandomWinnerUserId + pStage + pGroupId, playersToConsider[ randomWinnerPos ].UserID );

		int randomSecondPos = -1;
		do
		{
			randomSecondPos = UnityEngine.Random.Range( 0, playersToConsider.Count );
		}while( playersToConsider.Count > 1 && randomSecondPos == randomWinnerPos );
		SelneRa.Networking.CGMultiplayerManager.SetRoomProperty( PropKeyRandomWinnerUserIdII + pStage + pGroupId, playersToConsider[ randomSecondPos ].UserID );

		if( playersToConsider.Count > 2 )
		{
			int randomThirdPos = -1;
			do
			{
				randomThirdPos = UnityEngine.Random.Range( 0, playersToConsider.Count );
			}while( randomThirdPos == randomWinnerPos || randomThirdPos == randomSecondPos );
			SelneRa.Networking.CGMultiplayerManager.SetRoomProperty( PropKeyRandomWinnerUserIdIII + pStage + pGroupId, playersToConsider[ randomThirdPos ].UserID );	
		}
	}

	/// <summary>
	/// Discards every message, so Log calls have no effect.
	/// </summary>
	void Log( string inLog )
    {
    }
}
