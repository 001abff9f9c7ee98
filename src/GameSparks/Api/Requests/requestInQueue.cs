/*
 * Builds typed requests that each send one fixed event, identified by its eventKey string, to the
 * server as either a plain LogEventRequest or a LogChallengeEventRequest. Every class passes the
 * request type name to the GSTypedRequest base and writes its eventKey into the inherited request
 * data in the constructor. Callers then add fields through setters, each of which returns the same
 * instance so calls can be chained. Challenge variants add a challengeInstanceId setter and
 * otherwise mirror the plain class with the same eventKey. BuildResponse wraps the raw GSObject it
 * receives in the response type named as the second generic argument.
 */
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// The first generic argument is this class itself and the second is LogChallengeEventResponse,
	/// which must agree with the type that BuildResponse creates.
	/// </summary>
	public class LogChallengeEventRequest_dailyLoginRedeem : GSTypedRequest<LogChallengeEventRequest_dailyLoginRedeem, LogChallengeEventResponse>
	{
		/// <summary>
		/// The string given to the base is the server request type. Challenge classes pass
		/// LogChallengeEventRequest and pair it with LogChallengeEventResponse, and plain classes
		/// pass LogEventRequest and pair it with LogEventResponse.
		/// </summary>
		public LogChallengeEventRequest_dailyLoginRedeem() : base("LogChallengeEventRequest")
		{
			// The eventKey is added in the constructor, so every instance carries it before any
			// setter can run, and callers never set it themselves.
			request.AddString("eventKey", "dailyLoginRedeem");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The explicit cast to GSData fails at run time if the object handed in is not a
			// GSData, and the typed response is then constructed from it.
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// The constructor does not add challengeInstanceId, so a challenge request lacks this
		/// field unless this method is called.
		/// </summary>
		public LogChallengeEventRequest_dailyLoginRedeem SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			// Returning this allows chaining, for example new
			// LogChallengeEventRequest_dailyLoginRedeem().SetChallengeInstanceId(id) yields the
			// configured request in one expression.
			return this;
		}

	}
}

namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// This is the plain counterpart of the next class and uses the same eventKey. It adds no field
	/// beyond eventKey because it defines no setters.
	/// </summary>
	public class LogEventRequest_dailySpinnerRedeem : GSTypedRequest<LogEventRequest_dailySpinnerRedeem, LogEventResponse>
	{
		public LogEventRequest_dailySpinnerRedeem() : base("LogEventRequest")
		{
			request.AddString("eventKey", "dailySpinnerRedeem");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// This uses the same cast as the other builders, but it wraps the data in
			// LogEventResponse because the request type is LogEventRequest.
			return new LogEventResponse((GSData)response);
		}
		

	}
}

namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// The challenge version of dailySpinnerRedeem differs from the plain class only in its request
	/// type, its response type, and the challengeInstanceId setter.
	/// </summary>
	public class LogChallengeEventRequest_dailySpinnerRedeem : GSTypedRequest<LogChallengeEventRequest_dailySpinnerRedeem, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_dailySpinnerRedeem() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "dailySpinnerRedeem");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_dailySpinnerRedeem SetChallengeInstanceId(string challengeInstanceId)
		{
			// The challengeInstanceId key is spelled exactly as in every other challenge class, so
			// all challenge requests name the challenge the same way.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

	}
}

namespace GameSparks.Api.Requests{
    using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// The plain dailyGachaPull event takes an optional gacha identifier but no challenge
	/// identifier.
	/// </summary>
	public class LogEventRequest_dailyGachaPull : GSTypedRequest<LogEventRequest_dailyGachaPull, LogEventResponse>
	{	
		public LogEventRequest_dailyGachaPull() : base("LogEventRequest")
		{
			request.AddString("eventKey", "dailyGachaPull");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        /// <summary>
        /// Sets the optional _gachaId attribute
        /// </summary>
        public LogEventRequest_dailyGachaPull Set_gachaId( string value )
        {
            // The method name carries an underscore, but the key written is gachaId without one,
            // and the server sees that key.
            request.AddString("gachaId", value);
            return this;
        }

	}
}

namespace GameSparks.Api.Requests{
    using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// This mirrors the plain dailyGachaPull class and adds the challenge identifier alongside
	/// gachaId.
	/// </summary>
	public class LogChallengeEventRequest_dailyGachaPull : GSTypedRequest<LogChallengeEventRequest_dailyGachaPull, LogChallengeEventResponse>
	{		
		public LogChallengeEventRequest_dailyGachaPull() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "dailyGachaPull");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
        /// <summary>
        /// The two setters write separate keys, so they can be called in either order before
        /// sending.
        /// </summary>
        public LogChallengeEventRequest_dailyGachaPull SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        /// <summary>
        /// Sets the optional _gachaId attribute
        /// </summary>
        public LogChallengeEventRequest_dailyGachaPull Set_gachaId( string value )
        {
            request.AddString("gachaId", value);
            return this;
        }
	}
}

namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// For the plain endGame event, the score is its only field besides eventKey.
	/// </summary>
	public class LogEventRequest_endGame : GSTypedRequest<LogEventRequest_endGame, LogEventResponse>
	{
		public LogEventRequest_endGame() : base("LogEventRequest")
		{
			request.AddString("eventKey", "endGame");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        /// <summary>
        /// Sets the optional _score attribute
        /// </summary>
        public LogEventRequest_endGame Set_score( long value )
        {
            // AddNumber stores the long score as a number, not as text. For example, new
            // LogEventRequest_endGame().Set_score(1200) produces eventKey endGame and score 1200.
            request.AddNumber("score", value);
            return this;
        }

	}
}

namespace GameSparks.Api.Requests{
    using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// This is the challenge form of endGame, which reports a score within a given challenge
	/// instance.
	/// </summary>
	public class LogChallengeEventRequest_endGame : GSTypedRequest<LogChallengeEventRequest_endGame, LogChallengeEventResponse>
	{		
		public LogChallengeEventRequest_endGame() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "endGame");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
        public LogChallengeEventRequest_endGame SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        /// <summary>
        /// Sets the optional _score attribute
        /// </summary>
        public LogChallengeEventRequest_endGame Set_score( long value )
        {
            // The key and the number type are the same as in the plain endGame class, so a score
            // reads the same whichever request type carries it.
            request.AddNumber("score", value);
            return this;
        }
	}
}

namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// The plain equipmentGetObserverModeCards event carries a structured currentAudibleStates
	/// value rather than a scalar.
	/// </summary>
	public class LogEventRequest_equipmentGetObserverModeCards : GSTypedRequest<LogEventRequest_equipmentGetObserverModeCards, LogEventResponse>
	{
		public LogEventRequest_equipmentGetObserverModeCards() : base("LogEventRequest")
		{
			request.AddString("eventKey", "equipmentGetObserverModeCards");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        /// <summary>
        /// Sets the optional _currentAudibleStates attribute
        /// </summary>
        public LogEventRequest_equipmentGetObserverModeCards Set_currentAudibleStates( GSData value )
        {
            // AddObject nests the supplied GSData under currentAudibleStates, so its entries
            // travel as one sub-object rather than as top-level fields.
            request.AddObject("currentAudibleStates", value);
            return this;
        }

	}
}

namespace GameSparks.Api.Requests{
    using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// This is the challenge form of equipmentGetObserverModeCards, with the same object-valued
	/// field plus challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_equipmentGetObserverModeCards : GSTypedRequest<LogChallengeEventRequest_equipmentGetObserverModeCards, LogChallengeEventResponse>
	{		
		public LogChallengeEventRequest_equipmentGetObserverModeCards() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "equipmentGetObserverModeCards");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
        public LogChallengeEventRequest_equipmentGetObserverModeCards SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        /// <summary>
        /// Sets the optional _currentAudibleStates attribute
        /// </summary>
        public LogChallengeEventRequest_equipmentGetObserverModeCards Set_currentAudibleStates( GSData value )
        {
            // The GSData has to be built by the caller before this call, because the method only
            // attaches it under the key.
            request.AddObject("currentAudibleStates", value);
            return this;
        }
	}
}

namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// The plain equipmentSaveEquipped event sends the equipped items as one nested object.
	/// </summary>
	public class LogEventRequest_equipmentSaveEquipped : GSTypedRequest<LogEventRequest_equipmentSaveEquipped, LogEventResponse>
	{
		public LogEventRequest_equipmentSaveEquipped() : base("LogEventRequest")
		{
			request.AddString("eventKey", "equipmentSaveEquipped");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        /// <summary>
        /// Sets the optional _equippedItems attribute
        /// </summary>
        public LogEventRequest_equipmentSaveEquipped Set_equippedItems( GSData value )
        {
            // The caller's GSData sits under equippedItems, and this class adds no other field
            // beyond eventKey.
            request.AddObject("equippedItems", value);
            return this;
        }

	}
}

