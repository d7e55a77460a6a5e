/*
 * Wraps a quest item's model: on Start it takes a TransformLink from the same object if none is
 * set and links an unlinked one to the city camera holder, while Enable and Disable switch the
 * glint and collider together.
 */
using UnityEngine;

public class CityQuestItemModel : MonoBehaviour
{
    public tk2dUIItem uiItem;
    public BoxCollider boxCollider;
    public TransformLink transformLink;

    public GameObject glint;

    Camera _mainCamera;
    /// <summary>
    /// Cached on first use; falls back to Camera.main when no CityController instance exists.
    /// </summary>
    Camera mainCamera
    {
        get
        {
            if (this._mainCamera == null)
            {
                this._mainCamera = CityController.instance != null ? CityController.instance.pinchZoomer.thisCamera : Camera.main;
            }
            return this._mainCamera;
        }
    }

    private void Start()
    {
        if (this.transformLink == null)
        {
            this.transformLink = GetComponent<TransformLink>();
        }

        if (this.transformLink != null && this.transformLink.linkTo == null)
        {
            this.transformLink.LinkTo = CityController.instance.cameraHolder;
        }
    }

    public void Enable()
    {
        if (this.glint != null)
        {
            this.glint.SetActive(true);
        }
        if (this.boxCollider != null)
        {
            this.boxCollider.enabled = true;
        }
    }
    public void Disable()
    {
        if (this.glint != null)
        {
            this.glint.SetActive(false);
        }
        if (this.boxCollider != null)
        {
            this.boxCollider.enabled = false;
        }
    }
}
