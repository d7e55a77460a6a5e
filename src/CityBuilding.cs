/*
 * Holds a building's references and keeps its collider, optional animator and optional building
 * pad in step with a single open flag. Setting isOpen or calling SetOpen stores the flag and
 * reapplies it, and Awake applies the serialized value.
 */
using UnityEngine;

public class CityBuilding : MonoBehaviour
{
    public tk2dUIItem uiItem { get { return _uiItem; } }
    public BoxCollider boxCollider { get { return _boxCollider; } }
    public Animator animator { get { return _animator; } }
    public CityShopSign sign { get { return _sign; } }
    public BuildingPad buildingPad { get { return _buildingPad; } }

    public bool isOpen { 
        get { 
            return _isOpen;
        } 
        set {
            SetOpen(value);
        } 
    }

    [SerializeField] tk2dUIItem _uiItem;
    [SerializeField] BoxCollider _boxCollider;
    [SerializeField] Animator _animator;
    [SerializeField] CityShopSign _sign;
    [SerializeField] BuildingPad _buildingPad;
    [SerializeField] bool _isOpen = true;

	void Awake () {
        Refresh();
	}

    public void SetOpen (bool isOpen)
    {
        _isOpen = isOpen;
        Refresh();
    }

    void Refresh ()
    {
        // When closed, the pad is turned off and the animator and collider are disabled;
        // _boxCollider has no null check, so it must be assigned.
        if (_buildingPad != null) {
            _buildingPad.isOn = _isOpen;
        }

        if (_isOpen) {
            if (_animator != null) {
                _animator.enabled = true;
            }

            _boxCollider.enabled = true;
        }
        else {
            if (_animator != null) {
                _animator.enabled = false;
            }
            _boxCollider.enabled = false;
        }
    }
}
