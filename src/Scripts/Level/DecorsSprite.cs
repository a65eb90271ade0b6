/*
 * Fills this object's Image with the sprite that LevelColors returns for spriteId and enables it,
 * so Init needs the level's colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class DecorsSprite : MonoBehaviour
{
    public int spriteId;

    public void Init(LevelColors levelColors)
    {
        Image image = GetComponent<Image>();
        image.sprite = levelColors.GetSprite(spriteId);
        image.enabled = true;

    }
}
