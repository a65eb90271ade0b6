/*
 * Covers its own rectangle with a grid of translucent tiles cloned from a template and colours
 * each tile by what a camera ray through it hits on the clickable layers. Blue marks an
 * interactive, cyan a portal or a point with a portal target, green any other hit and red no hit.
 * LaunchTest first destroys every child image except the template, so it can be rerun.
 */
using UnityEngine;
using UnityEngine.UI;


public class ClicColliderTester : MonoBehaviour
{

    public int nbTestX;
    public float alpha;
    public Image testTemplate;

    public void LaunchTest() {


        Place place= FindObjectOfType<Place>();
        Camera cam = FindObjectOfType<Camera>();
       


        RectTransform rt = GetComponent<RectTransform>();

       

        // The tile size comes from the width and the row count follows the aspect ratio: width
        // 1920, height 1080 and nbTestX 96 give 20-pixel tiles and (int)(96 × 0.5625) = 54 rows.
        int interSize = (int)(rt.sizeDelta.x / nbTestX);
        int nbTestY = (int)(nbTestX * (rt.sizeDelta.y / rt.sizeDelta.x));

        int clicLayer = LayerMask.GetMask(new string[] { "Decors", "PNJ", "OnlyCliquable" });

        testTemplate.rectTransform.sizeDelta = new Vector2(interSize, interSize);

        foreach(Image img in GetComponentsInChildren<Image>()) {
            if (img.GetInstanceID() != testTemplate.GetInstanceID()) {

                DestroyImmediate(img.gameObject);
            }
        }

        // Both bounds are inclusive, so that example yields 97 × 55 tiles, with the template
        // reused as the first tile.
        for (int x = 0; x <= nbTestX; x++)
        {
            for (int y = 0; y <= nbTestY; y++)
            {
                Image testImg;

                if (x == 0 && y == 0) {
                    testImg = testTemplate;
                }
                else {
                    testImg = Instantiate(testTemplate, testTemplate.transform.parent);
                }

                // Tiles step right and down from the template, and each tile's position is passed
                // to the camera as the screen point for the ray.
                testImg.rectTransform.position = testTemplate.rectTransform.position + new Vector3(x * interSize, -y * interSize, 0);

                if (Physics.Raycast(cam.ScreenPointToRay(testImg.rectTransform.position), out RaycastHit hit, float.MaxValue, clicLayer))
                {
                    if (hit.collider.GetComponent(typeof(AbstractInteractive)) != null)
                    {
                        testImg.color = ComputeColor(Color.blue);
                    }
                    else if (hit.collider.GetComponent(typeof(Portal)) != null || place.SearchPortalTarget(hit.point) != null)
                    {
                        testImg.color = ComputeColor(Color.cyan);
                    }
                    else
                    {
                        testImg.color = ComputeColor(Color.green);
                    }
                }
                else
                {
                    testImg.color = ComputeColor(Color.red);
                }
            }

        }

        


    }

    private Color ComputeColor(Color color) {
        return new Color(color.r, color.g, color.b, alpha);
    }
}
