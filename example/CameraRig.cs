using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// A stage's camera system as the scene holds it: the CameraSystem object (control, shaker,
	/// occlusion fading, the fight camera, the animation camera) with the main camera under
	/// it, the camera pans (intro, monologue, countdown shot sequences) and the stage's camera props
	/// (the spline, a wall the camera sees through).
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>Stages 0 and 2 follow the player along a spline (the hangar's camera jolts as the
		/// hangar shakes), stage 1 frames both fighters.</summary>
		static void CameraRig(GameObject stage, int index)
		{
			GameObject system = Child(stage, "CameraSystem");
			system.tag = "CameraSystem";

			GameObject camObj = Child(system, "Main Camera");
			camObj.tag = "MainCamera";
			camObj.transform.position = new Vector3(0, 4, -14);
			camObj.transform.LookAt(Vector3.zero);
			camObj.AddComponent<Camera>().fieldOfView = 50;
			camObj.AddComponent<AudioListener>();
			camObj.AddComponent<MonochromeEffect>().shader = Shader.Find("Hidden/Monochrome");

			CameraControl control = system.AddComponent<CameraControl>();
			system.AddComponent<CameraShaker>();
			ObjectFading fading = system.AddComponent<ObjectFading>();
			fading.transparentMaterial = new Material(Shader.Find("Transparent/Diffuse"));
			fading.transparentMaterial.name = "Camera Occluder Faded";

			CameraScript fight;
			if (index == 1)
			{
				// Side on to the fighting line, swinging toward the player's shoulder as the fighters part.
				CameraFocusOnFighters focus = system.AddComponent<CameraFocusOnFighters>();
				focus.offset = new Vector3(0, 3, -12);
				focus.distanceForShoulderView = 30;
				fight = focus;
			}
			else
			{
				CameraFollowSpline spline = system.AddComponent<CameraFollowSpline>();
				spline.curve = CamSpline(stage);
				fight = spline;
				if (index == 0)
					CamWall(stage, "Pillar", playerStart + new Vector3(-3.5f, 1.5f, -5), new Vector3(1.5f, 3, 1.5f));
				else
					// the hangar shakes now and then
					system.AddComponent<CameraTrainMover>().movement = 0.05f;
			}
			control.mainScript = fight;

			GameObject pans = CamPans(stage);
			RoundSettings rounds = stage.GetComponentInChildren<RoundSettings>();
			// the player's giant fist cuts to a shot over his shoulder while it strikes
			foreach (ConstructSlot slot in rounds.playerPrefab.GetComponent<CharacterCombatController>().constructSlots)
				if (slot.prefab is GiantFist)
					slot.prefab.cameraDirectionPrefab = ConstructCameraPrefab();
			for (int round = 0; round < rounds.settingsPerRound.Count; round++)
				if (rounds.settingsPerRound[round].playFlyScenematic)
					CamFlight(stage, system, pans, rounds.playerPrefab, round + 1);
		}

		/// <summary>The camera's spline behind the player's side of the arena.</summary>
		static CurveObject CamSpline(GameObject stage)
		{
			GameObject go = Child(stage, "Camera Spline");
			CurveObject curve = go.AddComponent<CurveObject>();
			curve.origin = CamPoint(go, "Origin", new Vector3(-16, 3, -11));
			curve.controlPoint1 = CamPoint(go, "Control 1", new Vector3(-6, 3, -14));
			curve.controlPoint2 = CamPoint(go, "Control 2", new Vector3(6, 3, -14));
			curve.destination = CamPoint(go, "Destination", new Vector3(16, 3, -11));
			return curve;
		}

		/// <summary>A solid the camera looks through: on layer CameraOccluder, with a renderer to fade.</summary>
		static GameObject CamWall(GameObject stage, string name, Vector3 position, Vector3 size)
		{
			GameObject wall = Child(stage, name);
			wall.layer = LayerMask.NameToLayer("CameraOccluder");
			wall.transform.position = position;
			wall.AddComponent<BoxCollider>().size = size;
			Material stone = new Material(Shader.Find("Diffuse"));
			stone.name = name + " Stone";
			stone.color = new Color(0.6f, 0.6f, 0.65f, 1);
			wall.AddComponent<MeshRenderer>().sharedMaterial = stone;
			return wall;
		}

		static Transform CamPoint(GameObject parent, string name, Vector3 position)
		{
			Transform t = Child(parent, name).transform;
			t.position = position;
			return t;
		}

		/// <summary>A point placed at position, looking at lookAt.</summary>
		static Transform CamPoint(GameObject parent, string name, Vector3 position, Vector3 lookAt)
		{
			Transform t = CamPoint(parent, name, position);
			t.LookAt(lookAt);
			return t;
		}

		/// <summary>The CameraPans object: a CameraPanManager with the intro, monologue and countdown
		/// sequences, each shot's camera script on its own object.</summary>
		static GameObject CamPans(GameObject stage)
		{
			GameObject pans = Child(stage, "CameraPans");
			pans.tag = "CameraPans";
			CameraPanManager manager = pans.AddComponent<CameraPanManager>();
			Vector3 center = (playerStart + opponentStart) * 0.5f;

			CameraPanSequence intro = CamSequence(pans, "Intro");
			intro.shots.Add(CamShot(CamPan(intro.gameObject, "Intro - Fly-over", new Vector3(-14, 12, -20), new Vector3(10, 5, -10), center, 45, 60),
				3, CameraCutType.hardcut, 0, EasingType.easeInOut, CharacterCameraTargets.CameraSubject.none, TargetLocator.Location.root));
			intro.shots.Add(CamShot(CamPan(intro.gameObject, "Intro - Opponent", opponentStart + new Vector3(-2, 2, -4), opponentStart + new Vector3(-1.5f, 1.8f, -2.5f), opponentStart, 50, 50),
				2, CameraCutType.hardcut, 0, EasingType.easeInOut, CharacterCameraTargets.CameraSubject.opponent, TargetLocator.Location.head));
			intro.shots.Add(CamShot(CamPan(intro.gameObject, "Intro - Player", playerStart + new Vector3(2, 2, -4), playerStart + new Vector3(1.5f, 1.8f, -2.5f), playerStart, 50, 50),
				2, CameraCutType.easing, 1, EasingType.easeInOut, CharacterCameraTargets.CameraSubject.player, TargetLocator.Location.chest));
			manager.introPanSequence = intro;

			CameraPanSequence monologue = CamSequence(pans, "Monologue");
			monologue.shots.Add(CamShot(CamSpot(monologue.gameObject, "Monologue - Opponent", opponentStart + new Vector3(-2, 2, -1.5f)),
				2, CameraCutType.easing, 0.5f, EasingType.easeOut, CharacterCameraTargets.CameraSubject.opponent, TargetLocator.Location.head));
			manager.monologueSequence = monologue;

			CameraPanSequence countdown = CamSequence(pans, "Countdown");
			countdown.shots.Add(CamShot(CamSpot(countdown.gameObject, "Countdown - Player Close", playerStart + new Vector3(1.8f, 1.8f, -1.2f)),
				1, CameraCutType.hardcut, 0, EasingType.easeInOut, CharacterCameraTargets.CameraSubject.player, TargetLocator.Location.chest));
			countdown.shots.Add(CamShot(CamPan(countdown.gameObject, "Countdown - Wide", center + new Vector3(0, 4, -10), center + new Vector3(4, 3, -8), center, 55, 55),
				1, CameraCutType.easing, 0.5f, EasingType.easeOut, CharacterCameraTargets.CameraSubject.none, TargetLocator.Location.root));
			countdown.shots.Add(CamShot(CamSpot(countdown.gameObject, "Countdown - Behind Player", playerStart + new Vector3(-5, 2.5f, -1)),
				1, CameraCutType.easing, 0.5f, EasingType.easeInOutMild, CharacterCameraTargets.CameraSubject.opponent, TargetLocator.Location.chest));
			manager.countdownSequences.Add(new CameraPanManager.SequenceForRound { panSequence = countdown, roundNumber = 1 });
			return pans;
		}

		/// <summary>
		/// The take-off of a flying round: the animation camera, the player's FlightCutscene (its animation camera bone,
		/// chase spot, trails, ring and speed effects), the spot it lands on, and that
		/// round's countdown shot whose events send it SwitchToAnimationCamera, FlyUp and FlyIn.
		/// </summary>
		static void CamFlight(GameObject stage, GameObject system, GameObject pans, GameObject player, int round)
		{
			// the animation camera that the cutscene crossfades to
			system.AddComponent<CameraFollowAnimation>();
			GameObject landing = Child(stage, "Flight Landing Player");
			landing.tag = "FlightCutSceneTargetPlayer";
			// on the opponent's level: flying adds no gravity and moves along the fighting axis only
			landing.transform.position = playerStart;
			landing.transform.LookAt(opponentStart);

			FlightCutscene flight = player.AddComponent<FlightCutscene>();
			GameObject bone = Child(player, "Camera Bone");
			bone.transform.localPosition = new Vector3(2, 1, -4);
			// the animation camera looks along the bone's -right, here at the player's chest
			bone.transform.localRotation = Quaternion.LookRotation(new Vector3(-2, 0, 4)) * Quaternion.Euler(0, 90, 0);
			flight.cameraAnimationBone = bone.transform;
			GameObject chase = Child(player, "Flight Chase Spot");
			chase.transform.localPosition = new Vector3(0, 0.5f, -6);
			chase.transform.localRotation = Quaternion.Euler(-10, 0, 0);
			flight.fixedSpot = chase.AddComponent<CameraFixedSpot>();
			flight.ringEffect = Child(player, "Flight Ring").AddComponent<ParticleEmitter>();
			flight.ringEffect.emit = false;
			GameObject speed = Child(player, "Flight Speed Lines");
			flight.speedEffect = speed.AddComponent<ParticleEmitter>();
			flight.speedEffect.enabled = false;
			speed.AddComponent<ParticleRenderer>().enabled = false;
			foreach (string hand in new[] { "Trail Left", "Trail Right" })
			{
				TrailRenderer trail = Child(player, hand).AddComponent<TrailRenderer>();
				Material glow = new Material(Shader.Find("Particles/Additive"));
				glow.name = "Flight Trail";
				glow.color = new Color(0.3f, 1, 0.4f, 1);
				trail.sharedMaterial = glow;
				trail.enabled = false;
			}

			// The round's countdown opens on the take-off, seen through the cutscene's cameras: the
			// player takes off for four seconds, flies in onto its spot and lands before the countdown's
			// texts; the shot can't be skipped, so the landing comes before the fight.
			CameraPanManager manager = pans.GetComponent<CameraPanManager>();
			CameraPanSequence takeoff = CamSequence(pans, "Countdown Round " + round + " Flight");
			takeoff.canSkip = false;
			CameraShot ground = CamShot(CamSpot(takeoff.gameObject, "Flight - Take-off", playerStart + new Vector3(3, 1, -4)),
				7, CameraCutType.hardcut, 0, EasingType.easeInOut, CharacterCameraTargets.CameraSubject.player, TargetLocator.Location.chest);
			ground.events.Add(new CameraShot.MessageTrigger { triggerTime = 0, messageName = "SwitchToAnimationCamera", targetTag = "Player" });
			ground.events.Add(new CameraShot.MessageTrigger { triggerTime = 0.2f, messageName = "FlyUp", targetTag = "Player" });
			ground.events.Add(new CameraShot.MessageTrigger { triggerTime = 5, messageName = "FlyIn", targetTag = "Player" });
			takeoff.shots.Add(ground);
			manager.countdownSequences.Add(new CameraPanManager.SequenceForRound { panSequence = takeoff, roundNumber = round });
		}

		static CameraPanSequence CamSequence(GameObject pans, string name)
		{
			return Child(pans, name).AddComponent<CameraPanSequence>();
		}

		static CameraShot CamShot(TargetedCameraScript script, float duration, CameraCutType cut, float cutDuration, EasingType easing,
			CharacterCameraTargets.CameraSubject subject, TargetLocator.Location target)
		{
			CameraShot shot = new CameraShot();
			script.duration = duration;
			shot.cameraScript = script;
			shot.shotDuration = duration;
			shot.cutType = cut;
			shot.cutDuration = cutDuration;
			shot.easingType = easing;
			shot.subject = subject;
			shot.target = target;
			return shot;
		}

		/// <summary>A pan from one placed point to another, each looking at lookAt; its field of view
		/// zooms from startFov to destFov.</summary>
		static CameraPanToTarget CamPan(GameObject parent, string name, Vector3 from, Vector3 to, Vector3 lookAt, float startFov, float destFov)
		{
			GameObject go = Child(parent, name);
			CameraPanToTarget pan = go.AddComponent<CameraPanToTarget>();
			pan.origin = CamPoint(go, "From", from, lookAt);
			pan.destination = CamPoint(go, "To", to, lookAt);
			pan.startFov = startFov;
			pan.destFov = destFov;
			pan.zoom = startFov != destFov;
			return pan;
		}

		static CameraFixedSpot CamSpot(GameObject parent, string name, Vector3 position)
		{
			GameObject go = Child(parent, name);
			go.transform.position = position;
			CameraFixedSpot spot = go.AddComponent<CameraFixedSpot>();
			spot.forceWorldUp = true;
			return spot;
		}

		/// <summary>
		/// The shot a construct's camera direction prefab holds (Construct.cameraDirectionPrefab):
		/// two spots over the player's shoulders, carried along with the player and aimed at the
		/// opponent; using the construct crossfades to the nearer spot and back.
		/// </summary>
		static GameObject ConstructCameraPrefab()
		{
			return Host.Prefab("Construct Camera", root =>
			{
				root.tag = "ConstructCamera";
				ConstructCamera cc = root.AddComponent<ConstructCamera>();
				cc.parentTo = ConstructCamera.PanPositionParent.player;
				cc.layer = 4;
				cc.lookTarget = ConstructCamera.LookTargetMode.targetEnemy;
				cc.characterTarget = TargetLocator.Location.chest;
				foreach (float side in new[] { -1f, 1f })
				{
					GameObject spot = Child(root, side < 0 ? "Shoulder Left" : "Shoulder Right");
					spot.transform.localPosition = new Vector3(2.5f * side, 2.2f, -3.5f);
					CameraFixedSpot s = spot.AddComponent<CameraFixedSpot>();
					s.forceWorldUp = true;
					s.duration = 0.4f;
				}
			});
		}
	}
}
