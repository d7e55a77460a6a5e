/*
 * Runs a city mailbox that glints while the player has an active Mailbox-type mission and handles
 * those missions on interaction. Refresh sets the glint on Awake, on each added mission and after
 * a batch is handled. Interact plays the empty conversation or starts a coroutine that takes each
 * active mailbox mission in turn: delivery missions play the got-mail conversation, complete and
 * collect their reward, while others show a pooled pay dialog and, if confirmed, take the required
 * currency and items and complete the mission. Tapping only plays the tap animation.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CityMailbox : MonoBehaviour {
    [SerializeField]
    Animator _animator;
    [SerializeField]
    tk2dUIItem _uiItem;
    [SerializeField]
    Collider _collider;

    [SerializeField]
    GameObject _glint;

    [SerializeField, Tooltip("Conversation to play upon tapping when there is no mail")]
    Conversation _emptyConvo;
    [SerializeField]
    Conversation _gotMailConvo;

    private void Awake() {
        this.Refresh();
    }

    /// <summary>
    /// Handlers are attached only while the mailbox is enabled and removed in OnDisable; both need
    /// Player.instance to exist.
    /// </summary>
    private void OnEnable() {
        Player.instance.MissionAdded += HandleOnMissionAdded;

        _uiItem.OnClick += HandleOnTap;
    }

    private void OnDisable() {
        Player.instance.MissionAdded -= HandleOnMissionAdded;
        _uiItem.OnClick -= HandleOnTap;
    }

    void Refresh() {
        if (Player.instance.HasActiveMissionOfSideType(MissionSideType.Mailbox))
            this._glint.SetActive(true);
        else
            this._glint.SetActive(false);
    }

    public void Interact() {
        if (Player.instance.HasActiveMissionOfSideType(MissionSideType.Mailbox))
        {
            StartCoroutine(ProcessActiveMissions());
        }
        else
        {
            EventMessenger.Instance.Raise(new StartConversationEvent(_emptyConvo));
        }
    }

    /// <summary>
    /// Missions are handled one after another, each ProcessMission coroutine finishing before the
    /// next Pop, and the glint is refreshed only once the loop ends.
    /// </summary>
    IEnumerator ProcessActiveMissions()
    {
        List<MissionData> activeMailboxMissions = Player.instance.GetMissionDatasByType(MissionSideType.Mailbox);

        while(activeMailboxMissions.Count > 0)
        {
            yield return StartCoroutine(ProcessMission(activeMailboxMissions.Pop()));
        }
        this.Refresh();
    }

    IEnumerator ProcessMission(MissionData missionData)
    {
        Mission mission = GameManager.instance.communicatorDatabase.GetMission(missionData.uid);
        // Missions missing from the database or already completed are skipped without any dialog.
        if (mission == null || missionData.completed)
            yield break;

        if(mission.mailboxConfig.deliveryType == MissionMailboxDeliveryType.Delivery)
        {
            yield return StartCoroutine(CityController.instance.PlayConvo(_gotMailConvo));
            CommunicatorManager.instance.CompleteMission(mission.uid);
            yield return StartCoroutine(CommunicatorManager.instance.CollectReward(mission.uid));
        }
        else
        {
            // Player input stays off until the dialog closes.
            CityController.instance.cityCharacter.AllowInput = false;
            var dialog = ObjectPool.GetObjectFromResource<PopupDialog>("Prefabs/GUI/PopUP_Window_Coins");

            dialog.transform.SetParent(GUICamera.instance.anchorMiddleCenter, true);
            dialog.transform.localPosition = new Vector3(0, 0, -200f);

            dialog.headerText.text = string.IsNullOrEmpty(mission.mailboxConfig.sendHeader.key) ? mission.mailboxConfig.sendHeader.text : Language.Get(mission.mailboxConfig.sendHeader.key, "MENUS,GUI");
            dialog.descriptionText.text = string.IsNullOrEmpty(mission.mailboxConfig.sendBody.key) ? mission.mailboxConfig.sendBody.text : Language.Get(mission.mailboxConfig.sendBody.key, "MENUS,GUI");
            dialog.gameObject.SetActive(true);
            // The amount line shows only the first delivery, with the coin sprite for Coins and
            // the rainbow coin sprite for any other currency, so this path expects at least one
            // delivery.
            dialog.amountText.text = $"<sprite name=\"icon_currency_{(mission.mailboxConfig.deliveries[0].currencyType == CurrencyType.Coins ? "coin" : "rainbowCoin")}\" tint=1>{mission.mailboxConfig.deliveries[0].amount}";

            // Confirm is enabled only if the player holds every delivery, and the loop stops at
            // the first shortfall. Example: deliveries of 100 coins and 2 of one item, with 150
            // coins and 1 item held, pass the coin check, fail the item check and leave confirm
            // disabled. Other reward types are not checked.
            bool hasDeliveries = true;
            for (int i = 0; i < mission.mailboxConfig.deliveries.Length; i++)
            {
                switch (mission.mailboxConfig.deliveries[i].type)
                {
                    case PlayerRewardType.Currency:
                        if (!Player.instance.HasCurrency(mission.mailboxConfig.deliveries[i].currencyType, mission.mailboxConfig.deliveries[i].amount))
                        {
                            hasDeliveries = false;
                        }
                        break;
                    case PlayerRewardType.Item:
                        if (Player.instance.GetItemCount(mission.mailboxConfig.deliveries[i].itemUID) < mission.mailboxConfig.deliveries[i].amount)
                        {
                            hasDeliveries = false;
                        }
                        break;
                    default:
                        break;
                }
                if (!hasDeliveries)
                {
                    break;
                }
            }
            if (hasDeliveries)
            {
                dialog.EnableConfirmButton();
            }
            else
            {
                dialog.DisableConfirmButton();
            }

            // Resumes once the dialog's game object goes inactive, then reads isConfirmed to learn
            // how it closed.
            yield return new WaitWhile(() =>
            {
                return dialog.gameObject.activeSelf;
            });

            if (dialog.isConfirmed)
            {
                // Only on confirmation are the delivery amounts taken and the mission completed;
                // either way the dialog goes back to the pool.
                for (int i = 0; i < mission.mailboxConfig.deliveries.Length; i++)
                {
                    switch (mission.mailboxConfig.deliveries[i].type)
                    {
                        case PlayerRewardType.Currency:
                            Player.instance.RemoveCurrency(mission.mailboxConfig.deliveries[i].currencyType, mission.mailboxConfig.deliveries[i].amount);
                            break;
                        case PlayerRewardType.Item:
                            Player.instance.RemoveItem(mission.mailboxConfig.deliveries[i].itemUID, mission.mailboxConfig.deliveries[i].amount);
                            break;
                        default:
                            break;
                    }
                }
                Player.instance.CompleteMission(mission.uid, mission.autoCollect);

                ObjectPool.PoolObject(dialog.gameObject);
            }
            else
            {
                ObjectPool.PoolObject(dialog.gameObject);
            }
            CityController.instance.cityCharacter.AllowInput = true;
        }
    }

    #region Events
    /// <summary>
    /// The arguments are ignored; any added mission triggers a full glint refresh.
    /// </summary>
    private void HandleOnMissionAdded(int missionUid, bool isDialogueMission)
    {
        this.Refresh();
    }

    private void HandleOnTap()
    {
        this._animator.Play("ShopBuilding_AnimTap", 0, 0);
    }
    #endregion
}
