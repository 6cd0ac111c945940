/*
 * Gives screen-edge coordinates taken from four marker transforms, so other code can pin positions
 * to sides, corners or the centre. Start destroys the UIAnchor components on the markers and the
 * anchor camera's whole GameObject, so the markers are no longer moved by them and keep the local
 * positions they hold. GetAnchorPoint copies marker x or y values into a given position. The two
 * resolution methods measure the span between opposite markers.
 */
using UnityEngine;

public class AnchorHandler : MonoBehaviour {
    #region Variables
    public Camera anchorCamera;
    public Transform leftPoint;
    public Transform rightPoint;
    public Transform topPoint;
    public Transform bottomPoint;
    #endregion

    #region Enumerators
    public enum AnchorPoint {
        Top,
        Bottom,
        Left,
        Right,
        TopRight,
        TopLeft,
        BottomRight,
        BottomLeft,
        Center,
        None
    }
    #endregion

    #region Unity Methods
    void Start() {
        Destroy(leftPoint.GetComponent<UIAnchor>());
        Destroy(rightPoint.GetComponent<UIAnchor>());
        Destroy(topPoint.GetComponent<UIAnchor>());
        Destroy(bottomPoint.GetComponent<UIAnchor>());
        Destroy(anchorCamera.gameObject);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Starts from currentPos, so z is always kept. Edge anchors set one axis from a marker and
    /// zero the other, corners take both axes from markers, Center zeroes x and y, and None returns
    /// currentPos unchanged. Example: Right with rightPoint at x 480 and currentPos (10, 20, 5)
    /// gives (480, 0, 5).
    /// </summary>
    public Vector3 GetAnchorPoint (Vector3 currentPos, AnchorPoint anchorPoint) {
        Vector3 returnPos = currentPos;

        if (anchorPoint == AnchorPoint.Bottom) {
            returnPos.y = bottomPoint.localPosition.y;
            returnPos.x = 0;
        } else if (anchorPoint == AnchorPoint.Top) {
            returnPos.y = topPoint.localPosition.y;
            returnPos.x = 0;
        } else if (anchorPoint == AnchorPoint.Left) {
            returnPos.x = leftPoint.localPosition.x;
            returnPos.y = 0;
        } else if (anchorPoint == AnchorPoint.Right) {
            returnPos.x = rightPoint.localPosition.x;
            returnPos.y = 0;
        } else if (anchorPoint == AnchorPoint.TopRight) {
            returnPos.y = topPoint.localPosition.y;
            returnPos.x = rightPoint.localPosition.x;
        } else if (anchorPoint == AnchorPoint.TopLeft) {
            returnPos.y = topPoint.localPosition.y;
            returnPos.x = leftPoint.localPosition.x;
        } else if (anchorPoint == AnchorPoint.BottomRight) {
            returnPos.y = bottomPoint.localPosition.y;
            returnPos.x = rightPoint.localPosition.x;
        } else if (anchorPoint == AnchorPoint.BottomLeft) {
            returnPos.y = bottomPoint.localPosition.y;
            returnPos.x = leftPoint.localPosition.x;
        } else if (anchorPoint == AnchorPoint.Center) {
            returnPos.y = 0;
            returnPos.x = 0;
        }

        return returnPos;
    }

    /// <summary>
    /// Width between the left and right markers in local space; markers at -480 and 480 give 960.
    /// </summary>
    public float GetHorizontalResolution () {
        return rightPoint.localPosition.x - leftPoint.localPosition.x;
    }

    /// <summary>
    /// Height from the bottom marker to the top marker, measured the same way.
    /// </summary>
    public float GetVerticalResolution () {
        return topPoint.localPosition.y - bottomPoint.localPosition.y;
    }
    #endregion
}
