using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the pooled gameplay objects and puts them all away when a level restarts or changes.
/// </summary>
public class PoolManager : MonoBehaviour {
    #region Variables
    public List<GameObject> pooledObjects = new List<GameObject>();
    #endregion

    #region Properties
    public static PoolManager Instance { get; private set; }
    #endregion

    #region Unity Methods
    void Awake() {
        Instance = this;
    }
    #endregion

    #region Methods
    public void ResetAll() {
        for (int i = 0; i < pooledObjects.Count; i++) {
            pooledObjects[i].SetActive(false);
        }
    }
    #endregion
}
