/*
 * Base behaviour for a spawned construct: it stays disabled and transparent from Awake until
 * Select hands it an owner, colliders to ignore and a spawn bone, then fades in and runs the
 * subclass OnSelect hook. StartUsing and StopUsing switch lethality and the in-use flags around
 * the OnStartUsing and OnStopUsing hooks. Harm applies damage only while lethal, then spawns hit
 * or block effects, plays sounds and may shake the camera. Deselect stops use, fades out, waits
 * for every fade to end and destroys the object. Subclasses plug in through the protected virtual
 * message-sink methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class Construct : MonoBehaviour {
	
	/// <summary>
	/// Decides which hits shake the camera in Harm, by the victim's tag: "Player" or "Opponent".
	/// </summary>
	public enum CameraShakeMode {
		neverShake,
		shakeWhenPlayerHit,
		shakeWhenEnemyHit,
		alwaysShakeWhenHit
	}
	
	/// <summary>
	/// ConstructSlot treats every mode other than oneShot as draining energy each frame instead of
	/// once.
	/// </summary>
	public enum InteractionType {
		requiresHold,
		oneShot,
		repeatUntilRelease
	}
	public string constructID = "(undefined)";
	public InteractionType interactionType = InteractionType.oneShot;
	public bool canInterrupt = true;
	public bool interruptable = true;
	public float scareRange = 3.0f;
	public int toppleHits = 0;
	public float fadeInTime = 0.3f;
	public float fadeOutTime = 0.7f;
	public float damage = 10.0f;
	public DamageType damageType = DamageType.blunt;
	public float preferredRange = 5.0f;
	public float startAlpha = 0.0f;
	/// <summary>
	/// Moves that ConstructAttachment blocks on its victim for as long as it is attached.
	/// </summary>
	public MoveType[] preventMoves = new MoveType[] { MoveType.move, MoveType.jump, MoveType.crouch, MoveType.sideStep };
	public float shakePower = 0.1f;
	public string[] selectionAnimations;
	public string[] idleAnimations;
	public string[] usageAnimations;
	public string[] selectionSounds;
	public string[] useSounds;
	public string[] impactSounds;
	public string[] blockSounds;
	AnimationState _currentUsageAnimation;
	public Transform effectsSpawnPoint;
	public GameObject hitEffect;
	public GameObject blockEffect;
	public CameraShakeMode cameraShakeMode = CameraShakeMode.shakeWhenPlayerHit;
	public GameObject cameraDirectionPrefab;
	protected ConstructCamera cameraDirection;
	protected Transform _cam;
	protected CameraShaker _shaker;
	private GameObject _owner;
	private Collider[] _ignoredColliders;
	protected Transform _spawnBone;
	/// <summary>
	/// Lazily looked up by the "MainCamera" tag on first read and cached after that.
	/// </summary>
	protected Transform cam {
		get {
			if (_cam == null) {
				_cam = GameObject.FindWithTag("MainCamera").transform;
			}
			return _cam;
		}
		set {
			_cam = value;
		}
	}
	/// <summary>
	/// Lazily taken from the object tagged "CameraSystem" on first read.
	/// </summary>
	protected CameraShaker shaker {
		get {
			if (_shaker == null) {
				_shaker = GameObject.FindWithTag("CameraSystem").GetComponent<CameraShaker>();
			}
			return _shaker;
		}
		set {
			_shaker = value;
		}
	}
	public GameObject owner {
		get {
			return _owner;
		}
	}
	public Collider[] ignoredColliders {
		get {
			return _ignoredColliders;
		}
	}
	public Transform spawnBone {
		get {
			return _spawnBone;
		}
	}
	protected Transform trans;
	private bool deselecting = false;
	private bool _isLethal = false;
	private bool _interrupted = false;
	private bool _inUse = false;
	protected bool _inOperation = false;
	/// <summary>
	/// Number of FadeAlpha coroutines still running; fading is true while this is above zero.
	/// </summary>
	private int _fading = 0;
	private bool fadeInterrupted = false;	
	/// <summary>
	/// Maps each child material to its authored alpha, so FadeIn knows what alpha to restore.
	/// </summary>
	public Dictionary<Material, float> fadingMaterials = new Dictionary<Material, float>();
	public bool isLethal {
		get {
			return _isLethal;
		}
	}
	public bool interrupted {
		get {
			return _interrupted;
		}
	}
	public bool inOperation {
		get {
			return _inOperation;
		}
	}
	public bool isDeselected {
		get {
			return deselecting;
		}
	}
	protected bool inUse {
		get {
			return _inUse;
		}
	}
	protected bool fading {
		get {
			return _fading > 0;
		}
	}
	/// <summary>
	/// The component starts disabled so OnEnable runs only once Select enables it. Each material's
	/// authored alpha is stored before it is overwritten with startAlpha, and the ContainsKey check
	/// keeps a material from being recorded twice.
	/// </summary>
	void Awake () {
		enabled = false;
		trans = transform;
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mr in meshRenderers) {
			Material[] mats = mr.materials;
			foreach (Material m in mats) {
				if (!fadingMaterials.ContainsKey(m)) {
					Color c = m.GetColor();
					float origAlpha = c.a;
					c.a = startAlpha;
					m.SetColor(c);
					fadingMaterials.Add(m, origAlpha);
				}
			}
		}
		if (cameraDirectionPrefab != null) {
			GameObject d = (GameObject) Instantiate(cameraDirectionPrefab, Vector3.zero, Quaternion.identity);
			cameraDirection = d.GetComponent<ConstructCamera>();
		}
	}
	
	void OnEnable() {
		// Ignore all collisions of own colliders as well as colliders of owner
		if(_ignoredColliders != null && (ignoredColliders.Length > 0)) {
			Collider[] ownColliders = GetComponentsInChildren<Collider>();
			foreach(Collider col in ignoredColliders) {
				foreach(Collider ownCol in ownColliders) {
					Physics.IgnoreCollision(col, ownCol);
				}
			}
		}
	}
	
	public AnimationState currentUsageAnimation {
		get { return _currentUsageAnimation; }
		set { _currentUsageAnimation = value; }
	}
	
	/// <summary>
	/// Activates the construct
	/// </summary>
	/// <param name="spawner">The game object that spawned the construct</param>
	public void Select(GameObject spawner, Collider[] colliders, Transform spawnTransform) {
		// These must be stored before enabled is set below, because enabling fires OnEnable, which
		// reads the ignored colliders.
		_owner = spawner;
		_ignoredColliders = colliders;
		_spawnBone = spawnTransform;
		
		if(selectionSounds.Length > 0) {
			ManagedAudio.GetClip(Utils.PickRandom(selectionSounds)).PlayOnce(gameObject, true);
		}
		enabled = true;
		
		// Start rising up
		StartCoroutine(FadeIn());
		
		StartCoroutine(OnSelect());
	}
	
	public Coroutine StartUsing() {
		return StartCoroutine(StartUsingImpl());
	}
	
	IEnumerator StartUsingImpl() {
		// A second call while already in use does nothing, so the camera hook and the hook below
		// run once per use.
		if(inUse)
			yield break;
		if(cameraDirection != null) {
			cameraDirection.OnStartUsing();
		}
		_inUse = true;
		_inOperation = true;
		// Clears any earlier interrupt so SpawnProjectile and ReleaseProjectile work again in this
		// use.
		_interrupted = false;
		SetLethal();
		yield return StartCoroutine(OnStartUsing());
	}
	
	public Coroutine StopUsing() {
		return StartCoroutine(StopUsingImpl());
	}
	
	IEnumerator StopUsingImpl() {
		if(!inUse)
			yield break;
		if(cameraDirection != null) {
			cameraDirection.OnStopUsing();
		}
		_inUse = false;
		_inOperation = false;
		SetNonLethal();
		yield return StartCoroutine(OnStopUsing());
	}
	
	public bool ResumeUsing() {
		// The in-use flag is set only when the subclass accepts; the base hook refuses, so it
		// stays false.
		bool result = OnResumeUsing();
		if(result) {
			_inUse = true;
		}
		return result;
	}
	
	public void Interrupt() {
		Interrupt(false);
	}
	
	public void Interrupt(bool forceInterrupt) {
		// A non-interruptable construct ignores the call unless forceInterrupt is true.
		if(!interruptable && !forceInterrupt)
			return;
		_interrupted = true;
		if(inUse) {
			StopUsing();
		}
		OnInterrupt();
	}
	
	protected IEnumerator FadeIn() {
		// If a fade is still running, the flag makes every running FadeAlpha leave its loop, and
		// one frame is waited out before new fades start.
		if(fading) {
			fadeInterrupted = true;
			yield return null;
		}
		foreach(KeyValuePair<Material, float> matAlpha in fadingMaterials) {
			StartCoroutine(FadeAlpha(matAlpha.Key, matAlpha.Value, fadeInTime));
		}
		while(fading) {
			yield return null;
		}
	}
	
	protected IEnumerator FadeOut() {
		if(fading) {
			fadeInterrupted = true;
			yield return null;
		}
		foreach(KeyValuePair<Material, float> matAlpha in fadingMaterials) {
			StartCoroutine(FadeAlpha(matAlpha.Key, 0.0f, fadeOutTime));
		}
		while(fading) {
			yield return null;
		}
	}
	
	/// <summary>
	/// Lerps one material's colour from its current value to the target alpha over duration. On
	/// normal completion it snaps exactly to the target. When interrupted it leaves the colour
	/// where it is.
	/// </summary>
	IEnumerator FadeAlpha(Material m, float targetAlpha, float duration) {
		_fading++;
		Color from = m.GetColor();
		Color to = from;
		to.a = targetAlpha;
		Timer t = new Timer(duration);
		while(t && (!fadeInterrupted)) {
			Color newColor = Color.Lerp(from, to, t.progress);
			m.SetColor(newColor);
			yield return null;
		}
		if(!fadeInterrupted) {
			m.SetColor(to);
		}
		else {
			// The last interrupted fade clears the flag, so every fade running that frame stops.
			if(_fading == 1)
				fadeInterrupted = false;
		}
		_fading--;
	}
	
	/// <summary>
	/// Deactivates the construct
	/// </summary>
	public Coroutine Deselect() {
		return StartCoroutine(DeselectImpl());
	}
	
	/// <summary>
	/// Repeat calls return at once, so teardown runs once. FadeOut runs in parallel with
	/// OnDeselect, and the object is destroyed only after every fade has finished.
	/// </summary>
	IEnumerator DeselectImpl() {
		if(deselecting)
			yield break;
		deselecting = true;
		if(inUse) {
			StopUsing();
		}
		
		StartCoroutine(FadeOut());
		
		yield return StartCoroutine(OnDeselect());
		if(cameraDirection != null) {
			cameraDirection.OnDeselect();
		}
		while(fading) {
			yield return null;
		}
		Utils.SafeDestroy(gameObject);
	}
	
	public void SetLethal() {
		_isLethal = true;
	}
	
	public void SetNonLethal() {
		_isLethal = false;
	}

	
	#region MessageSink
	protected virtual IEnumerator OnSelect() { yield break; }
	protected virtual IEnumerator OnDeselect() { yield break; }
	protected virtual IEnumerator OnStartUsing() { yield break; }
	protected virtual IEnumerator OnStopUsing() { yield break; }
	protected virtual void OnSpawnProjectile() {}
	protected virtual void OnReleaseProjectile() {}
	protected virtual bool OnResumeUsing() {
		return false;
	}
	protected virtual void OnInterrupt() {}
	protected virtual void OnBreakFreeze() {}
	#endregion
	
	protected void SpawnProjectile() {
		// Once interrupted, projectile hooks are skipped until the next StartUsing clears the
		// flag.
		if(interrupted)
			return;
		OnSpawnProjectile();
	}
	
	protected void ReleaseProjectile() {
		if(interrupted)
			return;
		OnReleaseProjectile();
	}

	protected void BreakFreeze() {
		OnBreakFreeze();
	}
	
	protected void SpawnEffect(GameObject effect) {
		SpawnEffect(effect, effectsSpawnPoint);
	}
	
	/// <summary>
	/// The effect is pulled a quarter of the way toward the main camera. For example, a spawn point
	/// at (0,0,0) with the camera at (0,0,8) places the effect at (0,0,2).
	/// </summary>
	protected void SpawnEffect(GameObject effect, Transform spawnPoint) {
		if(effect == null || spawnPoint == null)
			return;
		Vector3 camOffset = (Camera.main.transform.position - spawnPoint.position) * 0.25f;
		Instantiate(effect, spawnPoint.position + camOffset, spawnPoint.rotation);
	}
	
	protected void SpawnEffect(GameObject effect, Vector3 spawnPosition, Quaternion spawnRotation) {
		if(effect == null)
			return;
		Vector3 camOffset = (Camera.main.transform.position - spawnPosition) * 0.25f;
		Instantiate(effect, spawnPosition + camOffset, spawnRotation);
	}
	
	protected DamageResult Harm(CharacterCombatController ccc) {
		return Harm(ccc, effectsSpawnPoint);
	}
	
	/// <summary>
	/// When spawnPoint is null, the position stays Vector3.zero, and the full overload then skips
	/// the visual effect.
	/// </summary>
	protected DamageResult Harm(CharacterCombatController ccc, Transform spawnPoint) {
		Vector3 spawnPos = Vector3.zero;
		Quaternion spawnRot = Quaternion.identity;
		if(spawnPoint != null) {
			spawnPos = spawnPoint.position;
			spawnRot = spawnPoint.rotation;
		}
		return Harm(ccc, spawnPos, spawnRot, true, 1.0f);
	}
	
	protected DamageResult Harm(CharacterCombatController ccc, Vector3 spawnPosition, Quaternion spawnRotation, bool playSound, float forceFactor) {
		// A non-lethal construct deals no damage and returns ignored.
		if(!isLethal)
			return DamageResult.ignored;
		
		DamageResult r = ccc.DoHarm(damage, damageType, toppleHits, canInterrupt, forceFactor);
		// Ignored or cooldown results stop here, so they produce no effect, sound or shake.
		if((r == DamageResult.ignored) || (r == DamageResult.cooldown))
			return r;
		
		if(spawnPosition != Vector3.zero) {
			if(r == DamageResult.success) {
				SpawnEffect(hitEffect, spawnPosition, spawnRotation);
			}
			else if(r == DamageResult.blocked) {
				SpawnEffect(blockEffect, spawnPosition, spawnRotation);
			}
		}
		
		if(playSound) {
			// Only success and blocked pick a sound list; any other result leaves this empty
			// array, and no sound plays.
			string[] sounds = new string[]{};
			switch(r) {
			case DamageResult.success:
				sounds = impactSounds;
				break;
			case DamageResult.blocked:
				sounds = blockSounds;
				break;
			}
			if(sounds.Length > 0) {
				if(ccc == null) {
					Debug.LogWarning("No CharacterCombatController found!");
				}
				else if(ccc.gameObject == null) {
					Debug.LogWarning("No GameObject found!");
				}
				else {
					string sound = Utils.PickRandom(sounds);
					ManagedClip clip = ManagedAudio.GetClip(sound);
					if(clip != null) {
						clip.PlayOnce(ccc.gameObject);
					}
				}
			}
		}
		
		string tag = ccc.gameObject.tag;
		bool doShake = false;
		switch(cameraShakeMode) {
			case CameraShakeMode.shakeWhenEnemyHit:
				if(tag == "Opponent")
					doShake = true;
				break;
			case CameraShakeMode.shakeWhenPlayerHit:
				if(tag == "Player")
					doShake = true;
				break;
			case CameraShakeMode.alwaysShakeWhenHit:
				doShake = true;
				break;
			case CameraShakeMode.neverShake:
				break;
		}
		if(doShake)
			CameraShake();

		return r;
	}
	
	/// <summary>
	/// Shake strength falls off with squared distance from the camera. At 20 units the factor is
	/// 100/400 = 0.25. Within 10 units the factor reaches 1 or more and is clamped to 1, and a zero
	/// distance gives infinity, which is also clamped to 1.
	/// </summary>
	protected void CameraShake() {
		const float maxDistance = 10.0f;
		float sqrDistance = Vector3.SqrMagnitude(cam.position - trans.position);
		float shakeFactor = (maxDistance * maxDistance) / sqrDistance;
		shakeFactor = Mathf.Clamp(shakeFactor, 0.0f, 1.0f);
		shaker.Shake(shakePower * shakeFactor);
	}
	
	public void DestroyPhysics() {
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach(Collider c in colliders) {
			Destroy(c);
		}
		Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody rb in rigidbodies) {
			Destroy(rb);
		}
	}
	
	public void DestroyParticleEmitters() {
		// Emitters stop emitting, and their animators are set to autodestruct, so particles
		// already alive can finish.
		ParticleAnimator[] animators = GetComponentsInChildren<ParticleAnimator>();
		foreach(ParticleAnimator pa in animators) {
			pa.autodestruct = true;
		}
		ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();
		foreach(ParticleEmitter pe in emitters) {
			pe.emit = false;
		}
	}
	
	public Coroutine WaitForNoParticles() {
		return StartCoroutine(WaitForNoParticlesImpl());
	}
	
	/// <summary>
	/// Checks every frame until no surviving emitter has a live particle. Destroyed emitters are
	/// skipped through the null check.
	/// </summary>
	IEnumerator WaitForNoParticlesImpl() {
		ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();
		bool hasParticles = true;
		while(hasParticles) {
			hasParticles = false;
			foreach(ParticleEmitter pe in emitters) {
				if((pe != null) && (pe.particleCount > 0)) {
					hasParticles = true;
					break;
				}
			}
			yield return null;
		}
	}
}
