using System;
using UnityEngine;

// This Attribute is used to add callback Buttons to the inspector of MonoBehaviours,
// or the inspector of a ScriptableObject.
// Starting with Unity 4.5 those buttons also work for classes that have the HideInInspector attribute applied.
//
// Specify the name of the method that should be rendered as button using the "MethodName" parameter.
// Optionally you can specify the Button width.
//
// It's strongly recommended to disable this script's icon in the inspector, as it has no visual representation.
[AttributeUsage(AttributeTargets.Field)]
public class InspectorButtonAttribute : PropertyAttribute
{
    // default button width in pixel
    public static float kDefaultButtonWidth = 80;


    /// <summary>
    /// Name of the method the inspector button invokes.
    /// </summary>
    public readonly string MethodName;

    /// <summary>
    /// Each attribute starts from the static default as it was when the attribute was created.
    /// </summary>
    private float _buttonWidth = kDefaultButtonWidth;

    public InspectorButtonAttribute(string MethodName)
    {
        this.MethodName = MethodName;
    }

    public float ButtonWidth
    {
        get { return _buttonWidth; }
        set { _buttonWidth = value; }
    }
}
