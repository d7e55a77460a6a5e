/*
 * Places a building, an automatic gate, a balloon and NPC spawn groups as a scene would. It then
 * checks how they change as properties are set, the character moves, frames run or the scene
 * reloads. Each test starts with EngineHost.Reset. Tests that need the camera, controller and
 * character call BuildCity, which gives the communicator a short day so night arrives within
 * seconds. Helpers fill private fields through EngineHost.SetField, on inactive objects where
 * Awake must see them. RunUntil steps frames until a condition holds, and fails the test if it
 * never does.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The building, the automatic gate, the balloon and the spawn groups, each
// placed as a scene would place it.
public class CityObjectTests : IDisposable
{
	// Game code that threw inside a message or coroutine (the engine logs it and goes on) fails the test.
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); }

	// The city parts the objects use: camera, controller, character, communicator, player, audio.
	static CityCharacter BuildCity()
	{
		// The balloon records its pop in Player.instance, and the gate and the balloon play their
		// sounds through GFAudioManager, so these two come first.
		new GameObject("Player").AddComponent<Player>();
		new GameObject("Audio").AddComponent<GFAudioManager>();
		var camera = new GameObject("Camera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		camera.orthographic = true;
		// Size 5 gives a view 10 units high around the origin, where the gate is created; the
		// out-of-view test moves the camera to x = 100.
		camera.orthographicSize = 5f;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		var character = new GameObject("Character").AddComponent<CityCharacter>();
		var communicator = new GameObject("Communicator").AddComponent<Communicator>();
		// A day length of 4 with night starting at 2 keeps the cycle short enough for the balloon
		// test to reach night within RunUntil's five-second limit.
		EngineHost.SetField(communicator, "_dayLength", 4f);
		EngineHost.SetField(communicator, "_nightStart", 2f);
		var controller = new GameObject("City").AddComponent<CityController>();
		EngineHost.SetField(controller, "_pinchZoomer", camera.gameObject.AddComponent<CameraPinchZoomer>());
		EngineHost.SetField(controller, "_cityCharacter", character);
		EngineHost.SetField(controller, "_communicator", communicator);
		EngineHost.SetField(controller, "_cameraHolder", camera.transform);
		return character;
	}

	static Animator AddAnimator(GameObject go, params (string name, float length, bool loop)[] states)
	{
		var animator = go.AddComponent<Animator>();
		// Replaces the animator's state list with the given states, in order.
		animator.states = states.Select(s => new AnimatorState { name = s.name, length = s.length, loop = s.loop }).ToList();
		return animator;
	}

	static AudioClip Clip(string path) { return Resources.Load<AudioClip>(path); }

	static bool Playing(AudioClip clip)
	{
		// True when any audio source on the manager has this clip and is playing it.
		return GFAudioManager.instance.GetComponents<AudioSource>().Any(s => s.clip == clip && s.isPlaying);
	}

	static void RunUntil(Func<bool> done, float seconds = 5f)
	{
		// Time advances in steps of 1/30 s, so the default five seconds allows about 150 frames;
		// the check after the loop fails the test if the condition never held.
		for (float t = 0f; t < seconds && !done(); t += 1f / 30f) EngineHost.Frame();
		Assert.True(done());
	}

	static CityAutomaticGate Gate(float openLength)
	{
		var go = new GameObject("Gate");
		go.AddComponent<tk2dSprite>();
		var gate = go.AddComponent<CityAutomaticGate>();
		// Opening and closing have the same length, which the mirrored start point relies on.
		EngineHost.SetField(gate, "_animator", AddAnimator(go, ("open", openLength, false), ("close", openLength, false)));
		EngineHost.SetField(gate, "_openStateName", "open");
		EngineHost.SetField(gate, "_closeStateName", "close");
		EngineHost.SetField(gate, "openSound", Clip("Audio/SFX/sfx_city_gate_open"));
		EngineHost.SetField(gate, "closeSound", Clip("Audio/SFX/sfx_city_gate_close"));
		return gate;
	}

	static void Balloon()
	{
		var go = new GameObject("Balloon");
		// Inactive while the body, the controller and the fields are built, so CityBalloon sees
		// them when it wakes.
		go.SetActive(false);
		var balloon = go.AddComponent<CityBalloon>();
		var body = new GameObject("Body");
		body.transform.SetParent(go.transform);
		body.AddComponent<tk2dSprite>();
		body.AddComponent<AEAnimatorTk2d>();
		var ae = body.AddComponent<AEControllerTk2d>();
		// An idle loop and a half-second pop; the pop's length is why the body still shows at 0.3
		// s and is gone at 0.6 s.
		EngineHost.SetField(ae, "_clips", new[] { new AEController.Clip { name = "idle", length = 1f, loop = true }, new AEController.Clip { name = "pop", length = 0.5f } });
		var floater = new GameObject("Float");
		floater.transform.SetParent(go.transform);
		// This guid is what the player records as defeated, and it carries the popped state across
		// the reload.
		EngineHost.SetField(balloon, "_guid", new NewGUID { guid = "balloon-1" });
		EngineHost.SetField(balloon, "_animator", AddAnimator(floater, ("float", 2f, true)));
		EngineHost.SetField(balloon, "_balloonGO", body);
		EngineHost.SetField(balloon, "_aeController", ae);
		EngineHost.SetField(balloon, "_popSound", Clip("Audio/SFX/sfx_city_balloon_pop"));
		go.SetActive(true);
	}

	// A closed building, with or without its pad and animator.
	static CityBuilding Building(bool withPadAndAnimator)
	{
		var go = new GameObject("Shop");
		go.SetActive(false);
		var building = go.AddComponent<CityBuilding>();
		EngineHost.SetField(building, "_boxCollider", go.AddComponent<BoxCollider>());
		// Starts closed; the tests check that the collider, the animator and the pad all follow
		// this state.
		EngineHost.SetField(building, "_isOpen", false);
		if (withPadAndAnimator)
		{
			var pad = new GameObject("Pad").AddComponent<BuildingPad>();
			pad.gameObject.AddComponent<tk2dSprite>();
			EngineHost.SetField(building, "_animator", AddAnimator(go, ("idle", 1f, true)));
			EngineHost.SetField(building, "_buildingPad", pad);
		}
		go.SetActive(true);
		return building;
	}

	[Fact]
	public void Building_OpensAndClosesItsPadAnimatorAndCollider()
	{
		EngineHost.Reset();
		var building = Building(true);
		var pad = building.buildingPad;
		Assert.False(building.boxCollider.enabled || building.animator.enabled || pad.isOn || pad.GetComponent<Renderer>().enabled);

		building.isOpen = true;
		Assert.True(building.isOpen && building.boxCollider.enabled && building.animator.enabled && pad.isOn && pad.GetComponent<Renderer>().enabled);
		building.isOpen = false;
		Assert.False(building.boxCollider.enabled || building.animator.enabled || pad.isOn);
	}

	[Fact]
	public void Building_WithoutPadOrAnimatorReappliesItsStateToTheCollider()
	{
		EngineHost.Reset();
		var building = Building(false);
		// The collider is switched on by hand while the building is closed. SetOpen(false) must
		// still switch it off, so the state is applied again rather than skipped as unchanged.
		building.boxCollider.enabled = true;
		building.SetOpen(false);
		Assert.False(building.boxCollider.enabled);
		building.SetOpen(true);
		Assert.True(building.boxCollider.enabled);
	}

	[Fact]
	public void Gate_OpensAsTheCharacterComesNearAndClosesAsItLeaves()
	{
		EngineHost.Reset();
		var character = BuildCity();
		// The character starts 4 units left of the gate, out of range, so the gate begins in its
		// close state.
		character.transform.position = new Vector3(-4f, 0f, 0f);
		var gate = Gate(0.5f);
		var animator = gate.GetComponent<Animator>();
		EngineHost.Frame();
		Assert.False(gate.isInRange);
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("close"));

		// MoveTo walks the character, so RunUntil steps frames until the gate notices; one more
		// frame lets the animation and the sound start.
		character.MoveTo(Vector3.zero);
		RunUntil(() => gate.isInRange);
		EngineHost.Frame();
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("open") && Playing(Clip("Audio/SFX/sfx_city_gate_open")));

		character.MoveTo(new Vector3(4f, 0f, 0f));
		RunUntil(() => !gate.isInRange);
		EngineHost.Frame();
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("close") && Playing(Clip("Audio/SFX/sfx_city_gate_close")));
		// Starting to close stops the open sound.
		Assert.False(Playing(Clip("Audio/SFX/sfx_city_gate_open")));
	}

	[Fact]
	public void Gate_ReversedMidAnimationStartsFromTheMirroredPoint()
	{
		EngineHost.Reset();
		var character = BuildCity();
		character.transform.position = new Vector3(-4f, 0f, 0f);
		var gate = Gate(2f);
		EngineHost.Frame();
		// Placed directly instead of walked, so the gate notices at its next check.
		character.transform.position = Vector3.zero;
		RunUntil(() => gate.isInRange);
		character.transform.position = new Vector3(-4f, 0f, 0f);
		RunUntil(() => !gate.isInRange);
		EngineHost.Frame();
		// Opening ran for the 0.5 s check delay of a 2 s animation: closing starts three quarters in.
		var info = gate.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
		Assert.True(info.IsName("close"));
		// The 0.25 of the opening that ran is mirrored to 0.75 of the closing; the range allows
		// for frame steps.
		Assert.InRange(info.normalizedTime, 0.7f, 0.8f);
	}

	[Fact]
	public void Gate_OutOfViewDoesNotWatchTheCharacter()
	{
		EngineHost.Reset();
		var character = BuildCity();
		character.transform.position = new Vector3(-4f, 0f, 0f);
		var gate = Gate(0.5f);
		EngineHost.Frame();
		// Moving the camera 100 units away leaves the gate out of view; this frame lets the gate
		// see that before the character arrives.
		Camera.main.transform.position = new Vector3(100f, 0f, -10f);
		EngineHost.Frame();
		character.transform.position = gate.transform.position;
		// Even with the character standing on the gate for 1.5 s, the gate stays out of range.
		EngineHost.Run(1.5f);
		Assert.False(gate.isInRange);
	}

	[Fact]
	public void Balloon_PopsOnceStaysPoppedAcrossDayNightAndReloadAndHidesAfterThePop()
	{
		EngineHost.Reset();
		// Registering the builder lets LoadScene run it again, which gives fresh objects for the
		// reload check.
		EngineHost.RegisterScene("City", () => { BuildCity(); Balloon(); });
		EngineHost.LoadScene("City");
		EngineHost.Frame();
		var balloon = UnityEngine.Object.FindObjectOfType<CityBalloon>();
		var body = balloon.transform.Find("Body").gameObject;
		Assert.False(balloon.isPopped);

		balloon.Pop();
		// A second Pop adds nothing, leaving one pop sound source and one defeat record.
		balloon.Pop();
		Assert.True(balloon.isPopped && Player.instance.HasDefeatedNPC("balloon-1"));
		Assert.Equal(1, GFAudioManager.instance.GetComponents<AudioSource>().Count(s => s.clip == Clip("Audio/SFX/sfx_city_balloon_pop")));
		EngineHost.Run(0.3f);
		Assert.True(body.activeSelf);
		EngineHost.Run(0.3f);
		Assert.False(body.activeSelf);

		// Night comes within the short day, and the popped balloon stays hidden through it.
		RunUntil(() => !Communicator.instance.isDayTime);
		Assert.True(balloon.isPopped);
		Assert.False(body.activeSelf);

		EngineHost.LoadScene("City");
		EngineHost.Frame();
		// The reloaded balloon is a new object, so it is found again; it must start popped with
		// its body hidden.
		balloon = UnityEngine.Object.FindObjectOfType<CityBalloon>();
		Assert.True(balloon.isPopped);
		Assert.False(balloon.transform.Find("Body").gameObject.activeSelf);
	}

	[Fact]
	public void SpawnGroup_FindsTheSpawnPointOfAnNpcEntityOrNone()
	{
		EngineHost.Reset();
		CityEntityNPC Entity() { var go = new GameObject("NPC"); go.SetActive(false); return go.AddComponent<CityEntityNPC>(); }
		var (a, b, other) = (Entity(), Entity(), Entity());
		// Each point is tied to either a or b; other has no point.
		var points = new[] { a, b }.Select(e => { var p = new GameObject("Point").AddComponent<NPCSpawnPoint>(); p.npcEntity = e; return p; }).ToArray();
		var group = new NPCSpawnGroup { name = "Day", spawnPoints = points };
		Assert.Same(points[1], group.GetSpawnPointForNPCEntity(b));
		// An entity with no point gives null.
		Assert.Null(group.GetSpawnPointForNPCEntity(other));
	}
}
