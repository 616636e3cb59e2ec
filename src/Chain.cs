/*
 * Power blast that passes release and interrupt on to its current projectile, with parameterless
 * helpers that play chain jangle, swoosh and spawn sounds at its position.
 */
using UnityEngine;

public class Chain : PowerBlast {
	public string[] chainJangleSounds;
	public string[] swooshSounds;
	public string chainSpawnSound;
	
	protected override void OnReleaseProjectile(){
		if(!projectile){
			return;
		}
		projectile.Release();
	}

	protected override void OnInterrupt(){
		if(projectile != null){
			projectile.Interrupt();
		}
	}
	
	/// <summary>
	/// PlayJangle1 needs at least two entries in chainJangleSounds.
	/// </summary>
	void PlayJangle0(){
		ManagedAudio.GetClip(chainJangleSounds[0]).PlayOnce(transform.position);
	}
	
	void PlayJangle1(){
		ManagedAudio.GetClip(chainJangleSounds[1]).PlayOnce(transform.position);
	}

	void PlaySpawnSound(){
		ManagedAudio.GetClip(chainSpawnSound).PlayOnce(transform.position);
	}

	void PlaySwoosh(){
		if(swooshSounds != null){
			ManagedAudio.GetClip(Utils.PickRandom(swooshSounds)).PlayOnce(transform.position);
		}
	}
}
