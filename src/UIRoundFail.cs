/*
 * A round-failure panel that adds nothing to PostMatchFailPanel.
 */
using UnityEngine;

public class UiRoundFail : PostMatchFailPanel
{
    
}
