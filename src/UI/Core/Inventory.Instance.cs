/*
 * Holds the small UI parts of the inventory screen: a compass that turns toward north from the
 * current camera zone, and three roll buttons. The buttons step through items, close the
 * inventory, or combine the selected item with a waiting receiver. The Inventory drives each
 * button's Init, Loop and Resume, and each click goes back to it through GameController (PrevItem,
 * NextItem, Close, TryCombine). Buttons act only on a UI click and refuse hover during a drag;
 * controller glyphs and close images depend on whether the input is mouse.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryBoussoleDirection : MonoBehaviour
{
    public Transform rootDirection;
    public Transform boussoleDirection;
    public float correctionBoussoleDirection;
    public float directionSpeed;

    public void OnEnable()
    {
        // Snaps straight to the target angle when shown, while LateUpdate only eases toward it.
        this.transform.localEulerAngles = new Vector3(0.0f, this.ComputeNorthAngle(), 0.0f);
    }

    public void LateUpdate()
    {
        // Eases toward north each frame. With directionSpeed 5 at 60 frames per second, the lerp
        // factor is about 0.083, so roughly 8% of the remaining angle is covered per frame.
        this.transform.localEulerAngles = new Vector3(0.0f, Mathf.LerpAngle(this.transform.localEulerAngles.y, this.ComputeNorthAngle(), Time.deltaTime * this.directionSpeed), 0.0f);
    }

    private float ComputeNorthAngle()
    {
        AbstractZoneCamera zone = GameController.GetInstance().GetCameraController().GetTargetZone();
        if (zone == null)
        {
            // Without a target zone the heading is 0 and the tilt needle keeps its last angle.
            return 0.0f;
        }
        Vector3 cameraRotation = zone.GetEulerCameraRotation();
        // Tilts the needle by the zone pitch plus the correction, wrapped with % (which keeps the
        // sign), clamped to 0..90 and negated. Example: pitch 350 with correction 20 gives 370 %
        // 360 = 10, so the tilt is -10; pitch -20 with no correction clamps to 0.
        this.boussoleDirection.localEulerAngles = new Vector3(-Mathf.Clamp((cameraRotation.x + this.correctionBoussoleDirection) % 360.0f, 0.0f, 90.0f), 0.0f, 0.0f);
        // The heading is 180 minus the camera yaw minus the root's own yaw; camera yaw 30 with
        // root yaw 0 gives 150.
        return (180.0f - cameraRotation.y - this.rootDirection.localEulerAngles.y);
    }
}

public class InventoryChangeItemUI : RollButtonUI
{
    /// <summary>
    /// Chooses the direction of a click: true steps to the previous item, false to the next.
    /// </summary>
    public bool prev;
    public Image buttonImg;
    public Image indicImg;
    public Sprite[] indics;

    public void Init()
    {
        this.gameObject.SetActive(true);
        this.InitRoll();
        this.buttonImg.enabled = true;
        this.indicImg.enabled = false;
    }

    public void Loop(Inventory inventory)
    {
        // Nothing updates while the inventory is closed.
        if (!inventory.IsClosed())
        {
            GameController controller = GameController.GetInstance();
            this.LoopRoll();
            this.buttonImg.enabled = controller.GetInventory().HasSeveralItems();
            if (this.buttonImg.enabled)
            {
                InputsController.ControllerType type = controller.GetInputsController().GetControllerType();
                this.indicImg.enabled = type != InputsController.ControllerType.MOUSE;   
                // indics is indexed by the ControllerType enum value, so it needs one sprite per
                // controller type; the glyph stays hidden for mouse input.
                this.indicImg.sprite = indics[(int)type];
            }
            else
            {
                this.indicImg.enabled = false;
            }
        }
    }

    public void Resume()
    {
        this.over.gameObject.SetActive(false);
        this.isOver = false;
        this.buttonImg.enabled = GameController.GetInstance().GetInventory().HasSeveralItems();
    }

    public override void CheckClick()
    {
        GameController controller = GameController.GetInstance();
        if (controller.GetInputsController().OnUiClic())
        {
            if (this.prev)
            {
                controller.GetInventory().PrevItem();
            }
            else
            {
                controller.GetInventory().NextItem();
            }
        }
    }

    public override bool IsDisplayed()
    {
        Inventory inventory = GameController.GetInstance().GetInventory();
        return (inventory.IsOpened() && inventory.HasSeveralItems());
    }

    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.BUTTON;
    }

    public override AbstractRuneTip GetRuneTip()
    {
        return null;
    }

    public override bool CanOver()
    {
        return !GameController.GetInstance().GetInputsController().IsDragging();
    }

    public override bool ForceCusorOn()
    {
        return true;
    }

    public override string GetOverSoundEvent()
    {
        return "Play_generic_hover";
    }

    public void LateLoop()
    {
        // Copies the button's current colour onto the controller glyph each late frame so both
        // tint alike.
        this.indicImg.color = this.buttonImg.color;
    }

    public override bool DisplayToolTip()
    {
        return false;
    }
}

public class InventoryCloseUI : RollButtonUI
{
    public Image closeImg;

    public void Init()
    {
        this.gameObject.SetActive(true);
        // The close image is shown only for mouse input at Init; Loop then updates it through
        // HideIfKeyboard.
        this.closeImg.enabled = GameController.GetInstance().GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE;
        this.InitRoll();
    }

    public void Loop()
    {
        if (!GameController.GetInstance().GetInventory().IsClosed())
        {
            this.HideIfKeyboard(closeImg);
            this.LoopRoll();
        }
    }

    public void Resume()
    {
        this.over.gameObject.SetActive(false);
        this.isOver = false;
    }

    public override void CheckClick()
    {
        GameController controller = GameController.GetInstance();
        Inventory inventory = controller.GetInventory();
        InputsController inputController = controller.GetInputsController();
        // Closing needs the inventory fully opened, a visible cursor and a UI click; the sound
        // plays before Close starts the close animation.
        if (inventory.IsOpened() && !inputController.IsCursorOff() && inputController.OnUiClic())
        {
            controller.PlayGlobalSound("Play_inventory_close", false);
            inventory.Close();
        }
    }

    public override bool IsDisplayed()
    {
        return !GameController.GetInstance().GetInventory().IsClosed();
    }

    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.BUTTON;
    }

    public override AbstractRuneTip GetRuneTip()
    {
        return null;
    }

    public override bool CanOver()
    {
        return !GameController.GetInstance().GetInputsController().IsDragging();
    }

    public override bool ForceCusorOn()
    {
        return true;
    }

    public override string GetOverSoundEvent()
    {
        return "Play_generic_hover";
    }

    public override bool DisplayToolTip()
    {
        return false;
    }
}

public class InventoryCombineUI : RollButtonUI
{
    public Image closeImg;
    public Image colliderImg;
    

    public void Init()
    {
        this.gameObject.SetActive(true);
        this.closeImg.enabled = GameController.GetInstance().GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE;
        this.InitRoll();
    }

    public void Loop(bool hasItem)
    {
        Inventory inventory = GameController.GetInstance().GetInventory();
        if (!inventory.IsClosed())
        {
            if (inventory.IsOpened())
            {
                // The image is updated only once the inventory is fully opened, and the call is
                // told whether no receiver is waiting.
                this.HideIfKeyboard(closeImg, !hasItem);
            }
            this.LoopRoll();
        }
    }

    public void Resume(bool hasItem)
    {
        this.over.gameObject.SetActive(false);
        this.isOver = false;
        // The combine image and its click area show only for mouse input with a waiting receiver,
        // and they are always switched together.
        this.closeImg.enabled = GameController.GetInstance().GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE && hasItem;
        this.colliderImg.gameObject.SetActive(this.closeImg.enabled);
    }

    public override void CheckClick()
    {
        GameController controller = GameController.GetInstance();
        Inventory inventory = controller.GetInventory();
        InputsController inputController = controller.GetInputsController();
        if (inventory.IsOpened() && !inputController.IsCursorOff() && inputController.OnUiClic())
        {
            // TryCombine does nothing without a receiver or a definition for the selected item.
            inventory.TryCombine();
        }
    }

    public override bool IsDisplayed()
    {
        return !GameController.GetInstance().GetInventory().IsClosed();
    }

    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.BUTTON;
    }

    public override AbstractRuneTip GetRuneTip()
    {
        return null;
    }

    public override bool CanOver()
    {
        return !GameController.GetInstance().GetInputsController().IsDragging();
    }

    public override bool ForceCusorOn()
    {
        return true;
    }

    public override string GetOverSoundEvent()
    {
        return "Play_generic_hover";
    }

    public override bool DisplayToolTip()
    {
        return false;
    }
}
