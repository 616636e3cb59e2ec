/*
 * Once the fighters exist, it follows the main camera every frame and rebuilds an axis frame. X is
 * the camera's right projected onto the player-to-enemy line and flattened, Y is up, and Z is
 * their cross product.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Determines the direction of the fight.
/// </summary>
public class FightingAxis : MonoBehaviour
{
	private Transform trans, viewpoint;
	private CombatPhase combat;
	private Vector3 ux = Vector3.right, uy = Vector3.up, uz = Vector3.forward;
	
	public Vector3 xAxis{get{return ux;}}
	public Vector3 yAxis{get{return uy;}}
	public Vector3 zAxis{get{return uz;}}
	
	IEnumerator Start()
	{
		trans = transform;
		combat = GameObject.FindWithTag("CombatPhase").GetComponent<CombatPhase>();
		yield return combat.WaitForFighters();
		viewpoint = Camera.main.transform;
		
		StartCoroutine("Recalculate");
	}
	
	IEnumerator Recalculate()
	{
		while(true)
		{
			trans.position = viewpoint.position;
			Vector3 diff = combat.enemyTrans.position - combat.playerTrans.position;
			// A squared length of 0.01 means fighters closer than 0.1 horizontally keep the
			// previous axes rather than normalizing a near-zero vector.
			if(Utils.FlattenY(diff).sqrMagnitude > 0.01f)
			{
				ux = Utils.FlattenY(Vector3.Project(viewpoint.right, diff)).normalized;
				uy = Vector3.up;
				uz = Vector3.Cross(ux, uy);
			}

			yield return null;
		}
	}
}
