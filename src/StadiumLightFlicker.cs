/*
 * Drives a material color from a TweenColor every frame. Start enables the tween and takes the
 * renderer's material, and Update copies the tween's current value into the shader property named
 * by shaderColorName.
 */
using UnityEngine;

[RequireComponent(typeof(TweenColor))]
public class StadiumLightFlicker : MonoBehaviour
{
    #region Instance variables (8)

    Material _flickerMaterial;

    TweenColor _tweenColor;
    public string shaderColorName = "_TintColor";

    #endregion Instance variables

    #region Unity lifecycle methods (3)

    private void Start()
    {
        _tweenColor = this.GetComponent<TweenColor>();
        _flickerMaterial = gameObject.GetComponent<Renderer>().material;
        _tweenColor.enabled = true;
    }

    private void Update()
    {
        _flickerMaterial.SetColor(shaderColorName, _tweenColor.value);
    }

    #endregion Unity lifecycle methods
}
