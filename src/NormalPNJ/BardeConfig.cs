using UnityEngine;
using Rewired;
using src.Physics;
using src.UI;
using src.Audio;

public class BardeConfig : MonoBehaviour
{
    public PNJSkin skin;
    public GameObject[] bardes;
}
