using UnityEngine;

/**
 * Permet de gerer l'ensemble des collisions du joueur
 * notement les switch, les pnj et les gardes patouilleurs
 */
public class PlayerCollisionTrigger : MonoBehaviour {

	/**
	 * Detection des collisions
	 */
	public void OnTriggerEnter(Collider otherCollider) {
		// First contact goes through the same handling as staying, so it acts in the frame of
		// entry.
		this.OnTriggerStay (otherCollider);
	}

	/**
	 * Detection des collisions
	 */
	public void OnTriggerStay (Collider otherCollider) {
		// Les Switch
		InvisibleSwitch invisibleSwitch = otherCollider.GetComponentInParent<InvisibleSwitch>();
		// Priority is switch, then PNJ, then guard. Only the first match is handled per call.
		if (invisibleSwitch != null) {
			invisibleSwitch.Trigger ();
			return;
		}

		// Les PNJ 
		PNJ pnj = otherCollider.GetComponentInParent<PNJ>();
		// A collider outside a PNJ hierarchy can still reach its PNJ through a PnjCollider.
		if (pnj == null) {
			PnjCollider pnjCollider = otherCollider.GetComponentInParent<PnjCollider> ();
			if (pnjCollider != null) {
				pnj = pnjCollider.pnj;
			}
		}
		if (pnj != null) {
			pnj.OnPlayerCollision ();
			return;
		}

		// Les gardes patrouilleurs
		Guard patrolGuard = otherCollider.GetComponentInParent<Guard> ();
		if (patrolGuard != null) {
			patrolGuard.OnPlayerCollision ();
			return;
		}
	}
}
