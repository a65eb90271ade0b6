/*
 * Stores a PNJSkin and an array of GameObjects, and defines no behaviour.
 */
using UnityEngine;
using Rewired;

public class BardeConfig : MonoBehaviour
{
    public PNJSkin skin;
    public GameObject[] bardes;
}
