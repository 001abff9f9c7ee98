/*
 * Keeps the Cloth component on this object enabled exactly while this behaviour is enabled, once
 * Awake has cached it.
 */
using UnityEngine;

[RequireComponent(typeof(Cloth))]
public class ClothActiveBehaviour : MonoBehaviour
{
    private Cloth mCloth;

    private void Awake()
    {
        mCloth = GetComponent<Cloth>();
    }

    private void OnEnable()
    {
        if(mCloth)
        {
            mCloth.enabled = true;
        }
    }

    private void OnDisable()
    {
        if(mCloth)
        {
            mCloth.enabled = false;
        }
    }
}
