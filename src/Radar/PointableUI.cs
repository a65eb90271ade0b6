/*
 * Abstract pointer target whose subclasses decide hover, forced-cursor and tooltip behaviour; its
 * id is its GameObject's.
 */
using UnityEngine;

public abstract class PointableUI : MonoBehaviour
{
    public abstract void OnPointerEnter();
    public abstract bool ForceCusorOn();
    public abstract bool DisplayToolTip();

    public int GetInstanceId()
    {
        return this.gameObject.GetInstanceID();
    }
}
