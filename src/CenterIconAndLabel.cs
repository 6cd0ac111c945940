/*
 * Shifts an icon and label pair sideways so the pair sits balanced around its parent's origin.
 * Awake records both start positions and centres them once. CenterItems resets to those positions
 * on every call, so repeated calls don't stack their shifts.
 */
using UnityEngine;

public class CenterIconAndLabel : MonoBehaviour {
    #region Variables
    public UILabel label;
    public UISprite icon;

    Vector3 iconStartPos;
    Vector3 labelStartPos;
    #endregion

    #region Unity Methods
    void Awake() {
        labelStartPos = label.transform.localPosition;
        iconStartPos = icon.transform.localPosition;
        CenterItems();
    }
    #endregion

    #region Methods
    public void CenterItems() {
        label.transform.localPosition = labelStartPos;
        icon.transform.localPosition = iconStartPos;
        float space = 0;
        if (label.transform.localPosition.x > 0) {
            space += label.transform.localPosition.x;
        } else {
            space += -label.transform.localPosition.x;
        }
        if (icon.transform.localPosition.x > 0) {
            space += icon.transform.localPosition.x;
        } else {
            space += -icon.transform.localPosition.x;
        }

        float iconSize = icon.localSize.x;
        float labelSize = label.localSize.x;

        // Each item gets half the combined distance from the origin as padding. Example: an icon
        // 40 wide at x -30 and a label 100 wide at x 30 give space 60 and sizes 70 and 130. That
        // makes halfOffset 30, and since the label is larger, both move 30 to the left.
        iconSize += (space * 0.5f);
        labelSize += (space * 0.5f);

        float halfOffset = 0f;
        if (iconSize > labelSize) {
            halfOffset = (iconSize - labelSize) * 0.5f;
        } else if (labelSize > iconSize) {
            halfOffset = (labelSize - iconSize) * 0.5f;
        } else {
            // Equal padded sizes leave both items at their start positions.
            return;
        }

        Vector3 offset = new Vector3(halfOffset, 0, 0);
        if (labelSize > iconSize) {
            label.transform.localPosition -= offset;
            icon.transform.localPosition -= offset;
        } else {
            label.transform.localPosition += offset;
            icon.transform.localPosition += offset;
        }
    }
    #endregion
}
