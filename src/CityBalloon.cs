/*
 * Shows a balloon that stays gone once popped, with the popped state stored on the player by GUID.
 * Pop records the GUID, plays the pop animation and a delayed sound, then calls Refresh. Refresh
 * also runs at Start and whenever day or night begins. It hides a recorded balloon, waiting first
 * if the pop clip is still running, and otherwise shows the balloon on its idle clip.
 */
using System.Collections;
using UnityEngine;

public class CityBalloon : MonoBehaviour
{
    public bool isPopped { get; private set; }

    [SerializeField] NewGUID _guid;
    [SerializeField] Animator _animator;
    
    [SerializeField] GameObject _balloonGO;

    [SerializeField] AEController _aeController;
    [SerializeField] AudioClip _popSound;
    [SerializeField] float _popSoundDelay;

    void Start ()
    {
		if (Communicator.instance != null)
		{
			Communicator.instance.StartDayTime += Refresh;
			Communicator.instance.StartNightTime += Refresh;
		}

        TransformLink tl = GetComponent<TransformLink>();
        // An unset TransformLink is attached to the city camera holder.
        if (tl != null && tl.linkTo == null && CityController.instance != null) {
            tl.LinkTo = CityController.instance.cameraHolder;
        }

        _animator.transform.localPosition = new Vector3(0, 0, 0 - 0.038f - 0.256f);
        Refresh();
    }

    void OnDestroy()
    {
        if (Communicator.instance != null)
        {
            Communicator.instance.StartDayTime -= Refresh;
            Communicator.instance.StartNightTime -= Refresh;
        }
    }

    public void Pop()
    {
        // A second call does nothing, so the GUID is recorded once per balloon.
        if (!isPopped) {
            Player.instance.AddToDefeatedNPCs(_guid.guid);
            _aeController.Play("pop");
            GFAudioManager.instance.PlayClip(_popSound, 1f, false, _popSoundDelay);
            Refresh();
            return;
        }
    }

    void Refresh()
    {
        isPopped = Player.instance.HasDefeatedNPC(_guid.guid);

        if (isPopped) {
            if (_aeController != null) { 
                // The balloon is hidden at once unless the pop clip is still running; in that case
                // WaitForPop calls Refresh again after the clip stops, which then takes this
                // branch.
                if (_aeController.currentClip.name != "pop" || !_aeController.animator.isPlaying) {
                    if (_balloonGO != null) {
                        _balloonGO.gameObject.SetActive(false);    
                    }  
                }
                else {
                    StartCoroutine(WaitForPop());
                }
            }
            else {
                if (_balloonGO != null) {
                    _balloonGO.gameObject.SetActive(false);    
                }
            }
            return;
        }

        if (_balloonGO != null) {
            _balloonGO.gameObject.SetActive(true); 
        }

        // The idle clip is restarted only when another clip is current, so repeated refreshes do
        // not reset a running idle.
        if (_aeController != null && _aeController.currentClip.name != "idle") {
            _aeController.Play("idle");
        }
    }

    IEnumerator WaitForPop() {
        yield return new WaitWhile(() => _aeController.currentClip.name == "pop" && _aeController.animator.isPlaying);
        Refresh();
    }
}
