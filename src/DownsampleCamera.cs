/*
 * Sends this object's camera into a fixed-size render texture and enables a helper camera, created
 * as a child, that carries SendRenderTextureToCamera holding that texture. Init builds the helper
 * once from Awake. LateUpdate decides each frame whether the camera renders through the texture or
 * straight to the screen. OnDisable and Shutdown both return the camera to direct rendering, and
 * Shutdown also destroys the helper.
 */
using UnityEngine;

public class DownsampleCamera : MonoBehaviour { 
    public int m_textureWidth = 256;
    public int m_textureHeight = 384;
    /// <summary>
    /// Number of depth-buffer bits passed to the RenderTexture constructor.
    /// </summary>
    public int m_textureDepthBufferBPP = 16;
    public RenderTextureFormat m_textureFormat = RenderTextureFormat.ARGBHalf;

    public bool m_debugClickToRecreateTexture = false;
    public bool m_debugToggleEveryScenario = true;

    private Camera m_sourceCam = null;
	private Camera m_outputCam = null;
    private SendRenderTextureToCamera m_sender = null;

	void Awake () {
        Init();
	}

    void OnEnable()
    {
    }

    void OnDestroy()
    {
        Shutdown();
    }

    void OnDisable()
    {
        m_sourceCam.targetTexture = null;
        m_outputCam.enabled = false;
    }
	
    void Init()
    {
        // The null check makes Init build the helper only once.
        if( !m_sourceCam ) {
            m_sourceCam = GetComponent<Camera>();
            SelneRa.CGDebug.Assert(m_sourceCam != null );

            GameObject copyGo = new GameObject( "DownsampleCameraHelper", typeof(Transform), typeof(Camera), typeof(SendRenderTextureToCamera));
            copyGo.transform.parent = gameObject.transform;
            m_outputCam = copyGo.GetComponent<Camera>();
            m_outputCam.enabled = false;
            // A culling mask of 0 means the helper camera draws no scene objects.
            m_outputCam.cullingMask = 0;
            m_outputCam.clearFlags = CameraClearFlags.Depth; //just need the depth so we don't re-render our root scene.
            m_outputCam.useOcclusionCulling = false;

            m_sender = copyGo.GetComponent<SendRenderTextureToCamera>();
            m_sender.m_renderTexture = CreateRenderTexture();
        }
    }

    void Shutdown() {
        if( m_sourceCam ) {
            m_sourceCam.targetTexture = null;
            m_outputCam.enabled = false;
            Destroy( m_sender.gameObject );
            m_sender = null;
            m_outputCam = null;
            m_sourceCam = null;
        }
    }

    RenderTexture CreateRenderTexture()
    {
        var texture = new RenderTexture( m_textureWidth, m_textureHeight, m_textureDepthBufferBPP, m_textureFormat );
        texture.Create();
        return texture;
    }

	void LateUpdate () {
        if(m_debugClickToRecreateTexture) {
            // Replaces the sender's texture once each time the flag is set, because the flag is
            // cleared straight after.
            m_sender.m_renderTexture = CreateRenderTexture();
            m_debugClickToRecreateTexture = false;
        }


        bool useSSCamera = true;
        if (m_debugToggleEveryScenario) {
            // With the toggle on, the texture path is used only on even scenario numbers:
            // scenarios 0 and 2 use it, while 1 and 3 render to the screen.
            useSSCamera = (StageManager.matchStateData.currentScenario %2 == 0);
        }
        // A render texture can report that it is no longer created; it is created again before it
        // is used.
        if (useSSCamera && !m_sender.m_renderTexture.IsCreated()) {
            m_sender.m_renderTexture.Create();
        }


        // If creation did not succeed, the camera falls back to rendering directly to the screen.
        if(useSSCamera && m_sender.m_renderTexture.IsCreated() ) {
            m_sourceCam.targetTexture = m_sender.m_renderTexture;
            m_outputCam.enabled = true;
            m_outputCam.depth = m_sourceCam.depth; //since we're writing out depth
        } else {
            m_sourceCam.targetTexture = null;
            m_outputCam.enabled = false;
        }
	}
}
