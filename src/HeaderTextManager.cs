/*
 * Shows tournament header overlays from one lazily loaded singleton: a rotating or fixed top
 * ticker, a win/lose/draw result, a stage title and an extra-time banner. Callers use the static
 * ShowText. Until the overlay prefab exists, requests go to a static queue, and the first queued
 * request starts the bundle load. When loading completes, OnHeaderLoaded creates the instance
 * under the overlay panels, replays the queue in order through ShowHeader and empties it. Each
 * request's callback joins one combined delegate that OnTextShown invokes with the header type.
 */
using System;
using System.Collections.Generic;
using SelneRa;
using UnityEngine;

public class HeaderTextManager : GuiPanel
{
	public class HeaderData
	{
		public string _HeaderType;
		public string _Text;
		public Action<string> Callback;
		
		public HeaderData( string type , string text, Action<string> callback )
		{
			_HeaderType = type;
			_Text = text;
			Callback = callback;
		}
	}
    public const string BundlePath = "headertext/PfHeaderTextManager";

	public string _QuarterFinalKey;
	public string _SemiFinalKey;
	public string _FinalKey;

    public CGWidget _TopTicker;
    public CGWidget _MatchResults;
    public CGWidget _StageTitle;
    public CGWidget _ExtraTime;

    public UILabel _TickerText;
    public UILabel _Win;
    public UILabel _Lose;
    public UILabel _Tie;


    public Anim3D _TickerAnim;
	public Anim3D MatchResultsHeader;
    public GameObject _WinnerParticles;

    private static HeaderTextManager mInstance;
    /// <summary>
    /// Accumulates the callbacks of all requests shown so far; OnTextShown invokes every one of
    /// them with the header type.
    /// </summary>
    private Action<string> OnTextShownCallback;

    private string[] mTickerTextKeys;
    private bool mIsFixedTicker;
    /// <summary>
    /// Index of the last random ticker key; -1 means none has been chosen yet, so the first draw
    /// can land on any key.
    /// </summary>
    private int mTickerIndex = -1;

    public const string TopTicker = "TopTicker";
    public const string MatchResults = "MatchResults";
    public const string ExtraTime = "ExtraTime";
    public const string TournamentStage = "TournamentStage";

    /// <summary>
    /// Holds requests made before the instance exists; the count going from zero to one is what
    /// triggers the single bundle load.
    /// </summary>
    static List<HeaderData> mQueuedTexts = new List<HeaderData>();

    protected override void Awake()
    {
        base.Awake();

        string tickers = GameDataConfig.GetString("CutSceneTickers", "ticker1");

        mTickerTextKeys = tickers.Split(',');
    }

    /// <summary>
    /// Shows the header at once when the overlay is loaded; otherwise it is queued and the first
    /// queued text loads the overlay, which then shows the queue.
    /// </summary>
    public static void ShowText(string type, string text, Action<string> callback = null)
    {
        if (mInstance != null)
        {
            // The callback joins the shared delegate, so it fires on this and every later
            // OnTextShown.
            mInstance.ShowHeader(type, text);
            mInstance.OnTextShownCallback += callback;
            return;
        }

        mQueuedTexts.Add(new HeaderData(type, text, callback));
        // Only the first queued request starts the load; later ones wait in the queue for the same
        // OnHeaderLoaded.
        if (mQueuedTexts.Count == 1)
        {
            ResourceManager.Load(BundlePath, OnHeaderLoaded);
        }
    }

    public static void HideUi()
    {
        if (mInstance != null)
        {
            mInstance.Hide();
        }
    }

    private static void OnHeaderLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            mInstance = Utilities.Instantiate<HeaderTextManager>(inObject, "TournamentHeader", Singleton<GuiManager>.Instance._OverlayPanels.transform);

            // Replays requests in the order they were queued, so a later request of the same type
            // overwrites the text an earlier one set.
            for (int i = 0; i < mQueuedTexts.Count; i++)
            {
                mInstance.ShowHeader(mQueuedTexts[i]._HeaderType, mQueuedTexts[i]._Text);
                mInstance.OnTextShownCallback += mQueuedTexts[i].Callback;
            }

