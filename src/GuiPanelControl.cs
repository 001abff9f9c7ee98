/*
 * Empty component that GuiPanel requires on its GameObject.
 */
using UnityEngine;

public class GuiPanelControl : MonoBehaviour
{
}
