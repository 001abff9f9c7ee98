/*
 * Drives one entry in a list of balls and fills a shared BallPopUp with that ball's details.
 * InitBallData stores a GameItem and writes its name and description. SetOwnedStatus and
 * SetInUseStatus set mInUse, recolor and relabel the amount tab, and hide the progress bar's
 * container. SetBallPopupData then reads the stored item and the player's inventory level for it
 * to fill the popup's stats, upgrade costs and gains before showing it. InitBallData must run with
 * a non-null item before SetBallPopupData.
 */
using UnityEngine;


#region UiBallsMenuItem

public class UiBallsMenuItem : MonoBehaviour
{


  // _____________________ Public Data Members _____________________
  public UITexture _BallTexture;
  public UILabel _Name;
  public UILabel _CardCount;

  public Color _PremiumColor;
  public Color _RareColor;
  public Color _InUseColor;
  public Color _UnlockedColor;

  /// <summary>
  /// SetHighlightColor gives every sprite in this array the same color.
  /// </summary>
  public UISprite[] _Highlight;
  public UISprite _AmountTab;
  public UIProgressBar _ProgressBar;
  public BallPopUp _BallPopUp;
  public GameObject[] _Shine;
  public CGWidget _RoundsLeft;
  public CGWidget _BallInfo;
  /// <summary>
  /// Set only by the two status methods and copied into the popup's _InUse when it opens.
  /// </summary>
  public bool mInUse;
  // _____________________ Private Data Members _____________________
  int mOwnedCardValue;
  int mRequiredCards;
  BRADADEX.WebService.GameItem mInventoryItem;

  // --------------------------------------------------
  // Name: InitBallData
  // Desc: inits ball data
  // --------------------------------------------------
  public void InitBallData(BRADADEX.WebService.GameItem item)
  {
    // Stored even when null; a null item leaves the object's active state and labels as they were.
    mInventoryItem = item;
    if(item != null){
      this.gameObject.SetActive(true);
      if(_BallInfo != null){
          _BallInfo.SetText(item.description, true);
      }
      if(_Name != null){
        _Name.text = item.displayName;
      }

    
    }
    
  }

  public void SetOwnedStatus()
  {
    mInUse = false;
    _AmountTab.gameObject.SetActive(true);
    _AmountTab.color = _UnlockedColor;
    _CardCount.text = Localization.Get("owned");
    // Hides the bar's parent, not the bar, so anything else in that container is hidden too.
    _ProgressBar.transform.parent.gameObject.SetActive(false);
  }

  public void SetInUseStatus()
  {
    mInUse = true;
    _AmountTab.gameObject.SetActive(true);
    _AmountTab.color = _InUseColor;
    _CardCount.text = Localization.Get("in_use");
    _ProgressBar.transform.parent.gameObject.SetActive(false);
  }
  
  /// <summary>
  /// The match is case-sensitive; any other string, null included, falls to white.
  /// </summary>
  private void SetHighlightColor(string type)
  {
    Color temp;
    switch(type)
    {
    case "Premium":
      temp  =_PremiumColor;
      break;
      
    case "Rare":
      temp = _RareColor;
      break;
      
    default:
      temp = Color.white;
      break;
    }
    
    foreach(UISprite item in this._Highlight)
      item.color = temp;
    
  }