            mQueuedTexts.Clear();
        }
    }

    void ShowHeader(string type , string inText)
    {
        Show();

        switch( type )
        {
            case TopTicker:
                UpdateTicker(inText);
                break;

            case MatchResults:
                ShowMatchResults(inText);
                break;

            case TournamentStage:
                ShowStageTitle(inText);
                break;

            case ExtraTime:
                ShowExtraTime(inText);
                break;
        }
    }


    private void UpdateTicker(string tickerTextKey)
    {
        // An empty key selects a random configured key; a non-empty key pins the ticker to that
        // one text.
        if (string.IsNullOrEmpty(tickerTextKey))
        {
            // Set ticker to something else

            int newRandomIndex = 0;

            // Redraws until the index differs from the last one. With three keys and last index 1,
            // it keeps drawing until it gets 0 or 2. With a single key, the length check ends the
            // loop at once.
            do
            {
                newRandomIndex = UnityEngine.Random.Range(0, mTickerTextKeys.Length);
            }
            while (newRandomIndex == mTickerIndex && mTickerTextKeys.Length > 1);

            mTickerIndex = newRandomIndex;

            _TickerText.text = Localization.Get(mTickerTextKeys[mTickerIndex]);
        }
        else
        {
            // Marks the ticker fixed, so OnTickerShown replays this text instead of rotating to a
            // random key.
            mIsFixedTicker = true;

            _TickerText.text = Localization.Get(tickerTextKey);
        }

		_TopTicker.gameObject.SetActive ( true );
		_TickerAnim.PlayAnim();
    }

    /// <summary>
    /// Called when a ticker pass finishes: a fixed ticker replays its animation, and a random one
    /// picks a new key (a different one when there are several) and plays again.
    /// </summary>
    public void OnTickerShown()
    {
        // Play the anim again since its the same
        if (mIsFixedTicker)
        {
            _TickerAnim.PlayAnim();
        }
        else
        {
            UpdateTicker(string.Empty);
        }
    }

    void ShowMatchResults(string inText)
    {
		string key;
        // Compares against localized strings, so callers pass display text rather than a key; any
        // text matching neither win nor lose, including null or empty, shows as a draw.
        if (inText == Localization.Get("youWin"))
        {
			key = "youWin";
			_Win.text = Localization.Get(key);
			
			_WinnerParticles.SetActive(true);

            _Win.gameObject.SetActive(true);
            _Lose.gameObject.SetActive(false);
            _Tie.gameObject.SetActive(false);

            SelneRa.AudioController.PlaySFX("Stage_Win");
        }
        else if (inText == Localization.Get("you_lose"))
        {
			key = "you_lose";
			_Lose.text = Localization.Get(key);

            _Win.gameObject.SetActive(false);
            _Lose.gameObject.SetActive(true);
            _Tie.gameObject.SetActive(false); 

            SelneRa.AudioController.PlaySFX("Stage_Lose");
        }
        else
        {
			key = "matchDraw";
			_Tie.text = Localization.Get(key);

            _Win.gameObject.SetActive(false);
            _Lose.gameObject.SetActive(false);
            _Tie.gameObject.SetActive(true);
        }

        _MatchResults.gameObject.SetActive(true);

		MatchResultsHeader.Play ( "Show" );

        if (_TopTicker.gameObject.activeInHierarchy)
        {
            _TopTicker.gameObject.SetActive(false);
        }

        if (_StageTitle.gameObject.activeInHierarchy)
        {
            _StageTitle.gameObject.SetActive(false);
        }
    }

    void ShowStageTitle(string inText)
    {
        _StageTitle.gameObject.SetActive( true );

        // Stage enum names map to keys set in the inspector; any other text is used as a
        // localization key as given.
        if (inText == TournamentStages.Final.ToString())
        {
            inText = _FinalKey;
        }
        else if (inText == TournamentStages.SemiFinal.ToString())
        {
            inText = _SemiFinalKey;
        }
        else if (inText == TournamentStages.QuarterFinal.ToString())
        {
            inText = _QuarterFinalKey;
        }

		// Shown upper-cased, e.g. a key localizing to "Final" displays as "FINAL".
		_StageTitle.SetText( Localization.Get( inText ).ToUpper(), true );
    }


    void ShowExtraTime(string text)
    {
        _ExtraTime.SetText(text, true);
        _ExtraTime.gameObject.SetActive(true);
    }

    //On Animation shown
    public void OnTextShown(string type)
    {
        if (OnTextShownCallback != null)
        {
            OnTextShownCallback(type);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SelneRa.ResourceManager.Unload(BundlePath);
    }
}
