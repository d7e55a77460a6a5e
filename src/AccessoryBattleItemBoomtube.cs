/*
 * Shows a tick effect above the battle view through a temporary overlay camera while the item's
 * animation plays. An "addDrone" animation event moves the effect to its spawn point, switches it
 * to the Overlay layer, and creates or reactivates a camera. That camera copies the target
 * character's battle camera and renders only the Overlay layer on top of it. A "complete" or
 * "introComplete" event starts a coroutine that waits for the tick animator to stop, then hides
 * the effect and the camera. Battle waiting events switch the camera off and back on in between.
 */
using System.Collections;
using UnityEngine;

public class AccessoryBattleItemBoomtube : AccessoryBattleItem
{
	public GameObject tickEffect;
	public Animator tickEffectAnimator;
	public Transform tickEffectSpawnPosition;
	private Camera tempCamera;
	private Coroutine disableCameraRoutine;

	private void Start()
	{
		tickEffect.gameObject.SetActive(false);
		BattleController.instance.WaitingStarted += HandleWaitingStarted;
		BattleController.instance.WaitingEnded += HandleWaitingEnded;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Going back to the Default layer undoes the Overlay layer that was set when the effect
		// was last shown.
		tickEffect.SetLayerRecursively(LayerMask.NameToLayer("Default"));
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		tickEffect.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{

		if (BattleController.instance != null)
		{
			BattleController.instance.WaitingStarted -= HandleWaitingStarted;
			BattleController.instance.WaitingEnded -= HandleWaitingEnded;
		}

		// The camera object is not a child of this item, so it has to be destroyed explicitly.
		if (tempCamera != null)
		{
			Destroy(tempCamera.gameObject);
		}
	}

	protected override void HandleEventTriggered(AnimationEvent evt)
	{
		if(evt.stringParameter.Equals("addDrone"))
		{
			tickEffect.gameObject.SetActive(true);
            
			tickEffect.transform.position = tickEffectSpawnPosition.position;
			tickEffect.SetLayerRecursively(LayerMask.NameToLayer("Overlay"));

			// The camera is created once and then reused, so later events only reactivate it.
			if(tempCamera == null)
			{
				GameObject cameraObject = new GameObject("TempCamera");
				tempCamera = cameraObject.AddComponent<Camera>();
			}
			else
			{
				tempCamera.gameObject.SetActive(true);
			}

			var battleCamera = targetCharacter == BattleController.instance.playerCharacter?BattleController.instance.playerBattleCamera:BattleController.instance.enemyBattleCamera;
			tempCamera.CopyFrom(battleCamera.camera);
			// Parenting the camera to the chosen battle camera makes the overlay follow that
			// camera's movement.
			tempCamera.transform.parent = battleCamera.camera.transform;
			tempCamera.cullingMask = LayerMask.GetMask("Overlay");
			tempCamera.depth = 3f;


		}

		if(evt.stringParameter.Equals("complete") || evt.stringParameter.Equals("introComplete"))
		{
			// Restarting the coroutine keeps two waits from hiding the effect at different times.
			if(disableCameraRoutine != null)
			{
				StopCoroutine(disableCameraRoutine);
			}

			disableCameraRoutine = StartCoroutine(WaitToDisableCamera());
		}
        
		base.HandleEventTriggered(evt);
	}

	private IEnumerator WaitToDisableCamera()
	{
		while(tickEffectAnimator.IsPlaying())
		{
			yield return null;
		}

		tickEffect.gameObject.SetActive(false);

		if(tempCamera != null)
		{
			tempCamera.gameObject.SetActive(false);
			// Detaching the camera means it is no longer destroyed along with the battle camera
			// while it is idle.
			tempCamera.transform.parent = null;
		}

		disableCameraRoutine = null;
	}

	private void HandleWaitingStarted()
	{
		if(tempCamera != null)
		{
			tempCamera.gameObject.SetActive(false);
		}
	}

	private void HandleWaitingEnded()
	{
		if(tempCamera != null)
		{
			tempCamera.gameObject.SetActive(true);
		}
	}
}
