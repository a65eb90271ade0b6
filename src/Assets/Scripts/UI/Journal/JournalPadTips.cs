/*
 * Each frame, shows the pad button hints for assign, annotation and delete. Each pair of picto and
 * button is shown according to its flag, and the button sprite matches the current controller
 * type.
 */
using UnityEngine;
using UnityEngine.UI;
using static InputsController;

public class JournalPadTips : MonoBehaviour
{

    public Image assignPicto;
    public Image assignButton;
    public Sprite[] assignIndics;

    public Image annotationPicto;
    public Image annotationButton;
    public Sprite[] annotationIndics;

    public Image deletePicto;
    public Image deleteButton;
    public Sprite[] deleteIndics;

    public void Loop(bool displayAssign, bool displayAnnotation, bool displayDelete)
    {
        ControllerType type = GameController.GetInstance().GetInputsController().GetControllerType();

        // The whole hint panel is hidden for mouse input, but the sprites are still updated below.
        gameObject.SetActive(type != ControllerType.MOUSE);

        // The controller type's integer value indexes each Indics array. Every array therefore
        // needs an entry for every ControllerType value, MOUSE included.
        assignButton.sprite = assignIndics[(int)type];
        assignPicto.gameObject.SetActive(displayAssign);
        assignButton.gameObject.SetActive(displayAssign);

        annotationButton.sprite = annotationIndics[(int)type];
        annotationPicto.gameObject.SetActive(displayAnnotation);
        annotationButton.gameObject.SetActive(displayAnnotation);

        deleteButton.sprite = deleteIndics[(int)type];
        deletePicto.gameObject.SetActive(displayDelete);
        deleteButton.gameObject.SetActive(displayDelete);
    }
}
