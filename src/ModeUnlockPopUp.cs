/*
 * Shows a popup announcing that a mode has been unlocked. It fills the title, description, glow
 * colour and icon from the first inspector entry whose mode string matches. If the rewards bag is
 * showing, the request is put off: the mode is remembered and a handler on the bag-panel-closed
 * event replays the request once that panel closes. If no entry matches, nothing is shown.
 */
using SelneRa;
using System;
using UnityEngine;

public class ModeUnlockPopUp : GuiPanel
{
    /// <summary>
    /// One inspector-edited entry per mode. _TitleText and _DescriptionText are localization keys
    /// read through Localization.Get, while _Mode is compared with the requested mode and also
    /// shown as is.
    /// </summary>
    [Serializable]
    public class UnlockData
    {
        public string       _Mode;
        public string       _TitleText;
        public string       _DescriptionText;
        public Color        _GlowColor;
        public string       _IconSprite;
    }
    
    #region Public Variables
    public UILabel      _Title;
    public UILabel      _Descriptin;
    public UISprite     _Glow;      
    
    public UISprite     _ModeIcon;
    public UILabel      _Mode;

	public CGWidget		_RewardData;
    
    public UnlockData[] _ModeUnlockData;
    #endregion

    #region Private Variables
    /// <summary>
    /// Mode stored while the bag is showing. A later deferred request overwrites it, so only the
    /// latest mode is replayed.
    /// </summary>
    string mCurrentlyShowingFor;
    #endregion


    #region Public Methods
    public void ShowModeUnlocked(string mode)
    {
        if (SelneRa.SoccerHeroes.UI.Bag.UIBagController.pIsBagShowing)
        {
            SelneRa.SoccerHeroes.UI.Bag.UiRewardsBagScreen.OnOpenBagPanelClosed += HandleOnOpenBagClosed;
            mCurrentlyShowingFor = mode;
            return;
        }
        
        for(int i = 0; i < _ModeUnlockData.Length; ++i)
        {
            if(_ModeUnlockData[i]._Mode == mode)
            {
                
                _Title.text = Localization.Get(_ModeUnlockData[i]._TitleText);
                _Descriptin.text = Localization.Get(_ModeUnlockData[i]._DescriptionText);
                _Glow.color = _ModeUnlockData[i]._GlowColor;
                _ModeIcon.spriteName = _ModeUnlockData[i]._IconSprite;
                _Mode.text = _ModeUnlockData[i]._Mode;
				// Only the "Career Map" entry also writes the player's current energy count into
				// the reward widget's label.
				if (mode == "Career Map")
				{
					_RewardData._Label.text = EnergyManager.GetInstance().EnergyCount.ToString();				
				}

                Show();         
                // The loop stops at the first match, so later entries with the same _Mode are
                // never used.
                break;
            }
        } 
    }
    
	private void HandleOnOpenBagClosed(string inBag)
	{
        // The handler unsubscribes before replaying. If the bag is still showing, the replay
        // subscribes again instead of adding a second copy.
        SelneRa.SoccerHeroes.UI.Bag.UiRewardsBagScreen.OnOpenBagPanelClosed -= HandleOnOpenBagClosed;
        if (!string.IsNullOrEmpty(mCurrentlyShowingFor))
        {
            ShowModeUnlocked(mCurrentlyShowingFor);
        }
    }

    public void OnClose()
    {
        Hide();
    }
    
    #endregion 
}
