/*
 * Unity component that exposes static upload and download calls for profile images and forwards
 * them to the upload and download request components on its own GameObject. Awake registers the
 * first instance in mInstance and caches both components. Until that happens, or if a component is
 * missing, downloads call back with null and uploads do nothing.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;

public class GSProfileImageInterface : MonoBehaviour
{

    /// <summary>
    /// Set only by the first Awake, so the static methods do nothing useful before any instance has
    /// woken.
    /// </summary>
    private static GSProfileImageInterface mInstance = null;

    private BRADADEX.WebService.GSUploadProfileImageRequest mUploadRequest;
    private BRADADEX.WebService.GSDownloadProfileImageRequest mDownloadRequest;

    public static void Download(string downloadId, System.Action<Texture> OnDownloadedCallback)
    {
        // Without an instance or a download component, the callback gets a null texture at once,
        // so callers always get an answer.
        if (mInstance != null && mInstance.mDownloadRequest != null)
        {
            mInstance.mDownloadRequest.DownloadUsingUploadId(downloadId, OnDownloadedCallback);
        }
        else if(OnDownloadedCallback != null)
        {
            OnDownloadedCallback(null);
        }
    }

    public static void DownloadUsingURL(string downloadURL, System.Action<Texture> OnDownloadedCallback)
    {
        if (mInstance != null && mInstance.mDownloadRequest != null)
        {
            mInstance.mDownloadRequest.DownloadUsingUrl(downloadURL, OnDownloadedCallback);
        }
        else if (OnDownloadedCallback != null)
        {
            OnDownloadedCallback(null);
        }
    }

    /// <summary>
    /// Dropped without notice when no instance or upload component is available.
    /// </summary>
    public static void Upload(Texture image)
    {
        if (mInstance != null && mInstance.mUploadRequest != null)
        {
            mInstance.mUploadRequest.Upload(image);
        }
    }

    public static void UploadFBID()
    {
        if (mInstance != null && mInstance.mUploadRequest != null)
        {
            mInstance.mUploadRequest.UploadPlayerID();
        }
    }  

    void Awake()
    {
        if(mInstance == null)
        {
            mInstance = this;
        }
        else
        {
            // Destroy here is given this duplicate, and mInstance keeps the instance already held.
            Destroy(this);
        }

        // Runs for duplicates too, before their Destroy takes effect, but only mInstance's cached
        // components are used by the static methods.
        mUploadRequest = GetComponent<BRADADEX.WebService.GSUploadProfileImageRequest>();
        mDownloadRequest = GetComponent<BRADADEX.WebService.GSDownloadProfileImageRequest>();
    }
}
