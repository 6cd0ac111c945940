/*
 * Moves this object's local position between named screen positions, sliding over moveTime or
 * jumping at once. MoveToPosition stores the start, the target and a reset timer; Update then
 * interpolates each frame and snaps to the exact target once the timer reaches moveTime.
 * activePositionName changes when a move starts, so during a slide it names the destination.
 * Unknown names are logged and ignored.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves the menu background between its named screens (main menu, world select, level select,
/// options).
/// </summary>
public class BackgroundManager : MonoBehaviour {
    #region Variables
    public List<Position> positions = new List<Position>();
    public string startPositionName = "MainMenu";
    public float moveTime = 0.5f;

    /// <summary>
    /// Empty until the first successful move or teleport; Start uses that to decide whether to
    /// place the background itself.
    /// </summary>
    string m_activePositionName;
    bool m_movingToTarget;

    Vector3 moveFrom;
    Vector3 moveTo;
    float moveTimer;
    #endregion

    #region Enumerators
    [System.Serializable]
    public class Position {
        public string name;
        public Vector3 position;
    }
    #endregion

    #region Properties
    public string activePositionName {
        get { return m_activePositionName; }
    }

    public bool movingToTarget {
        get { return m_movingToTarget; }
    }
    #endregion

    #region Unity Methods
    void Start() {
        // GameManager reads this to know it is in the main menu.
        GameManager.Instance.backgroundManager = this;

        // SceneManager may already have placed the background on a screen after loading the menu.
        if (string.IsNullOrEmpty(m_activePositionName)) {
            TeleportToPosition(startPositionName);
        }
    }

    void Update() {
        if (m_movingToTarget) {
            moveTimer += Time.deltaTime;
            if (moveTimer >= moveTime) {
                transform.localPosition = moveTo;
                m_movingToTarget = false;
            } else {
                // With moveTime 0.5 and moveTimer 0.25 the fraction is 0.5, so the background sits
                // halfway. A moveTime of zero never reaches this line, since the first Update
                // snaps.
                transform.localPosition = Vector3.Lerp(moveFrom, moveTo, moveTimer / moveTime);
            }
        }
    }
    #endregion

    #region Methods
    public void MoveToPosition(string name) {
        Position target = GetPosition(name);
        if (target == null) {
            return;
        }

        m_activePositionName = name;
        m_movingToTarget = true;
        // Starting from the current position lets a new move begin mid-slide without a jump.
        moveFrom = transform.localPosition;
        moveTo = target.position;
        moveTimer = 0f;
    }

    public void TeleportToPosition(string name) {
        Position target = GetPosition(name);
        if (target == null) {
            return;
        }

        m_activePositionName = name;
        m_movingToTarget = false;
        transform.localPosition = target.position;
    }

    Position GetPosition(string name) {
        for (int i = 0; i < positions.Count; i++) {
            if (positions[i].name == name) {
                return positions[i];
            }
        }

        Debug.Log("BackgroundManager: Couldn't find position " + name);
        return null;
    }
    #endregion
}
