/*
 * Styles one tooltip text line: annotation lines get the italic color and font, and other lines
 * get the standard ones, always with the caller's alpha. RefreshAlpha later changes only the
 * opacity and keeps the color.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolTipTextUI : MonoBehaviour {

    public RectTransform textRect;
    public Text text;
    public Color stdColor;
    public Color italicColor;
    public FontDefinition defaultFont;
    public FontDefinition italicFont;

    public void UpdateFont(bool isAnnotation, float alpha, I18nType type) {
        Font usedFont;
        if (isAnnotation) {
            text.color = new Color(italicColor.r, italicColor.g, italicColor.b, alpha);
            usedFont = italicFont.GetFont(type);
        } else {
            text.color = new Color(stdColor.r, stdColor.g, stdColor.b, alpha);
            usedFont = defaultFont.GetFont(type);
        }
        // The font is reassigned only when the chosen instance differs, so repeated calls with the
        // same font leave the Text untouched.
        if(text.font == null || text.font.GetInstanceID() != usedFont.GetInstanceID()) {
            text.font = usedFont;
        }
    }

    public void RefreshAlpha(float alpha) {
        // The exact float comparison skips the color write when the alpha is already the requested
        // value.
        if (text.color.a != alpha) {
            text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
        }
    }

}