  public void SetBallPopupData()
  {
    _BallPopUp._CurrentBallsMenuItem = null;
    _BallPopUp._CurrentBallsMenuItem = this;
    _BallPopUp._ID = mInventoryItem._id;
    _BallPopUp._BallCost = mInventoryItem.minTier;
    _BallPopUp._InUse = mInUse;

    // The name comes from the label, so the popup shows whatever InitBallData last wrote there.
    _BallPopUp._BallName.text = _Name.text;
    _BallPopUp._BallTexture.mainTexture = _BallInfo._Texture.mainTexture;
 
    // Only the inventory entry whose key equals this item's _id fills the stats; with no match the
    // popup keeps its earlier values but is still shown below.
    foreach (var item in UserData.pPlayer.inventory)
    {
       if(item.Key==mInventoryItem._id)
       {
        // Player levels start at 1 and the levels list at 0, so level 3 reads levels[2].
        _BallPopUp._Curve.value = mInventoryItem.levels[item.Value.level-1].curve;
        _BallPopUp._CurveValue.text = mInventoryItem.levels[item.Value.level-1].curve.ToString();

        _BallPopUp._Speed.value = mInventoryItem.levels[item.Value.level-1].speed;
        _BallPopUp._SpeedValue.text = mInventoryItem.levels[item.Value.level-1].speed.ToString();

        _BallPopUp._Accuracy.value = mInventoryItem.levels[item.Value.level-1].accuracy;
        _BallPopUp._AccuracyValue.text = mInventoryItem.levels[item.Value.level-1].accuracy.ToString();

        _BallPopUp._ItemLevel.text = Localization.Get("level") + item.Value.level.ToString();
        // The button shows the cost of reaching the next level, level+1.
        _BallPopUp._RankUpPopup._UpgradeButton.SetText(BRADADEX.WebService.GSEquipment.GetSoftCurrencyCostRequiredToUpgrate(mInventoryItem.upgradePath, item.Value.level+1,BRADADEX.WebService.GSConfiguration.mCatalog).ToString(),true);
        
        // Progress is cost(level) divided by cost(level+1); costs of 200 and 500 give 0.4, and the
        // text below shows "200/500".
        _BallPopUp._CarrerProgress.value = 
            ((float)BRADADEX.WebService.GSEquipment.GetSoftCurrencyCostRequiredToUpgrate(mInventoryItem.upgradePath, item.Value.level,BRADADEX.WebService.GSConfiguration.mCatalog))/
            ((float)BRADADEX.WebService.GSEquipment.GetSoftCurrencyCostRequiredToUpgrate(mInventoryItem.upgradePath, item.Value.level+1,BRADADEX.WebService.GSConfiguration.mCatalog));

        _BallPopUp._BallProgressText.text = BRADADEX.WebService.GSEquipment.GetSoftCurrencyCostRequiredToUpgrate(mInventoryItem.upgradePath, item.Value.level,BRADADEX.WebService.GSConfiguration.mCatalog)+"/"+
        BRADADEX.WebService.GSEquipment.GetSoftCurrencyCostRequiredToUpgrate(mInventoryItem.upgradePath, item.Value.level+1,BRADADEX.WebService.GSConfiguration.mCatalog);

        // The gains read levels[level], one past the current entry; at the top level there is no
        // next entry, so the gains are zero.
        bool hasNextLevel = item.Value.level < mInventoryItem.levels.Count;
        float upgradeingCurve = hasNextLevel ? mInventoryItem.levels[item.Value.level].curve-mInventoryItem.levels[item.Value.level-1].curve : 0f;
        float upgradeingSpeed = hasNextLevel ? mInventoryItem.levels[item.Value.level].speed-mInventoryItem.levels[item.Value.level-1].speed : 0f;
        float upgradeingAccuracy = hasNextLevel ? mInventoryItem.levels[item.Value.level].accuracy-mInventoryItem.levels[item.Value.level-1].accuracy : 0f;
        // Only a positive gain is shown, as "+%" and the difference: curve 12 at this level and 15
        // at the next gives "+%3". A zero or negative gain clears the label.
        if(upgradeingCurve>0)
        {
          _BallPopUp._RankUpPopup._CurveUpgradeingValue.text = "+%"+upgradeingCurve;
        }else
        {
          _BallPopUp._RankUpPopup._CurveUpgradeingValue.text = "";
        }
        
        if(upgradeingSpeed>0)
        {
            _BallPopUp._RankUpPopup._SpeedUpgradeingValue.text = "+%"+upgradeingSpeed;
        }else
        {
          _BallPopUp._RankUpPopup._SpeedUpgradeingValue.text = "";
        }
        
        if(upgradeingAccuracy>0)
        {
            _BallPopUp._RankUpPopup._AccuracyUpgradeingValue.text = "+%"+upgradeingAccuracy;
        }else
        {
            _BallPopUp._RankUpPopup._AccuracyUpgradeingValue.text = "";
        }

        _BallPopUp._AbilityValue.text = mInventoryItem.abilityType.ToString();

       }
    }
    // Called whether or not a matching inventory entry was found.
    _BallPopUp.Show(true);
  }
  
  
  /// <summary>
  /// A resource-load callback: only the COMPLETE event assigns a texture.
  /// </summary>
  private void OnBallTextureLoaded(SelneRa.ResourceEvent inEvent, string inPath, System.Object inObject, System.Object inData)
  {
    if(inEvent == SelneRa.ResourceEvent.COMPLETE)
    {
      // The as cast gives null when the object is not a Texture2D, and that null is assigned.
      _BallTexture.mainTexture = inObject as Texture2D;
    }
  }
  
  // _____________________ Handler Methods _____________________
  
  public void OnTemplateButtonClicked()
  {
  }

}

#endregion UiBallsMenuItem
