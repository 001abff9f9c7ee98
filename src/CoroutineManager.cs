/*
 * Singleton that starts and stops coroutines on its own instance, so any caller can run coroutines
 * on that one shared object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineManager :Singleton<CoroutineManager>
{

    public void StartCGCoroutine(IEnumerator coroutineMethod)
    {
        base.StartCoroutine(coroutineMethod);
    }

    public void StopCGCoroutine(IEnumerator coroutineMethod)
    {
        base.StopCoroutine(coroutineMethod);
    }

    public void StopAllCGCoroutines()
    {
        base.StopAllCoroutines();
    }
}
