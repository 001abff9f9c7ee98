/*
 * A WaitList type whose _IsReady flag the tutorial manager sets.
 */
using UnityEngine;

public class SHTutorialWaitList : SelneRa.WaitList
{
}
