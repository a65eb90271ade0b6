/*
 * Shows this marker only once the survivor key's state is non-zero. It pulses while the specialist
 * door's state is still zero.
 */
using UnityEngine;

public class TerminalTravelSpecialistDoorUI : MonoBehaviour
{
  public Animator doorPulseAnimator;
  public AbstractInteractiveLoader survivorKey;
  public AbstractInteractiveLoader specialistDoor;

  public void Display()
  {
    if (this.survivorKey.GetState() == 0)
    {
      this.gameObject.SetActive(false);
      return;
    }
    this.gameObject.SetActive(true);

    if (this.specialistDoor.GetState() == 0)
    {
      this.doorPulseAnimator.SetTrigger("Pulse");
    }
  }
}
