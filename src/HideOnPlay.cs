/*
 * Disables the Renderer on this object when play starts if hideOnPlay is set; the object must have
 * a Renderer.
 */
using UnityEngine;

public class HideOnPlay : MonoBehaviour
{
    public bool hideOnPlay = true;

    private void Start()
    {
        if (hideOnPlay)
        {
            GetComponent<Renderer>().enabled = false;
        }        
    }
}
