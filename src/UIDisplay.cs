/*
 * Converts screen positions into the UI root's coordinate space, using a scale factor and a scaled
 * screen size computed once in Start and kept in static fields.
 */
using UnityEngine;

public class UIDisplay : MonoBehaviour {
    #region Instance variables (4)

    public static float ScreenAspectRatio = 1f; //1.5625

    public static float ScreenWidth;
    public static float ScreenHeight;

    public UIRoot root;

    #endregion Instance variables

    #region Unity lifecycle methods (1)

    void Start()
    {
        // For example, activeHeight 720 on a 1440-pixel-high screen gives 0.5, so a
        // 2560-pixel-wide screen maps to 1280 UI units.
        ScreenAspectRatio = root.activeHeight / (float)Screen.height;

        ScreenWidth = Mathf.Ceil(Screen.width * ScreenAspectRatio);
        ScreenHeight = Mathf.Ceil(Screen.height * ScreenAspectRatio);
    }

    #endregion Unity lifecycle methods

    #region Static methods (2)

    public static Vector2 GetLastTouchPositionInUISpace()
    {
        Vector2 touchPos = UICamera.lastEventPosition;
        touchPos.x *= ScreenAspectRatio;
        touchPos.y *= ScreenAspectRatio;

        // Moves the origin from the screen's bottom-left corner to its centre.
        touchPos.x -= ScreenWidth / 2;
        touchPos.y -= ScreenHeight / 2;

        return touchPos;
    }

    public static Vector3 GetPositionInUISpace(Transform trans)
    {
        Vector3 pos = Vector3.zero;
        // Sums local positions up the hierarchy, ignoring parent rotation and scale.
        while (trans != null)
        {
            pos += trans.localPosition;
            trans = trans.parent;
        }

        return pos;
    }

    #endregion Static methods
}
