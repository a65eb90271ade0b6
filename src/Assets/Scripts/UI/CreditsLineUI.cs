/*
 * Holds the rect and text slots that CreditsUI positions and fills for one credits line.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsLineUI : MonoBehaviour {

    public RectTransform rect;
    public Text[] text;

}
