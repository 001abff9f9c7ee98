using System;
using System.Collections.Generic;
using UnityEngine;
using BRADADEX.WebService;
using SelneRa.UI.Locker.Customisation;

/// <summary>
/// The locker room screen: the article tabs, the item list (ItemPanel), the gender tabs, the custom
/// jersey sub-panel and the OK/home button. It only reports what the player does; LockerRoomLogic
/// (_LockerLogic) previews, equips and saves.
/// </summary>
public class LockerRoomPanel : GuiSingleton<LockerRoomPanel>
{
    /// <summary>
    /// A tab's "new items" badge.
    /// </summary>
    [Serializable]
    public class ArticleNotification
    {
        public ArticleType _Type;
        public GameObject _Badge;
    }

    public LockerRoomLogic _LockerLogic;
    public ItemPanel itemPanel;
    public CustomJerseyPanel customJerseyPanel;
    public UIGrid _ButtonGrid;
    public GameObject btnHome;
    public GameObject _Contents;
    public GameObject _DummyBlocker;
    public UIToggle _MaleTab;
    public UIToggle _FemaleTab;
    public List<ArticleNotification> _ArticleNotifications = new List<ArticleNotification>();

    [HideInInspector]
    public ArticleType? _CurrentArticleType = null;
    [HideInInspector]
    public GameItem.Subcategory _CurrentArticleSubType = GameItem.Subcategory.None;

    public event Action<ItemSlot> OnArticleSelect;
    public event Action<ItemSlot> OnOutfitSelect;
    public event Action<bool> OnGenderChange;
    public event Action OnSelectOk;
    public event Action<ArticleType, GameItem.Subcategory> OnSelectingArticleTab;
    public event Action<ArticleType, GameItem.Subcategory> OnDeselectingArticleTab;

    protected override void Awake()
    {
        base.Awake();
        HookItemPanel();
    }

    /// <summary>
    /// Makes the item list report its clicks to this panel.
    /// </summary>
    void HookItemPanel()
    {
        if (itemPanel != null)
        {
            itemPanel.OnItemClicked = HandleItemClicked;
            itemPanel.OnOutfitClicked = HandleOutfitClicked;
        }
    }

    void HandleItemClicked(ItemSlot inSlot)
    {
        if (OnArticleSelect != null)
        {
            OnArticleSelect(inSlot);
        }
    }

    void HandleOutfitClicked(ItemSlot inSlot)
    {
        if (OnOutfitSelect != null)
        {
            OnOutfitSelect(inSlot);
        }
    }

    /// <summary>
    /// A tab button: leaves the tab that was open (if another) and opens this one.
    /// </summary>
    public void SelectArticleTab(ArticleType inType, GameItem.Subcategory inSubType)
    {
        if (_CurrentArticleType.HasValue && (_CurrentArticleType.Value != inType || _CurrentArticleSubType != inSubType))
        {
            DeselectCurrentTab();
        }

        _CurrentArticleType = inType;
        _CurrentArticleSubType = inSubType;

        if (OnSelectingArticleTab != null)
        {
            OnSelectingArticleTab(inType, inSubType);
        }
    }

    void DeselectCurrentTab()
    {
        if (_CurrentArticleType.HasValue && OnDeselectingArticleTab != null)
        {
            OnDeselectingArticleTab(_CurrentArticleType.Value, _CurrentArticleSubType);
        }
    }

    /// <summary>The OK / home button.</summary>
    public void OnClickOk()
    {
        if (OnSelectOk != null)
        {
            OnSelectOk();
        }
    }

    /// <summary>The gender tabs.</summary>
    public void OnClickGender(bool inIsMale)
    {
        if (UserData.pPlayer != null && UserData.pPlayer.isMale == inIsMale)
        {
            return;
        }
        if (OnGenderChange != null)
        {
            OnGenderChange(inIsMale);
        }
    }

    /// <summary>
    /// Fills the item list with the articles of a kind, narrowed to one cut unless inSubType is
    /// None.
    /// </summary>
    public void SetOptionMode(ArticleType inType, GameItem.Subcategory inSubType)
    {
        _CurrentArticleType = inType;
        _CurrentArticleSubType = inSubType;

        if (itemPanel == null || LockerRoomLogic.articleCat == null)
        {
            return;
        }

        AbstractArticle[] articles = LockerRoomLogic.articleCat.ReadOnlyCopy[inType];
        if (inSubType != GameItem.Subcategory.None)
        {
            articles = Array.FindAll(articles, a => a.subCategory == inSubType);
        }
        HookItemPanel();
        HidePanelContents(false);
        itemPanel.AddToItems(articles);
    }

    /// <summary>
    /// Blocks (or frees) the screen's input while the avatar is being changed.
    /// </summary>
    public void SetDummyState(bool inBlock)
    {
        if (_DummyBlocker != null)
        {
            _DummyBlocker.SetActive(inBlock);
        }
        isInteractive = !inBlock;
    }

    public void HidePanelContents(bool inHide)
    {
        if (_Contents != null)
        {
            _Contents.SetActive(!inHide);
        }
    }

    /// <summary>
    /// Hides the "new items" badge of a tab.
    /// </summary>
    public void DisableArticleNotification(ArticleType? inType)
    {
        if (!inType.HasValue)
        {
            return;
        }
        for (int i = 0; i < _ArticleNotifications.Count; i++)
        {
            if (_ArticleNotifications[i]._Type == inType.Value && _ArticleNotifications[i]._Badge != null)
            {
                _ArticleNotifications[i]._Badge.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows which gender tab is the avatar's.
    /// </summary>
    public void RefreshGenderTabStatus()
    {
        bool isMale = UserData.pPlayer == null || UserData.pPlayer.isMale;
        if (_MaleTab != null)
        {
            _MaleTab.Set(isMale, false);
        }
        if (_FemaleTab != null)
        {
            _FemaleTab.Set(!isMale, false);
        }
    }

    /// <summary>
    /// Called when the menu leaves the locker room screen: the jersey editor closes, the open tab
    /// is left and the list is emptied.
    /// </summary>
    public void OnMoveFromLockerRoom()
    {
        if (customJerseyPanel != null && customJerseyPanel._isOpen)
        {
            customJerseyPanel.SetCustomJerseyPanelOpen(false, true);
        }
        DeselectCurrentTab();
        _CurrentArticleType = null;
        _CurrentArticleSubType = GameItem.Subcategory.None;
        if (itemPanel != null)
        {
            itemPanel.RemoveAllItems();
        }
    }

    protected override void OnShown()
    {
        base.OnShown();
        RefreshGenderTabStatus();
    }
}