namespace GameSparks.Api.Requests{
    using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// This is the challenge form of equipmentSaveEquipped. The setters are independent, and each
	/// one writes its own key.
	/// </summary>
	public class LogChallengeEventRequest_equipmentSaveEquipped : GSTypedRequest<LogChallengeEventRequest_equipmentSaveEquipped, LogChallengeEventResponse>
	{		
		public LogChallengeEventRequest_equipmentSaveEquipped() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "equipmentSaveEquipped");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
        public LogChallengeEventRequest_equipmentSaveEquipped SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        /// <summary>
        /// Sets the optional _equippedItems attribute
        /// </summary>
        public LogChallengeEventRequest_equipmentSaveEquipped Set_equippedItems( GSData value )
        {
            request.AddObject("equippedItems", value);
            return this;
        }
	}
}

namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// The plain equipmentSaveLoadout event sends a loadout as a nested object.
	/// </summary>
	public class LogEventRequest_equipmentSaveLoadout : GSTypedRequest<LogEventRequest_equipmentSaveLoadout, LogEventResponse>
	{
		public LogEventRequest_equipmentSaveLoadout() : base("LogEventRequest")
		{
			request.AddString("eventKey", "equipmentSaveLoadout");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        /// <summary>
        /// Sets the optional _loadout attribute
        /// </summary>
        public LogEventRequest_equipmentSaveLoadout Set_loadout( GSData value )
        {
            // The loadout is attached as a GSData object under the key loadout, so any nested
            // entries keep their structure.
            request.AddObject("loadout", value);
            return this;
        }

	}
}

namespace GameSparks.Api.Requests{
    using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// This is the challenge form of equipmentSaveLoadout, with the same loadout key plus
	/// challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_equipmentSaveLoadout : GSTypedRequest<LogChallengeEventRequest_equipmentSaveLoadout, LogChallengeEventResponse>
	{		
		public LogChallengeEventRequest_equipmentSaveLoadout() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "equipmentSaveLoadout");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
        public LogChallengeEventRequest_equipmentSaveLoadout SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        /// <summary>
        /// Sets the optional _loadout attribute
        /// </summary>
        public LogChallengeEventRequest_equipmentSaveLoadout Set_loadout( GSData value )
        {
            request.AddObject("loadout", value);
            return this;
        }
	}
}

namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// The plain equipmentUpgrade event names the item to upgrade by a string id.
	/// </summary>
	public class LogEventRequest_equipmentUpgrade : GSTypedRequest<LogEventRequest_equipmentUpgrade, LogEventResponse>
	{
		public LogEventRequest_equipmentUpgrade() : base("LogEventRequest")
		{
			request.AddString("eventKey", "equipmentUpgrade");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        /// <summary>
        /// Sets the optional _itemId attribute
        /// </summary>
        public LogEventRequest_equipmentUpgrade Set_itemId( string value )
        {
            // The key written is itemId, taken as a string even if ids look numeric, so callers
            // must convert numeric ids first.
            request.AddString("itemId", value);
            return this;
        }

	}
}

namespace GameSparks.Api.Requests{
    using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// This is the challenge form of equipmentUpgrade, which sends itemId together with the
	/// challenge identifier.
	/// </summary>
	public class LogChallengeEventRequest_equipmentUpgrade : GSTypedRequest<LogChallengeEventRequest_equipmentUpgrade, LogChallengeEventResponse>
	{		
		public LogChallengeEventRequest_equipmentUpgrade() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "equipmentUpgrade");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
        public LogChallengeEventRequest_equipmentUpgrade SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        /// <summary>
        /// Sets the optional _itemId attribute
        /// </summary>
        public LogChallengeEventRequest_equipmentUpgrade Set_itemId( string value )
        {
            request.AddString("itemId", value);
            return this;
        }
	}
}

namespace GameSparks.Api.Requests{
    using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// The plain eventFindMatch event has two independent setters, so either, both or neither may
	/// be called, in any order.
	/// </summary>
	public class LogEventRequest_eventFindMatch : GSTypedRequest<LogEventRequest_eventFindMatch, LogEventResponse>
	{	
		public LogEventRequest_eventFindMatch() : base("LogEventRequest")
		{
			request.AddString("eventKey", "eventFindMatch");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        /// <summary>
        /// Sets the optional _acceptedRegions attribute
        /// </summary>
        public LogEventRequest_eventFindMatch Set_acceptedRegions( GSData value )
        {
            // acceptedRegions is sent as an object, so the caller must supply it already built as
            // GSData rather than as a string.
            request.AddObject("acceptedRegions", value);
            return this;
        }

        /// <summary>
        /// Sets the optional _eventId attribute
        /// </summary>
        public LogEventRequest_eventFindMatch Set_eventId( string value )
        {
            // eventId is stored as a string under its own key, separate from acceptedRegions.
            request.AddString("eventId", value);
            return this;
        }

	}
}
