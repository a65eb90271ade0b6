/*
 * Latches a flag when any of the listed PNJs is inside this trigger volume, recognised either
 * directly from a collider or through a PnjCollider that points to the PNJ. Unity calls
 * OnTriggerStay for every collider staying in the trigger on each physics step. The flag stays set
 * until Reset clears it.
 */
using UnityEngine;

public class PNJSynchronizerTrigger : MonoBehaviour
{
    public PNJ[] pnjs;

    private bool triggered;

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset.
    /// </summary>
    public void Reset(){
        triggered = false;
    }
    public bool IsTriggered(){
        return triggered;
    }

    public void OnTriggerStay(Collider other)
    {
        PNJ pnj = other.GetComponent<PNJ>();
        if (pnj == null){
            PnjCollider pnjCollider = other.GetComponent<PnjCollider>();
            if (pnjCollider != null){
                pnj = pnjCollider.pnj;
            }
        }

        if (pnj != null){
            foreach (PNJ p in pnjs){
                // PNJs are matched by instance id; the first match sets the flag and ends the
                // scan.
                if (pnj.GetInstanceID() == p.GetInstanceID()){
                    triggered = true;
                    break;
                }
            }
        }
    }
}
