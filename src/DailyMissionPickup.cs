using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Provides functionality for picking up a daily mission reward that can be spawned on user click
/// </summary>
[ExecuteInEditMode]
public class DailyMissionPickup : MonoBehaviour
{
    /// <summary>
    /// The guid to use when spawning this object
    /// </summary>
    public string guid = string.Empty;
    /// <summary>
    /// The list of tags indicating valid environments to spawn in
    /// </summary>
    public List<string> tags = new List<string>();

    private Collider _touchCollider;
    /// <summary>
    /// The object's touch collider
    /// </summary>
    public Collider touchCollider
    {
        // The collider is fetched lazily and fetched again once the cached one has been destroyed.
        get
        {
            if (_touchCollider == null)
            {
                _touchCollider = GetComponent<Collider>();
            }

            return _touchCollider;
        }
    }

    /// <summary>
    /// Because of ExecuteInEditMode, these callbacks also run in the editor.
    /// </summary>
    void Awake()
    {
    }

    void OnDestroy()
    {
    }
}
