/*
 * A menu type with no members beyond those of CGUIMenu.
 */
using UnityEngine;

public class UiLastWeeksWinnerMenu : CGUIMenu
{
}
