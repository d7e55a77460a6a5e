/*
 * Shows the current daily mission in a pooled popup panel and lets the player accept it, dismiss
 * it or open a progress menu. Refresh pulls the mission from DailyMissionManager.instance and,
 * using the CityController's city, picks sprite names from the static tables and a ColorSettings
 * block, then sets the difficulty stars and switches to a "come back" layout once the mission is
 * complete. OnEnable and OnDisable pair up the button handlers, the city character's input lock
 * and the mission-generated subscription, and restart a once-per-second countdown coroutine.
 * Confirm and cancel both return the panel to the ObjectPool instead of destroying it, while the
 * debug buttons are wired once for the object's whole lifetime in Start and OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class DailyMissionGUI : MonoBehaviour, IPoolable
{
    /// <summary>
    /// The city-keyed tables each hold exactly JumpCity, Gotham and Metropolis. Refresh indexes
    /// them directly with the indexer, so a city missing from any table throws
    /// KeyNotFoundException.
    /// </summary>
    private static Dictionary<CityName, string> headerSprites = new Dictionary<CityName, string>()
    {
        { CityName.JumpCity, "menu_dailymission_jumpcity" },
        { CityName.Gotham, "menu_dailymission_gotham" },
        { CityName.Metropolis, "menu_dailymission_metropolis" }
    };

    private static Dictionary<CityName, string> bgSprites = new Dictionary<CityName, string>()
    {
        { CityName.JumpCity, "menu_dailymission_bg" },
        { CityName.Gotham, "menu_dailymission_bg_gotham" },
        { CityName.Metropolis, "menu_dailymission_bg_metropolis" }
    };

    private static Dictionary<CityName, string> bgTextureSprites = new Dictionary<CityName, string>()
    {
        { CityName.JumpCity, "menu_dailymission_bg_texture" },
        { CityName.Gotham, "menu_dailymission_bg_texture_gotham" },
        { CityName.Metropolis, "menu_dailymission_bg_texture_metropolis" }
    };

    private static Dictionary<CityName, string> separatorSprites = new Dictionary<CityName, string>()
    {
        { CityName.JumpCity, "menu_dailymission_line" },
        { CityName.Gotham, "menu_dailymission_line_gotham" },
        { CityName.Metropolis, "menu_dailymission_line_metropolis" }
    };

    /// <summary>
    /// For JumpCity this name matches bottomBackingSprites. Refresh then turns bottomSprite clear
    /// for that city, so only the backing is visible.
    /// </summary>
    private static Dictionary<CityName, string> bottomSprites = new Dictionary<CityName, string>()
    {
        { CityName.JumpCity, "menu_dailymission_tabs" },
        { CityName.Gotham, "menu_dailymission_bottom_gotham" },
        { CityName.Metropolis, "menu_dailymission_bottom_metropolis" }
    };
    private static Dictionary<CityName, string> bottomBackingSprites = new Dictionary<CityName, string>()
    {
        { CityName.JumpCity, "menu_dailymission_tabs" },
        { CityName.Gotham, "menu_dailymission_bg_gotham" },
        { CityName.Metropolis, "menu_dailymission_bg_metropolis" }
    };

    private static Dictionary<CityName, string> arrowSprites = new Dictionary<CityName, string>()
    {
        { CityName.JumpCity, "menu_dailymission_arrow" },
        { CityName.Gotham, "menu_dailymission_arrow_gotham"},
        { CityName.Metropolis, "menu_dailymission_arrow_metropolis" }
    };

    private static Dictionary<CityName, string> textBgSprites = new Dictionary<CityName, string>()
    {
        { CityName.JumpCity, "menu_dailymission_textbg" },
        { CityName.Gotham, "menu_dailymission_textbg_gotham" },
        { CityName.Metropolis, "menu_dailymission_textbg_metropolis" }
    };

    private static Dictionary<CityName, string> starSprites = new Dictionary<CityName, string>()
    {
        { CityName.JumpCity, "menu_dailymission_star" },
        { CityName.Gotham, "menu_dailymission_star_gotham" },
        { CityName.Metropolis, "menu_dailymission_star_metropolis" }
    };

    /// <summary>
    /// Four mission types share two base icon names. Refresh appends a city suffix for Gotham and
    /// Metropolis, and any mission type not listed here throws on lookup.
    /// </summary>
    private static Dictionary<DailyMissionType, string> missionTypeSprites = new Dictionary<DailyMissionType, string>()
    {
        { DailyMissionType.DefeatNPC, "menu_dailymission_missionicon_vs" },
        { DailyMissionType.DefeatNPCType, "menu_dailymission_missionicon_vs" },
        { DailyMissionType.Shopping, "menu_dailymission_missionicon_shop" },
        { DailyMissionType.ScavengerHunt, "menu_dailymission_missionicon_shop" }
    };

    public tk2dSprite headerIcon;
    public tk2dSprite missionTypeIcon;
    public tk2dSprite arrowSpriteLeft;
    public tk2dSprite arrowSpriteRight;
    public tk2dSprite bottomSprite;
    public tk2dSlicedSprite bottomBGSprite;
    public tk2dSlicedSprite bgSprite;
    public tk2dSlicedSprite bgTextureSprite;
    public tk2dSlicedSprite separatorSprite;
    public tk2dSlicedSprite missionBackingSprite;
    public tk2dSlicedSprite rewardBackingSprite;
    public TMPro.TextMeshPro headerText;
    public TMPro.TextMeshPro missionTypeText;
    public TMPro.TextMeshPro missionOrdersText;
    public TMPro.TextMeshPro rewardText;
    public TMPro.TextMeshPro labelDiffText;
    public TMPro.TextMeshPro labelRewardText;
    public TMPro.TextMeshPro comeBackText;
    public TMPro.TextMeshPro resetText;
    public TMPro.TextMeshPro timerText;
    public tk2dUIItem confirmButton;
    public tk2dUIItem cancelButton;
    public tk2dUIItem progressButton;

    public tk2dSprite difficultyStar1;
    public tk2dSprite difficultyStar2;
    public tk2dSprite difficultyStar3;

    public ColorSettings jumpCityColors;
    public ColorSettings gothamColors;
    public ColorSettings metropolisColors;

    [Header("Sound Effects")]
    public AudioClip openCloseSFX;


    [Header("DEBUG")]
    public tk2dUIItem debugDailyMissionsToggleBtn;
    public tk2dUIItem debugGenerateMission;
    public tk2dUIItem debugFastForwardHour;
    public tk2dUIItem debugFastForwardMin;
    public tk2dUIItem debugFastForwardSec;

    /// <summary>
    /// Snapshot of the manager's mission, taken on each Refresh. HandleConfirmClick and
    /// GetRewardText read it, and it is null when the manager has no current mission.
    /// </summary>
    private DailyMissionData _missionData;
    /// <summary>
    /// Label found on the toggle button in Start and rewritten on each toggle click, so its text
    /// before the first click comes from the prefab.
    /// </summary>
    private TextMeshPro debugDailyMissionsText;

    public DailyMissionData missionData
    {
        get { return _missionData; }
    }

    /// <summary>
    /// Fills the panel before it is first shown. Refresh reads DailyMissionManager.instance without
    /// a check, so the manager must exist by the time this object wakes.
    /// </summary>
    void Awake()
    {
        Refresh();
    }

    /// <summary>
    /// Each subscription here is removed in OnDisable. Because the pool enables and disables the
    /// same object repeatedly, this pairing keeps handlers from stacking up. Stopping the coroutine
    /// by name before starting it leaves only one timer loop running, and the by-name stop only
    /// works because the coroutine is also started by name.
    /// </summary>
    void OnEnable()
    {
        confirmButton.OnClick += HandleConfirmClick;
        cancelButton.OnClick += HandleCancelClick;
        progressButton.OnClick += HandleProgressClicked;

        StopCoroutine("UpdateRemainingTimeRoutine");
        StartCoroutine("UpdateRemainingTimeRoutine");

        if (CityController.instance != null)
        {
            // The city character ignores input while the panel is open, and OnDisable hands
            // control back.
            CityController.instance.cityCharacter.AllowInput = false;
            // When the mission scroller is about to appear, the panel closes through the cancel
            // path, so the close sound plays and the object is pooled.
            CityController.instance.communicator.MissionScrollerWillAppear += HandleMissionScrollerWillAppear;
        }
        if (DailyMissionManager.instance != null)
        {
            DailyMissionManager.instance.DailyMissionGenerated += Refresh;
        }


    }

    void OnDisable()
    {
        confirmButton.OnClick -= HandleConfirmClick;
        cancelButton.OnClick -= HandleCancelClick;
        progressButton.OnClick -= HandleProgressClicked;
        if (CityController.instance != null)
        {
            CityController.instance.cityCharacter.AllowInput = true;
            CityController.instance.communicator.MissionScrollerWillAppear -= HandleMissionScrollerWillAppear;
        }
        if (DailyMissionManager.instance != null)
        {
            DailyMissionManager.instance.DailyMissionGenerated -= Refresh;
        }
    }

    /// <summary>
    /// Debug buttons are wired here and unwired in OnDestroy, not per enable, so they stay
    /// subscribed while the object sits in the pool.
    /// </summary>
    void Start()
    {
        debugDailyMissionsText = debugDailyMissionsToggleBtn.GetComponentInChildren<TextMeshPro>();

        debugDailyMissionsToggleBtn.OnClick += HandleDebugDailyMissionsToggle;
        debugGenerateMission.OnClick += HandleDebugGenerateMissionClicked;
        debugFastForwardHour.OnClick += HandleDebugFastForwardHour;
        debugFastForwardMin.OnClick += HandleDebugFastForwardMin;
        debugFastForwardSec.OnClick += HandleDebugFastForwardSec;
    }

    void OnDestroy()
    {
        debugDailyMissionsToggleBtn.OnClick -= HandleDebugDailyMissionsToggle;
        debugGenerateMission.OnClick -= HandleDebugGenerateMissionClicked;
        debugFastForwardHour.OnClick -= HandleDebugFastForwardHour;
        debugFastForwardMin.OnClick -= HandleDebugFastForwardMin;
        debugFastForwardSec.OnClick -= HandleDebugFastForwardSec;
    }

    void HandleMissionScrollerWillAppear()
    {
        HandleCancelClick();
    }

    /// <summary>
    /// Entry point for showing the panel after it is taken from the pool. It plays the open sound
    /// and then rebuilds everything from the manager's current mission.
    /// </summary>
    public void Init()
    {
        GFAudioManager.instance.PlayClip(openCloseSFX, 1f, false, 0f, ChannelBank.ChannelType.SFX, GFAudioManager.SFX_GROUP, false);
        Refresh();
    }

    /// <summary>
    /// Rebuilds the whole panel from scratch, so it can be called again at any time.
    /// DailyMissionGenerated, Init, Awake and the debug generate button all call it.
    /// </summary>
    void Refresh()
    {
        Debug.Log("Refresh Mission GUI...");
        _missionData = DailyMissionManager.instance.currentDailyMission;
        if (_missionData != null)
        {
            CityName cityName = CityController.instance.cityName;

            //Set the art
            headerIcon.color = missionTypeIcon.color = Color.white;
            headerIcon.SetSprite(headerSprites[cityName]);
            bgSprite.SetSprite(bgSprites[cityName]);
            bgTextureSprite.SetSprite(bgTextureSprites[cityName]);
            separatorSprite.SetSprite(separatorSprites[cityName]);
            arrowSpriteLeft.SetSprite(arrowSprites[cityName]);
            arrowSpriteRight.SetSprite(arrowSprites[cityName]);

			difficultyStar1.SetSprite( starSprites[cityName] );
			difficultyStar2.SetSprite( starSprites[cityName] );
			difficultyStar3.SetSprite( starSprites[cityName] );

            missionOrdersText.text = _missionData.description;
            rewardText.text = GetRewardText();

            missionBackingSprite.SetSprite(textBgSprites[cityName]);
            rewardBackingSprite.SetSprite(textBgSprites[cityName]);

            bottomSprite.SetSprite(bottomSprites[cityName]);
            bottomSprite.color = (cityName == CityName.JumpCity) ? Color.clear : Color.white;

            bottomBGSprite.SetSprite(bottomBackingSprites[cityName]);

            // Hidden when the player already has this mission's uid active. The completed-mission
            // block further down can also hide it.
            confirmButton.gameObject.SetActive(!Player.instance.HasActiveMission(_missionData.uid));

            // Any city other than JumpCity or Metropolis falls through to gothamColors.
            ColorSettings colorSettings = (cityName == CityName.JumpCity) ? jumpCityColors : ((cityName == CityName.Metropolis) ? metropolisColors : gothamColors);
            // Example: ScavengerHunt in Metropolis resolves to
            // "menu_dailymission_missionicon_shop_metropolis". In JumpCity it resolves to
            // "menu_dailymission_missionicon_shop" with no suffix.
            missionTypeIcon.SetSprite(missionTypeSprites[_missionData.type] + ((cityName == CityName.Gotham || cityName == CityName.Metropolis) ? "_" + cityName.ToString().ToLower() : string.Empty ));
            missionBackingSprite.color = colorSettings.descriptionBGTintColor;
            rewardBackingSprite.color = colorSettings.rewardBGTintColor;
            headerText.faceColor = colorSettings.flatTextFaceColor;
            labelDiffText.faceColor = colorSettings.flatTextFaceColor;
            labelRewardText.faceColor = colorSettings.flatTextFaceColor;
            rewardText.faceColor = colorSettings.descriptionTextFaceColor;
            rewardText.outlineColor = colorSettings.descriptionTextOutlineColor;
            missionOrdersText.faceColor = colorSettings.descriptionTextFaceColor;
            missionOrdersText.outlineColor = colorSettings.descriptionTextOutlineColor;
            missionTypeIcon.color = colorSettings.missionIconTintColor;
            difficultyStar1.color = difficultyStar2.color = difficultyStar3.color = colorSettings.difficultyStarTintColor;


            // Difficulty is mapped to a star count. A value of 1 or lower, including 0 or
            // negative, shows one star, 2 shows two, and anything of 3 or above shows three, so a
            // difficulty of 5 still shows three stars.
            if (_missionData.difficulty <= 1)
            {
                difficultyStar1.gameObject.SetActive(true);
                difficultyStar2.gameObject.SetActive(false);
                difficultyStar3.gameObject.SetActive(false);
            }
            else if (_missionData.difficulty == 2)
            {
                difficultyStar1.gameObject.SetActive(true);
                difficultyStar2.gameObject.SetActive(true);
                difficultyStar3.gameObject.SetActive(false);
            }
            else
            {
                difficultyStar1.gameObject.SetActive(true);
                difficultyStar2.gameObject.SetActive(true);
                difficultyStar3.gameObject.SetActive(true);
            }

            // The completed layout overrides what was set above. It hides the confirm button even
            // if the active-mission check showed it, blanks the orders and reward text, and hides
            // the stars and labels. The else branch restores visibility but leaves the stars as
            // the difficulty block set them.
            if (DailyMissionManager.instance.IsDailyMissionComplete())
            {
                comeBackText.gameObject.SetActive(true);
				confirmButton.gameObject.SetActive(false);
				missionOrdersText.text = string.Empty;
				missionOrdersText.renderer.enabled = false;
                missionTypeIcon.gameObject.SetActive(false);
                difficultyStar1.gameObject.SetActive(false);
                difficultyStar2.gameObject.SetActive(false);
                difficultyStar3.gameObject.SetActive(false);
                rewardText.text = string.Empty;
                labelDiffText.renderer.enabled = false;
                labelRewardText.renderer.enabled = false;
            }
            else
            {
                comeBackText.gameObject.SetActive(false);
                missionOrdersText.renderer.enabled = true;
                missionTypeIcon.gameObject.SetActive(true);
                labelDiffText.renderer.enabled = true;
                labelRewardText.renderer.enabled = true;
            }
            
            // StartCoroutine runs up to the first yield immediately, so the timer text is correct
            // as soon as Refresh returns.
            StopCoroutine("UpdateRemainingTimeRoutine");
            StartCoroutine("UpdateRemainingTimeRoutine");
        }
        else
        {
            // With no mission, the icons are made invisible through a clear tint rather than
            // deactivation, and all mission text is blanked.
            missionTypeIcon.color = headerIcon.color = Color.clear;
            missionTypeText.text = string.Empty;
            missionOrdersText.text = string.Empty;
            rewardText.text = string.Empty;
            timerText.text = string.Empty;
            confirmButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Loops without end, redrawing once a second until it is stopped by name in OnEnable or
    /// Refresh or by Unity halting the object's coroutines.
    /// </summary>
    IEnumerator UpdateRemainingTimeRoutine()
    {
        while (true)
        {
            RefreshRemainingTime();
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Returns early with no mission, leaving the last timer text in place.
    /// </summary>
    void RefreshRemainingTime()
    {
        if (DailyMissionManager.instance.currentDailyMission == null)
        {
            return;
        }

        TimeSpan span = DailyMissionManager.instance.currentDailyMission.GetTimeSpanRemaining();
        // TotalHours keeps days folded into the hour count rather than wrapping. A span of 1 day,
        // 2 h, 3 m, 4 s shows 26:03:04.
        int hours = (int)span.TotalHours;
        int minutes = span.Minutes;
        int seconds = span.Seconds;
        // An expired mission gives a negative span, for example -5 s, where seconds is -5. The
        // clamp then shows 00:00:00 instead of negative digits.
        if (hours <= 0 && minutes <= 0 && seconds <= 0)
        {
            hours = 0;
            minutes = 0;
            seconds = 0;
        }

        timerText.text = Language.Get("DAILY_MISSION_TIME_REMAINING", "MENUS,GUI") + " " + hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
    }

    /// <summary>
    /// Shows only one reward, chosen in priority order: coins, then rainbow coins, then the mod
    /// chip, then the first character reward. The coin and rainbow coin cases return an amount
    /// followed by a TextMeshPro inline sprite tag, so 50 coins gives "50&lt;sprite
    /// name=\"icon_currency_coin\"&gt;".
    /// </summary>
    private string GetRewardText()
    {
        if (_missionData.coinReward > 0)
        {
            return string.Format("{0}<sprite name=\"icon_currency_coin\">", _missionData.coinReward);
        }
        else if (_missionData.rainbowCoinReward > 0)
        {
            return String.Format("{0}<sprite name=\"icon_currency_rainbowCoin\">", _missionData.rainbowCoinReward);
        }
        else if (_missionData.modChipReward > -1)
        {
            return string.Format("{0}", Language.Get(GameManager.instance.itemDatabase.GetItem(_missionData.modChipReward).itemNameKey, "ABILS,CHIPS,ACHVS,LDBS"));
        }
        else if (_missionData.characterRewards.Count > 0)
        {
            return String.Format("{0}", Language.Get(GameManager.instance.characterDatabase.GetCharacter(_missionData.characterRewards[0].characterUID).characterNameKey, "NPCS,FIGS"));
        }

        return string.Empty;
    }

    /// <summary>
    /// Registers the mission from the last Refresh with the communicator database and the player,
    /// opens the communicator's missions view, and pools the panel. Unlike cancel, it plays no
    /// close sound.
    /// </summary>
    void HandleConfirmClick()
    {
        GameManager.instance.communicatorDatabase.AddDailyMission(_missionData);
        Player.instance.AddMission(_missionData.uid, true);

        CityController.instance.communicator.ActivateMissions();
        CityController.instance.communicator.OnClickMissions();

        ObjectPool.PoolObject(gameObject, false);
    }

    /// <summary>
    /// Lets outside code close the panel through the same path as the cancel button.
    /// </summary>
    public void ForceClose()
    {
        HandleCancelClick();
    }

    void HandleCancelClick()
    {
        GFAudioManager.instance.PlayClip(openCloseSFX, 1f, false, 0f, ChannelBank.ChannelType.SFX, GFAudioManager.SFX_GROUP, false);
        ObjectPool.PoolObject(gameObject, false);
    }

    /// <summary>
    /// Removing the handler before adding it keeps exactly one subscription on the progress menu's
    /// Closed event, even after repeated clicks.
    /// </summary>
    void HandleProgressClicked()
    {
        Debug.Log("Progress button clicked");
        DailyMissionProgressMenu.instance.Show(true, false);
        DailyMissionProgressMenu.instance.Closed -= HandleProgressMenuClosed;
        DailyMissionProgressMenu.instance.Closed += HandleProgressMenuClosed;

        // Cancel and confirm only have their components disabled, so they stay visible, while the
        // progress and debug buttons are deactivated outright. HandleProgressMenuClosed reverses
        // each of these.
        cancelButton.enabled = false;
        confirmButton.enabled = false;
        progressButton.gameObject.SetActive(false);
        debugDailyMissionsToggleBtn.gameObject.SetActive(false);
        debugGenerateMission.gameObject.SetActive(false);
        debugFastForwardHour.gameObject.SetActive(false);
        debugFastForwardMin.gameObject.SetActive(false);
        debugFastForwardSec.gameObject.SetActive(false);
    }

    void HandleProgressMenuClosed()
    {
        // Unsubscribes itself so a later close of the shared progress menu does not affect this
        // panel.
        DailyMissionProgressMenu.instance.Closed -= HandleProgressMenuClosed;

        cancelButton.enabled = true;
        // This only re-enables the component. Whether the confirm button's object is active is
        // still decided by Refresh.
        confirmButton.enabled = true;
        progressButton.gameObject.SetActive(true);
        debugDailyMissionsToggleBtn.gameObject.SetActive(true);
        debugGenerateMission.gameObject.SetActive(true);
        debugFastForwardHour.gameObject.SetActive(true);
        debugFastForwardMin.gameObject.SetActive(true);
        debugFastForwardSec.gameObject.SetActive(true);
    }

    void HandleDebugDailyMissionsToggle()
    {
        // Flips a static flag on the manager, so the setting is shared across every instance of
        // this panel.
        if (DailyMissionManager.debugMissions)
        {
            DailyMissionManager.debugMissions = false;
            debugDailyMissionsText.text = "Debug Random Missions:OFF";
        }
        else
        {
            DailyMissionManager.debugMissions = true;
            debugDailyMissionsText.text = "Debug Random Missions:ON";
        }
    }

    void HandleDebugGenerateMissionClicked()
    {
        // Forces the manager to create a new mission, then redraws this panel from it.
        DailyMissionManager.instance.ForceGenerateMission();
        Refresh();
    }

    void HandleDebugFastForwardHour()
    {
        // Adds roughly one hour to the manager's shared static time offset. It then redraws the
        // timer at once instead of waiting up to a second for the coroutine; the minute and second
        // buttons below do the same with smaller steps.
        DailyMissionManager.debugTimeOffset = DailyMissionManager.debugTimeOffset + (DateTime.Now.AddHours(1) - DateTime.Now);
        RefreshRemainingTime();
    }

    void HandleDebugFastForwardMin()
    {
        DailyMissionManager.debugTimeOffset = DailyMissionManager.debugTimeOffset + (DateTime.Now.AddMinutes(1) - DateTime.Now);
        RefreshRemainingTime();
    }

    void HandleDebugFastForwardSec()
    {
        DailyMissionManager.debugTimeOffset = DailyMissionManager.debugTimeOffset + (DateTime.Now.AddSeconds(1) - DateTime.Now);
        RefreshRemainingTime();
    }

    #region IPoolable

    /// <summary>
    /// Nothing is cleared here for the pool. The panel's contents are rewritten by Refresh whenever
    /// Init, Awake or the mission-generated event run.
    /// </summary>
    public void ResetObject()
    {

    }

    #endregion

    /// <summary>
    /// Serializable so each city's block can be edited in the inspector. The flat text and outline
    /// colours have no initializer, so they keep Color's default unless set there.
    /// </summary>
    [Serializable]
    public class ColorSettings
    {
        public Color descriptionTextFaceColor = Color.white;
        public Color flatTextFaceColor;
        public Color descriptionTextOutlineColor;

        public Color descriptionBGTintColor = Color.white;
        public Color rewardBGTintColor = Color.white;

        public Color missionIconTintColor = Color.white;
        public Color difficultyStarTintColor = Color.white;
    }
}
