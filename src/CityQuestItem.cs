/*
 * Places a collectable find-mission item in the city and keeps it in step with the player's
 * missions. Refresh decides visibility and collectability, running on Start and whenever a mission
 * is added, completed or updated. A click, ignored while the camera is zoomed out, calls Collect,
 * which flies a copy of the model to the mission flag icon, adds this guid to the mission, records
 * unique items as collected glints and updates the mission by one. With ExecuteInEditMode,
 * OnEnable and Start also run in the editor.
 */
using UnityEngine;

using DG.Tweening;

[ExecuteInEditMode]
public class CityQuestItem : MonoBehaviour
{
    [SerializeField]
    string _guid;
    public string guid
    {
        get { return _guid; }
    }

    public bool canCollect { get; private set; }

    [SerializeField]
    int _itemUID;
    public int itemUID
    {
        get { return _itemUID; }
    }

    [SerializeField]
    CityQuestItemModel _itemModel;
    public CityQuestItemModel itemModel
    {
        get { return _itemModel; }
    }

    [SerializeField]
    bool _isUnique;
    public bool isUnique
    {
        get { return _isUnique; }
    }

    [SerializeField]
    bool _isAlwaysVisible;
    public bool isAlwaysVisible
    {
        get { return _isAlwaysVisible; }
    }

    private CityController cityController;
    protected CameraPinchZoomer cameraPinchZoomer;

    /// <summary>
    /// UID of the find mission matched on the last Refresh; Collect looks up the mission data by
    /// it.
    /// </summary>
    private int activeMissionUID = -1;

    private void OnEnable()
    {
        Player.instance.MissionAdded += Player_instance_MissionAdded;
        Player.instance.MissionCompleted += Player_instance_MissionCompleted;
        Player.instance.MissionUpdated += Player_instance_MissionUpdated;

        _itemModel.uiItem.OnClick += HandleOnClick;
    }

    private void OnDisable()
    {
        Player.instance.MissionAdded -= Player_instance_MissionAdded;
        Player.instance.MissionCompleted -= Player_instance_MissionCompleted;
        Player.instance.MissionUpdated -= Player_instance_MissionUpdated;

        if (_itemModel != null)
        {
            _itemModel.uiItem.OnClick -= HandleOnClick;
        }
    }

    void Start()
    {
        this.cityController = CityController.instance;
        this.cameraPinchZoomer = this.cityController.pinchZoomer;

        this.Refresh();
    }

    void Refresh()
    {
        // A unique item already collected as a glint stays hidden and uncollectable whatever
        // missions are active.
        if (_isUnique && Player.instance.HasCollectedGlintGUID(_guid))
        {
            _itemModel.gameObject.SetActive(false);
            this.canCollect = false;
            return;
        }

        bool hasMissionItem = false;
        MissionData missionData = null;
        Mission missionDetail = null;

        // Takes the first active Find-type mission asking for this item's UID; i holds the count
        // and j is the index.
        for (int i = Player.instance.activeMissions.Count, j = 0; j < i; ++j)
        {
            missionData = Player.instance.activeMissions[j];
            missionDetail = GameManager.instance.communicatorDatabase.GetMission(missionData.uid);

            if (missionDetail.sideType == MissionSideType.Find && missionDetail.itemToCollectUID == this._itemUID)
            {
                hasMissionItem = true;
                break;
            }
        }

        if (hasMissionItem)
        {
            this.activeMissionUID = missionData.uid;

            // Completed mission or guid already collected: the item can't be taken, but stays
            // visible if isAlwaysVisible is set or the guid is still uncollected. Example: a
            // completed mission that never collected this guid leaves the model shown with glint
            // and collider off.
            if (missionData.completed || missionData.collectedGUIDs.Contains(this._guid))
            {
                this._itemModel.Disable();
                this._itemModel.gameObject.SetActive(this._isAlwaysVisible || !missionData.collectedGUIDs.Contains(_guid));
                this.canCollect = false;
            }
            else
            {
                this._itemModel.Enable();
                this._itemModel.gameObject.SetActive(true);
                this.canCollect = true;
            }
        }
        else
        {
            // No matching mission: the item is inert and shown only when isAlwaysVisible is set.
            this._itemModel.Disable();
            this._itemModel.gameObject.SetActive(this._isAlwaysVisible);
            this.canCollect = false;
        }
    }

    void Collect()
    {
        if (canCollect)
        {
            CityController.instance.cityCharacter.StopMove();

            // The item's screen position under the city camera becomes a world point under the
            // mission flag icon's camera, so the copy starts where the item appears on screen.
            var cam = CityController.instance.cameraHolder.GetComponent<CameraPinchZoomer>().thisCamera;
            Vector3 ss = cam.WorldToScreenPoint(this._itemModel.transform.position);
            Vector3 fromWP = GameUI.instance.missionFlagIcon.GetComponentInParent<Camera>().ScreenToWorldPoint(ss);

            var itemModelCopy = Instantiate(this._itemModel);
            if(itemModelCopy.transformLink != null)
            {
                itemModelCopy.transformLink.enabled = false;
            }
            itemModelCopy.transform.SetParent(null, true);
            itemModelCopy.transform.position = fromWP;
            itemModelCopy.transform.rotation = Quaternion.identity;
            itemModelCopy.transform.localScale = new Vector3(200, 200, 200);
            itemModelCopy.gameObject.SetLayerRecursively(LayerMask.NameToLayer("UI"));

            // The copy moves to the flag icon over 0.8 s, grows to scale 300 in 0.1 s, then after
            // a further 0.1 s delay shrinks to zero in 0.1 s, and is destroyed when the sequence
            // completes.
            var sequence = DOTween.Sequence().OnComplete(() =>
            {
                Destroy(itemModelCopy.gameObject);
            });
            sequence.Append(itemModelCopy.transform.DOMove(GameUI.instance.missionFlagIcon.position, 0.8f).SetEase(Ease.OutQuad));
            sequence.Append(itemModelCopy.transform.DOScale(new Vector3(300, 300, 300), 0.1f));
            sequence.Append(itemModelCopy.transform.DOScale(new Vector3(0, 0, 0), 0.1f).SetDelay(0.1f));
            sequence.Play();

            var mission = Player.instance.GetMissionData(this.activeMissionUID);
            mission.collectedGUIDs.Add(this._guid);

            if (_isUnique)
            {
                Player.instance.CollectGlint(this._guid, this.cityController.communicator.GetCurrentDay());
            }

            // Progress goes up by one after the mission's collected list gains this guid.
            CommunicatorManager.instance.UpdateMission(mission, 1);
        }
    }

    #region Events
    void Player_instance_MissionAdded(int missionUID, bool isDialogueMission)
    {
        this.Refresh();
    }
    void Player_instance_MissionCompleted(int missionUID)
    {
        this.Refresh();
    }
    void Player_instance_MissionUpdated(int missionUID)
    {
        this.Refresh();
    }
    #endregion

    #region Actions
    void HandleOnClick()
    {
        if (this.cameraPinchZoomer != null && this.cameraPinchZoomer.isZoomedOut)
        {
            return;
        }

        this.Collect();
    }
    #endregion
}
