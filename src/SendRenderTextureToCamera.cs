using UnityEngine;

/// <summary>
/// Sits on the helper camera that shows the downsampled scene: the texture the scene camera
/// renders into, which this camera puts on the screen.
/// </summary>
public class SendRenderTextureToCamera : MonoBehaviour
{
    public RenderTexture m_renderTexture;
}
