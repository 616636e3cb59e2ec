/*
 * Base state machine for level phases. Setting running to true clears the completed and failed
 * flags and calls OnActivate. Setting completed or failed to true stops the phase, runs its hook
 * and starts the phases listed in unlocks or unlockOnFailure. The setters act only when the value
 * changes, so repeating the same assignment runs no hooks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class LevelPhase : MonoBehaviour {

	private bool _completed = false;
	private bool _failed = false;
	
	public List<LevelPhase> unlocks;
	public List<LevelPhase> deactivates;
	public List<LevelPhase> unlockOnFailure;
	
	protected CameraControl _cameraControl;
	public bool _running = false;
	
	public bool completed {
		get {
			return _completed;
		}
		set {
			if(_completed != value) {
				_completed = value;
				if(_completed) Complete();
			}
		}
	}
	
	public bool failed {
		get {
			return _failed;
		}
		set {
			if(_failed != value) {
				_failed = value;
				if(_failed) Fail();
			}
		}
	}
	
	protected CameraControl cameraControl {
		get {
			if(_cameraControl == null) {
				_cameraControl = GameObject.FindWithTag("CameraSystem").GetComponentInChildren<CameraControl>();
			}
			return _cameraControl;
		}
	}
	
	public bool running {
		get { return _running; } 
		set {
			if(_running != value) {
				_running = value;
				UpdateRunning();
			}
		}
	}
	
	private void UpdateRunning() {
		if(_running) {
			completed = false;
			failed = false;
			OnActivate();
		}
		else OnDeactivate();
	}
	
	private void Complete() {
		// The phase stops first, so OnDeactivate runs before OnCompleted and before the next
		// phases activate.
		running = false;
		OnCompleted();
		
		foreach(LevelPhase next in unlocks)
			next.running = true;
		
		foreach(LevelPhase prev in deactivates)
			prev.running = false;
	}
	
	private void Fail() {
		running = false;
		OnFailure();
		
		foreach(LevelPhase next in unlockOnFailure)
			next.running = true;
	}
	
	private void Start() {
		StartCoroutine("OnStart");
	}
	
	private IEnumerator OnStart() {
		Initialize();
		
		// A frame passes after Initialize before a phase already marked running activates.
		yield return null;
		
		if(_running) {
			completed = false;
			failed = false;
			OnActivate();
		}
		
		if(_completed) Complete();
	}
	
	public void Reset() {
		
		completed = false;
		failed = false;
		// The field is written directly, so no OnDeactivate runs during a reset; OnStart then
		// calls Initialize again.
		_running = false;
		
		OnReset();
		
		StartCoroutine("OnStart");
	}
	
	public virtual void Initialize() {
	}
	
	public virtual void OnActivate() {
	}
	
	public virtual void OnDeactivate() {
	}
	
	public virtual void OnCompleted() {
	}
	
	public virtual void OnFailure() {
	}
	
	public virtual void OnReset() {
	}
}
