using UnityEngine;
using UnityEngine.UI;

public class RuneUI : MonoBehaviour {
    public Image img;
    public float runeScale;

    public void Show(RuneData runeData) {
        gameObject.SetActive(true);
        img.sprite = runeData.GetSmallRune();
        // SetNativeSize resets the size from the sprite on each Show, so the scale-up does not
        // accumulate.
        img.SetNativeSize();
        if (runeScale > 0) {
            //SetNativeSize perturbe le scale. il faut donc ajuster apres pour que le resultat soit homogene
            img.rectTransform.sizeDelta *= 1.2f;
        }
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public bool IsDisplayed() {
        return gameObject.activeSelf;
    }
}
