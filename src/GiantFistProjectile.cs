/*
 * Projectile that flies at the character whose tag is opposite the owner's: on init it picks that
 * target, builds a cubic Bezier from its own position, and scales itself and its particle emitters
 * in while Operate runs the flight. Operate follows the curve, then the mirrored repeat from
 * Bezier.RepeatMirrored, then flies straight along the last tangent with no end. Any trigger
 * contact harms a valid enemy and then deselects.
 */
using UnityEngine;
using System.Collections;

public class GiantFistProjectile:ConstructProjectile{

	Transform opponentTrans;
	Bezier path;
	public float speed=1.0f;
	public float pathPrecision=75f;

	protected override void InitProjectile(){
		//curve a bit around the target
		//then move straight on in the final direction
		GameObject opponent= (owner.tag=="Player") ? GameObject.FindGameObjectWithTag("Opponent") : GameObject.FindGameObjectWithTag("Player");

		TargetLocator lctr=opponent.GetComponent<TargetLocator>();
		// Aims at the TargetLocator's chest when the opponent has one, otherwise at the opponent's
		// root transform.
		opponentTrans = (lctr==null) ? opponent.transform : lctr.chest;

		path=GeneratePath();
		StartCoroutine("ScaleIn");
		StartCoroutine("Operate");
	}

	Bezier GeneratePath(){
		Vector3 origin=trans.position;
		Vector3 toOpponent=(opponentTrans.position-origin);
		
		// Projecting onto the owner's forward and up axes (a projection ignores the sign of -up)
		// keeps toOpponent minus its sideways part; with the owner facing +z, up +y and toOpponent
		// (3,-1,10), endPoint is (0,-1,10) and its length is about 10.05.
		Vector3 fwdProj=Vector3.Project(toOpponent, owner.transform.forward);
		Vector3 upProj=Vector3.Project(toOpponent, -owner.transform.up);
		
		Vector3 endPoint=fwdProj+upProj;

		if(range>0){
			endPoint=Utils.ClampVector(endPoint, range);
		}

		Vector3 destination=origin+endPoint;

		float length=endPoint.magnitude;
		
		Quaternion deltaRot=Quaternion.FromToRotation(trans.forward, endPoint.normalized);
		
		Vector3 mirrored=deltaRot*toOpponent.normalized;
		
		// Both handles sit 0.35 of the chord length from their ends, about 3.5 units in that
		// example; the curve leaves along the projectile's forward and arrives along mirrored, the
		// opponent direction turned by the same rotation that takes forward onto the chord.
		Vector3 controlPoint1=origin+trans.forward*length*0.35f;
		Vector3 controlPoint2=destination-mirrored*length*0.35f;
		return new Bezier(origin, controlPoint1, controlPoint2, destination, pathPrecision);
	}

	IEnumerator Operate(){
		yield return StartCoroutine("FollowBezier", path);
		path=Bezier.RepeatMirrored(path);
		yield return StartCoroutine("FollowBezier", path);
		
		//move in final direction
		Vector3 dir=(path.destination-path.controlPoint2).normalized;
		StartCoroutine("MoveStraight", dir);
	}

	IEnumerator ScaleInPEM(ParticleEmitter p){

		float srcMin=p.minSize*0.5f;
		float srcMax=p.maxSize*0.5f;

		float dstMin=p.minSize;
		float dstMax=p.maxSize;

		Timer timer=new Timer(0.01f);
		while(timer){
			if(p){
				p.minSize=Mathf.Lerp(srcMin, dstMin, timer.progress);
				p.maxSize=Mathf.Lerp(srcMax, dstMax, timer.progress);
			}
			yield return null;
		}

		if(p){
			p.minSize=dstMin;
			p.maxSize=dstMax;
		}
	}
	
	IEnumerator ScaleIn(){
		Vector3 src=Vector3.one*0.01f;
		Vector3 dst=Vector3.one;
		trans.localScale=src;

		ParticleEmitter[] pems=GetComponentsInChildren<ParticleEmitter>();
		foreach(ParticleEmitter p in pems){
			StartCoroutine(ScaleInPEM(p));
		}
		
		Timer timer=new Timer(0.5f);
		while(timer){
			trans.localScale=Vector3.Lerp(src, dst, timer.progress);
			yield return null;
		}
		trans.localScale=Vector3.one;
	}

	IEnumerator FollowBezier(Bezier b){

		float progress=0f;
		while(progress<1f){
			float tRep=b.Reparameterize(progress, 12);
			trans.position=b.Evaluate(tRep);
			trans.forward=b.Derivative(tRep);
			// Progress grows by speed divided by curve length each second, so a pass of length 10
			// at speed 1 takes about 10 seconds.
			progress+=speed*Time.deltaTime/b.length;
			yield return null;
		}
		yield break;
	}

	IEnumerator MoveStraight(Vector3 direction){
		trans.forward=direction;
		while(true){			
			trans.position=trans.position+speed*Time.deltaTime*direction;
			yield return null;
		}
	}

	void OnTriggerEnter(Collider other){
		GameObject trg=other.gameObject;
		if(trg.tag=="Player" || trg.tag=="Opponent"){
			if(trg.tag!=owner.tag){
				CharacterCombatController ccc=trg.GetComponent<CharacterCombatController>();
				if(ccc!=null){
					Harm(ccc);
				}
			}
		}
		Deselect();
	}

	protected override IEnumerator OnDeselect(){
		DestroyParticleEmitters();
		DestroyPhysics();
		yield return WaitForNoParticles();
	}

	void OnDrawGizmosSelected(){
		if(path!=null){
			DrawBezier(path, 50f);
			Gizmos.color=Color.black;
			Gizmos.DrawLine(path.destination, trans.position);
		}
	}

	void DrawBezier(Bezier b, float precision){
		Color original=Gizmos.color;
		for(float f=0; f<precision; f++){
			Gizmos.DrawLine(b.Evaluate(f/precision), b.Evaluate((f+1f)/precision));
		}
		Gizmos.DrawLine(b.origin, b.controlPoint1);
		Gizmos.DrawLine(b.controlPoint2, b.destination);
		Gizmos.color=Color.grey;
		Gizmos.DrawLine(b.origin, b.destination);
		Gizmos.color=original;
	}
}
