/*
 * Declares UiCustomNames as a CGUIMenu subclass that adds no members.
 */
using UnityEngine;

public class UiCustomNames : CGUIMenu
{

}
