/*
 * Opens and closes a gate animation as the city character comes within or leaves _checkDistance.
 * Start snaps the gate to its fully open or closed pose without animating. After that, a coroutine
 * polls the distance every _checkDelay seconds, only while the renderer is visible, and plays the
 * opposite state and a sound on each crossing.
 */
using System.Collections;
using UnityEngine;

public class CityAutomaticGate : MonoBehaviour
{
    public bool isInRange { get; private set; }
    [SerializeField] float _checkDistance = 1;
    [SerializeField] float _checkDelay = 0.5f;
    [SerializeField] Animator _animator;
    [SerializeField] string _openStateName;
    [SerializeField] string _closeStateName;
    
    [SerializeField] AudioClip openSound;
    [SerializeField] AudioClip closeSound;

    CityCharacter _cityCharacter;

    int instanceId;

    void Start ()
    {
        _cityCharacter = CityController.instance.cityCharacter;
        instanceId = GetInstanceID();

        float distance = Vector3.Distance(_cityCharacter.transform.position, transform.position);
        if (distance <= _checkDistance)
        {
            isInRange = true;
            // Normalized time 1 starts at the end of the clip, so the gate appears already in
            // place.
            _animator.Play(_openStateName, 0, 1); // 0 index is default layer
        }
        else
        {
            isInRange = false;
            _animator.Play(_closeStateName, 0, 1); // 0 index is default layer
        }
    }

    private void OnBecameVisible()
    {
        // Started and stopped by name so that OnBecameInvisible can stop this exact coroutine.
        StartCoroutine("CheckForCharacter");
    }

    private void OnBecameInvisible()
    {
        StopCoroutine("CheckForCharacter");
    }

    IEnumerator CheckForCharacter() { 
        while (true) 
        {
            float distance = Vector3.Distance(_cityCharacter.transform.position, transform.position);
			if (distance <= _checkDistance && isInRange == false) 
			{
				isInRange = true;
				// A reversal mid-animation starts the new state at the mirrored point: a gate 30%
				// through closing (normalized time 0.3) opens from 0.7.
				_animator.Play(_openStateName, 0, _animator.IsPlaying() ? 1 - _animator.NormalizedTime() : 0);
                // The sound id includes the instance id, so each gate stops only its own previous
                // sound.
                GFAudioManager.instance.StopById("automaticGate_"+instanceId.ToString());
                if (openSound != null)
                {
                    GFAudioManager.instance.PlayClip(openSound, "automaticGate_"+instanceId.ToString());
                }
			} 
			else if (distance > _checkDistance && isInRange == true) 
			{
				isInRange = false;
				_animator.Play(_closeStateName, 0, _animator.IsPlaying() ? 1 - _animator.NormalizedTime() : 0); 
                GFAudioManager.instance.StopById("automaticGate_"+instanceId.ToString());
                if (closeSound != null)
                {
                    GFAudioManager.instance.PlayClip(closeSound, "automaticGate_"+instanceId.ToString());
                }
			}
			yield return new WaitForSeconds(_checkDelay); 
		}
    }
}
