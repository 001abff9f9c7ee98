using UnityEngine;
using SelneRa;

/// <summary>
/// This view manages league result.
/// </summary>
public class LeagueResult : GuiPanel
{
    #region Public Inspector Variables

    public UIButton _CollectBtn;

    public UISprite _Bag;

    public UIButton _Continue;

    public UITable _TableBtn;

    public UiMyLeagueMenu _Menu;

    #endregion
}
