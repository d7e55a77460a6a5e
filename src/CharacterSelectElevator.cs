/*
 * Drives a character picker in which five clickable portraits stay disabled until a banner
 * animation event named "bannerEnter" arrives. Clicking a portrait opens a popup with that
 * character's head sprite, localized name and a random selection voice line. Confirm and cancel
 * become active only after the popup intro finishes; confirming applies the character as the game
 * skin, plays the popup outro and raises CharacterSelected. Separately, Update counts down a
 * randomized timer and plays a rare idle animation and voice clip on a random character, never the
 * same one twice in a row. The header switches to a separate object for Turkish and is
 * repositioned for Portuguese and Spanish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CharacterSelectElevator : MonoBehaviour
{
    // Characters refer to their npc sprite names
    Dictionary<CityCharacterType, string> characterSprites = new Dictionary<CityCharacterType, string>{
        {CityCharacterType.BeastBoy, "gui_popup_head_beastboy"},
        {CityCharacterType.Cyborg, "gui_popup_head_cyborg"},
        {CityCharacterType.Raven, "gui_popup_head_raven"},
        {CityCharacterType.Robin, "gui_popup_head_robin"},
        {CityCharacterType.Starfire, "gui_popup_head_starfire"}
    };

    /// <summary>
    /// Raised after a confirmed choice, once the skin has been changed and the popup outro started.
    /// </summary>
    public event System.Action CharacterSelected;
    /// <summary>
    /// Assigned in Awake, so other scripts can reach it from their own Start methods.
    /// </summary>
    public static CharacterSelectElevator instance { get; private set; }

    public tk2dUIItem robinUIItem;
    public tk2dUIItem starfireUIItem;
    public tk2dUIItem ravenUIItem;
    public tk2dUIItem cyborgUIItem;
    public tk2dUIItem beastBoyUIItem;

    [Space]
    public GameObject headerText;
    public GameObject headerTitanText;
    public GameObject headerTR;

    public GameObject popUpWindow;
    public TextMeshPro characterNameTextMesh;
    public tk2dSprite characterSprite;
    public tk2dUIItem confirmBtn;
    public tk2dUIItem cancelBtn;
    public tk2dUIItem closeBtn;
    public tk2dUIItem outerCloseBtn;

    public AnimatorEventListener bannerEventListener;

    [System.Serializable]
    public struct CharacterElevatorAnimator
    {
        public CityCharacterType characterType;
        public AEControllerTk2d animator;
        public AudioClip clip;
        public AudioClip[] characterSelectedClips;
    }

    /// <summary>
    /// PlayCharacterRareIdle picks from these entries, and CharacterClicked matches them by
    /// characterType to choose a selection clip.
    /// </summary>
    public CharacterElevatorAnimator[] characterAnimators;
    /// <summary>
    /// Range in seconds between rare idles; a new random value is drawn at Start and after each
    /// rare idle fires.
    /// </summary>
    public RangedFloat rareIdleRate;
    
    Animator popUpAnimator;
    CityCharacterType selectedCharacter;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Nullable because the struct has no natural empty value; null means no rare idle has played
    /// yet.
    /// </summary>
    CharacterElevatorAnimator? lastCharacterPlayed = null;
    float rareIdleTimer = 0.0f;

    void Start() 
    {
        robinUIItem.OnClick += HandleRobinClicked;
        starfireUIItem.OnClick += HandleStarfireClicked;
        ravenUIItem.OnClick += HandleRavenClicked;
        cyborgUIItem.OnClick += HandleCyborgClicked;
        beastBoyUIItem.OnClick += HandleBeastBoyClicked;

        // Portraits start unclickable and are enabled only by HandleBannerEvent.
        robinUIItem.enabled = false;
        starfireUIItem.enabled = false;
        ravenUIItem.enabled = false;
        cyborgUIItem.enabled = false;
        beastBoyUIItem.enabled = false;

        confirmBtn.OnClick += HandleConfirmClicked;
        cancelBtn.OnClick += HandleCancelClicked;
        closeBtn.OnClick += HandleCloseClicked;
        outerCloseBtn.OnClick += HandleCloseClicked;
        
        // These stay disabled until WaitForAnimationEnd sees the intro finish, so a choice cannot
        // be confirmed mid-intro.
        confirmBtn.enabled = cancelBtn.enabled = false;

        popUpAnimator = popUpWindow.GetComponentInChildren<Animator>();

        bannerEventListener.EventTriggered += HandleBannerEvent;

        rareIdleTimer = rareIdleRate.GetRandomValue();

        // A dedicated AudioSource lets CharacterClicked stop the previous selection line when
        // another portrait is clicked, apart from the audio manager used for rare idles.
        GameObject characterSelectedSrcGO = new GameObject("Character Selected AudioSource");
        characterSelectedSource = characterSelectedSrcGO.AddComponent<AudioSource>();

        // Setup Header
        bool isTR = Language.CurrentLanguage() == LanguageCode.TR;
        headerText.SetActive(!isTR);
        headerTitanText.SetActive(!isTR);
        headerTR.SetActive(isTR);

        // For these two languages the title keeps its x but moves to y = -20, and its rect height
        // becomes 40.
        if (Language.CurrentLanguage() == LanguageCode.PT ||
            Language.CurrentLanguage() == LanguageCode.ES)
        {
            headerTitanText.transform.localPosition
                = new Vector3(headerTitanText.transform.localPosition.x, -20.0f, 0.0f);
            RectTransform rT = (RectTransform)headerTitanText.transform;
            rT.sizeDelta = new Vector2(rT.sizeDelta.x, 40.0f);
        }
        
    }

    void OnDestroy() {
        robinUIItem.OnClick -= HandleRobinClicked;
        starfireUIItem.OnClick -= HandleStarfireClicked;
        ravenUIItem.OnClick -= HandleRavenClicked;
        cyborgUIItem.OnClick -= HandleCyborgClicked;
        beastBoyUIItem.OnClick -= HandleBeastBoyClicked;

        confirmBtn.OnClick -= HandleConfirmClicked;
        cancelBtn.OnClick -= HandleCancelClicked;
        outerCloseBtn.OnClick -= HandleCloseClicked;
        bannerEventListener.EventTriggered -= HandleBannerEvent;
    }

    void Update() 
    {
        rareIdleTimer -= Time.deltaTime;

        // The timer is reset before playing, so the next rare idle comes one new random interval
        // later; any overshoot below zero is dropped.
        if (rareIdleTimer <= 0.0f) {
            rareIdleTimer = rareIdleRate.GetRandomValue();

            PlayCharacterRareIdle();
        }
    }

    void PlayCharacterRareIdle()
    {
        // Copied so that removing the last-played entry leaves the serialized array untouched.
        List<CharacterElevatorAnimator> animList = new List<CharacterElevatorAnimator>(characterAnimators);

        // if this isn't the first animation we play, do not play it again in a row
        if (lastCharacterPlayed != null) {
            Debug.Log(lastCharacterPlayed.Value.animator.gameObject.name + " played last. Remove them from list...");
            // Struct equality compares fields, so this removes the first entry matching the
            // previous pick; with five entries the next pick is one of the other four.
            animList.Remove(lastCharacterPlayed.Value);
        }

        // The int overload of Random.Range excludes the upper bound, so every remaining index can
        // be chosen.
        CharacterElevatorAnimator animatorConfig = animList[Random.Range(0, animList.Count)];
        animatorConfig.animator.Play("idleRare");
        // Queues the regular idle to resume once the rare clip ends.
        animatorConfig.animator.AddToQueue("idle");

        GFAudioManager.instance.PlayClip(animatorConfig.clip, 1f, false, 0f, 128, GFAudioManager.VOICEOVER_GROUP, false);

        lastCharacterPlayed = animatorConfig;
    }

    AudioSource characterSelectedSource;

    void CharacterClicked(CityCharacterType character)
    {
        Debug.Log(character + " clicked");
        selectedCharacter = character;
        popUpWindow.SetActive(true);
        popUpAnimator.Play("CharacterSelector_Popup_Intro");
        characterSprite.SetSprite(characterSprites[character]);
        characterNameTextMesh.text = Language.Get(character.ToString().ToUpper(), "NPCS,FIGS");

        // Cuts off a selection line still playing from an earlier click so lines do not overlap.
        if (characterSelectedSource.clip != null && characterSelectedSource.isPlaying) {
            characterSelectedSource.Stop();
        }

        // Each entry whose characterType matches plays a random clip from its
        // characterSelectedClips; with duplicate entries the later entry's clip replaces the
        // earlier one.
        for (int i = 0; i < characterAnimators.Length; ++ i) {
            CharacterElevatorAnimator animator = characterAnimators[i];
            if (animator.characterType == character) {
                characterSelectedSource.clip = animator.characterSelectedClips[UnityEngine.Random.Range(0, animator.characterSelectedClips.Length)];
                characterSelectedSource.Play();
            }
        }

        StartCoroutine(WaitForAnimationEnd());
    }

    IEnumerator WaitForAnimationEnd() {
        // One frame wait for animator to catch up with play
        yield return null;
        // The one-frame wait above lets the intro started by CharacterClicked register before this
        // check runs.
        yield return new WaitWhile(() => popUpAnimator.IsPlaying());
        confirmBtn.enabled = cancelBtn.enabled = true;
    }

    void HandleRobinClicked() {
        CharacterClicked(CityCharacterType.Robin);
    }

    void HandleStarfireClicked() {
        CharacterClicked(CityCharacterType.Starfire);
    }

    void HandleRavenClicked() {
        CharacterClicked(CityCharacterType.Raven);
    }

    void HandleCyborgClicked() {
        CharacterClicked(CityCharacterType.Cyborg);
    }

    void HandleBeastBoyClicked() {
        CharacterClicked(CityCharacterType.BeastBoy);
    }

    void HandleConfirmClicked() {
        // The skin name is the enum name upper-cased, the same key form used for the localized
        // name lookup.
        GameSkinManager.instance.ChangeGameSkin(selectedCharacter.ToString().ToUpper());
        HandleCloseClicked();

        // Checked for null because the event may have no subscribers.
        if (CharacterSelected != null) {
            CharacterSelected();
        }
    }

    void HandleCancelClicked() {
        popUpAnimator.Play("CharacterSelector_Popup_Outro");
        confirmBtn.enabled = cancelBtn.enabled = false;
    }

    /// <summary>
    /// The close buttons behave like cancel: they play the outro and disable the popup buttons
    /// without changing the skin.
    /// </summary>
    void HandleCloseClicked() {
        HandleCancelClicked(); 
    }

    void HandleBannerEvent(AnimationEvent animationEvent)
    {
        // Only this event string enables the portraits; any other banner event is ignored.
        if (animationEvent.stringParameter == "bannerEnter")
        {
            robinUIItem.enabled = true;
            starfireUIItem.enabled = true;
            ravenUIItem.enabled = true;
            cyborgUIItem.enabled = true;
            beastBoyUIItem.enabled = true;
        }
    }
}
