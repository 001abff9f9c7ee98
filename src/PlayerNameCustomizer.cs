/*
 * Declares PlayerNameCustomizer as a GuiPanel subclass that adds no members.
 */
using UnityEngine;

public class PlayerNameCustomizer : GuiPanel
{

}
