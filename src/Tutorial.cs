using UnityEngine;

[System.Serializable]
public class Tutorial
{    
    public string name;                 //name of the tutorial to refer to (optional)
    public BoxCollider target;          //reference to the collider of the button/object we are pointing towards
    public string instructions;         //the text of the tutorial which will be displayed as an overlay over the arrow
    public string nextTutorialName;     //if this tutorial triggers another one you can move it onto the next using its tag/name
    public float time;                  //optional time to wait in seconds until continuing
    public GameObject overlay;          //this is a game object that will be displayed instead of displaying the instructions as text. We use this in the tutorial to show the person exactly how to do things like swipe
    public GameObject overlay2;         
    /// <summary>
    /// Uses mPlayed to decide replay; mPlayed is not serialized, so it resets each session.
    /// </summary>
    public bool isRepeatable = false;   //if this is set to false then this tutorial will only ever play ONCE
    public bool blocksInput = false;    //if this is set to true then the player WILL NOT any other input outside of the highlighted area

    //#extra fields
    public bool _UseBiggerWindow;
    public bool _ShowMiniWindow;

    public bool _ShowArrow = true;            //only shows arrow if this value is true
    public bool _ShowMasking = true;            //only shows masking if this value is true
    /// <summary>
    /// Used for both the arrow and the mask, so moving one moves the other.
    /// </summary>
    [Space]public Vector3 _ArrowPos = Vector3.zero;      //control the arrow and mask position
    [Space]public Vector3 _MiniWindowPosition = Vector3.zero;      //control the mini window position and scale
    public Vector3 _MiniWindowScale = Vector3.one;      //control the mini window position and scale
    public bool _Skippable;     //show tutorial skip button

    public bool _BlockHighlighClick = false;
    //=========================

    private bool mPlayed = false;       //this is whether or not it has played once

    /// <summary>
    /// Lets the manager mark the step as played once it has shown.
    /// </summary>
    public bool pPlayed
    {
        get
        {
            return mPlayed;
        }
        set
        {
            mPlayed = value;
        }
    }

    public bool pShowArrow
    {
        get
        {
            // The arrow is hidden whenever no target collider is set, even if _ShowArrow is true,
            // so steps without a target still work.
            return _ShowArrow && target != null;
        }
    }

    public string Instructions
    {
        get
        {
            return instructions;
        }
        set
        {
            instructions = value;
        }
    }

    /// <summary>
    /// Same effect as the Instructions setter; lets runtime text replace the serialized text.
    /// </summary>
    public void SetTutorialText(string inText)
    {
        instructions = inText;
    }
}
