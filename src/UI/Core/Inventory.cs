/*
 * Runs a full-screen inventory view as a state machine that is advanced by repeated calls to Loop.
 * Open filters the items for the current place and picks the starting one, and TryOpen then pauses
 * the game and saves the shared camera settings. After two Loop calls it asks for a screenshot,
 * and SetScreenShot moves to NEED_OPEN, which lets Loop point the camera at the inventory layer
 * and start the open animation. EndAnimation clears the wait flag so that Loop can finish opening
 * or closing, and closing restores every saved camera, shadow, skybox and effect setting. While
 * open, the prev, next, select and combine methods change the selected item or hand it to an
 * ItemReceiver.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class Inventory : MonoBehaviour, AbstractPadUI
{
    /// <summary>
    /// Animator trigger names. ResetTriggers clears all three before the close trigger is set, so a
    /// page trigger that is still pending cannot be consumed after the close starts.
    /// </summary>
    private const string CLOSE_INVENTORY = "CloseInventory";
    private const string PREV_INVENTORY = "PrevInventory";
    private const string NEXT_INVENTORY = "NextInventory";

    public InventoryCloseUI closeButton;
    public InventoryQuitUI quitButton;

    public InventoryCombineUI combineButton;

    public InventoryChangeItemUI prevPage;
    public InventoryChangeItemUI nextPage;

    public float blurIntensity;

    public ZoneCamera zoneCamera;
    public Canvas canvas3D;

    /// <summary>
    /// Every item view, whether or not it is shown. Open rebuilds ownedItems as the subset shown
    /// for the current place, and selectedItem indexes that subset, not this array.
    /// </summary>
    public ItemZoom[] items;
    public InventoryItemZoomManager itemManager;

    public float itemRotationSpeed;

    public Material edgeInventory;

    public GameObject combine;
    public Image combineIndic;
    /// <summary>
    /// Indexed by the integer value of InputsController.ControllerType, so the sprites must be
    /// ordered like that enum.
    /// </summary>
    public Sprite[] indics;
    /// <summary>
    /// Normal order is CLOSED, then WAIT (TryOpen), NEED_SCREENSHOT (after the wait frames),
    /// NEED_OPEN (SetScreenShot), WAIT_OPEN_ANIMATION, OPENED, WAIT_CLOSE_ANIMATION (Close), and
    /// back to CLOSED.
    /// </summary>
    private enum InventoryState { CLOSED, WAIT, NEED_SCREENSHOT, NEED_OPEN, WAIT_OPEN_ANIMATION, OPENED, WAIT_CLOSE_ANIMATION };
    private InventoryState state;

    private Camera defaultCamera;
    /// <summary>
    /// Camera pose, field of view and shadow distance saved by TryOpen and written back when the
    /// close animation ends.
    /// </summary>
    private Vector3 previousPosition;
    private Quaternion previousRotation;
    private float previousFov;
    public float previousShadowDistance;

    private ColorEffect colorEffect;
    private ZoomEffect zoomEffect;
    private bool zoomEnabled;

    /// <summary>
    /// Contains only the Journal layer. It is used as the camera culling mask while open and also
    /// limits the pointer raycast for runes.
    /// </summary>
    private int inventoryCameraMask;

    /// <summary>
    /// Captured once in Init. Closing always restores this value, so a culling mask set elsewhere
    /// after Init is replaced when the inventory closes.
    /// </summary>
    private int sceneCameraMask;

    /// <summary>
    /// Counts Loop calls in the WAIT state before the screenshot is launched.
    /// </summary>
    private int nbWaitFrame;

    private Animator globalAnimator;
    /// <summary>
    /// Set when an animator transition starts and cleared only by EndAnimation. While it is set,
    /// Loop will not finish opening or closing, and clicks are not checked.
    /// </summary>
    private bool waitAnimation;
    /// <summary>
    /// Set by Open when at least one item can be shown, and consumed by TryOpen, so each Open
    /// allows at most one opening.
    /// </summary>
    private bool needOpen;
    private int selectedItem;
    public ItemZoom[] ownedItems;

    private ItemReceiver itemReceiver;

    private bool wasOnTerminal;

    private InventoryZoomBrowser itemZoomBrowser;

    private InventoryLookRune previousInventoryRune;

    /// <summary>
    /// Must run before any other method. It starts the view closed and inactive, records the scene
    /// culling mask, and initialises the buttons and every item view. ownedItems starts as the full
    /// list until Open filters it.
    /// </summary>
    public void Init()
    {
        GameController controller = GameController.GetInstance();
        this.state = InventoryState.CLOSED;
        this.gameObject.SetActive(false);
        this.defaultCamera = controller.GetCameraController().GetCamera();
        this.canvas3D.worldCamera = this.defaultCamera;
        this.colorEffect = FindObjectOfType<ColorEffect>();
        this.zoomEffect = controller.GetUIController().cutoffUI.zoomUI.zoomEffect;
        this.zoomEnabled = false;
        this.inventoryCameraMask = LayerMask.GetMask(new string[] {"Journal"});
        this.sceneCameraMask = this.defaultCamera.cullingMask;
        this.nbWaitFrame = 0;
        this.globalAnimator = GetComponentInChildren<Animator>();
        this.waitAnimation = false;
        this.closeButton.Init();
        this.quitButton.Init();
        this.combineButton.Init();
        this.prevPage.Init();
        this.nextPage.Init();
        this.needOpen = false;
        this.selectedItem = 0;
        // Reads itemDefs[0], so the inventory UI needs at least one item definition at this point.
        this.itemManager.Init(controller.GetUIController().inventoryUI.itemDefs[0]);
        this.ownedItems = this.items;
        foreach (ItemZoom item in this.items)
        {
            item.Init(itemRotationSpeed);
        }
        this.itemReceiver = null;
        this.itemZoomBrowser = null;
        this.previousInventoryRune = null;
    }

    /// <summary>
    /// Acts only in the OPENED state, so calls made during the open or close animation are ignored.
    /// Clearing itemReceiver hides the combine prompt for the rest of the close.
    /// </summary>
    public void Close()
    {
        if (this.state == InventoryState.OPENED)
        {
            this.state = InventoryState.WAIT_CLOSE_ANIMATION;
            this.waitAnimation = true;
            this.ResetTriggers();
            this.globalAnimator.SetTrigger(CLOSE_INVENTORY);
            this.itemManager.Unselect();
            GameController.GetInstance().GetUIController().tutorialUI.Hide();
            this.itemReceiver = null;
        }
    }

    /// <summary>
    /// Prepares an opening without showing anything, since TryOpen and Loop do the rest. Each item
    /// view is resumed, and only those whose definition says DisplayOnInventory for the current
    /// place are kept.
    /// </summary>
    public void Open(ItemType itemType, ItemReceiver newItemReceiver = null)
    {
        GameController controller = GameController.GetInstance();
        Place place = controller.GetPlaceController().GetCurrentPlace();
        InventoryUI inventoryUI = controller.GetUIController().inventoryUI;
        List<ItemZoom> items = new List<ItemZoom>();
        foreach (ItemZoom item in this.items)
        {
            if (inventoryUI.GetItem(item.type).DisplayOnInventory(place))
            {
                items.Add(item);
            }
            item.Resume();
        }
        this.ownedItems = items.ToArray();

        // If itemType is not among the shown items, the previous selectedItem is kept and clamped.
        // For example, an old index 3 with two shown items becomes 1.
        for (int i = 0; i < this.ownedItems.Length; i++)
        {
            if (this.ownedItems[i].type == itemType)
            {
                this.selectedItem = i;
                break;
            }
        }
        // With no shown items the clamp range is 0 to -1, and Mathf.Clamp then yields -1. The
        // range checks in GetSelectedItem, GetBrowser and GetBrowserId treat that as no selection.
        this.selectedItem = Mathf.Clamp(this.selectedItem, 0, this.ownedItems.Length - 1);
        this.needOpen = (this.ownedItems.Length != 0);
        if (!this.needOpen)
        {
            // When there is nothing to show, the inventory stays closed and the player humanoid's
            // animator refreshes its items instead.
            controller.GetPlayerController().GetHumanoid().GetAnimator().RefreshItems();
        }
        this.itemReceiver = newItemReceiver;
    }

    /// <summary>
    /// Starts opening only from CLOSED, after a successful Open, and while the inventory UI is not
    /// animating. The camera values saved here are the ones restored on close.
    /// </summary>
    public void TryOpen()
    {
        GameController controller = GameController.GetInstance();
        InventoryUI inventoryUI = controller.GetUIController().inventoryUI;
        if (this.state == InventoryState.CLOSED && this.needOpen && !inventoryUI.OnAnimation())
        {
            controller.GetPauseController().EnterPause(false, true, true);
            inventoryUI.ExitRoll();
            this.state = InventoryState.WAIT;
            // Loop decrements this once per call, so the screenshot is launched on the second Loop
            // call after this one.
            this.nbWaitFrame = 2;
            this.blurIntensity = 0.0f;
            this.previousPosition = this.defaultCamera.transform.position;
            this.previousRotation = this.defaultCamera.transform.rotation;
            this.previousFov = this.defaultCamera.fieldOfView;
            this.previousShadowDistance = QualitySettings.shadowDistance;
            this.needOpen = false;

            controller.PlayGlobalSound("Play_inventory_open", false);
            controller.GetUIController().HideInGameTutorials();
            this.RefreshItem();
        }
    }

    public void Loop()
    {
        GameController controller = GameController.GetInstance();
        InputsController inputController = controller.GetInputsController();

        // Reached after SetScreenShot. The shared scene camera is moved to the zone camera's pose
        // and limited to the Journal layer, and the zoom and terminal states are saved so that
        // closing can put them back.
        if (this.state == InventoryState.NEED_OPEN)
        {
            controller.GetUIController().EnableCanevas(false);
            inputController.ExitAllUI();
            this.gameObject.SetActive(true);
            this.closeButton.Resume();
            this.quitButton.Resume();
            this.combineButton.Resume(this.itemReceiver != null);
            this.prevPage.Resume();
            this.nextPage.Resume();
            this.itemManager.Resume(controller.GetUIController().inventoryUI.itemManager, controller.GetPlaceController().GetCurrentPlace());
            // Relies on selectedItem being a valid index, which Open ensures whenever needOpen was
            // true.
            this.itemManager.Select(this.ownedItems[this.selectedItem].type, true);
            this.zoomEnabled = this.zoomEffect.IsActive();
            this.zoomEffect.SetActive(false);
            this.state = InventoryState.WAIT_OPEN_ANIMATION;
            this.defaultCamera.transform.position = this.zoneCamera.GetCameraPosition();
            this.defaultCamera.transform.rotation = this.zoneCamera.GetCameraRotation();
            this.defaultCamera.fieldOfView = this.zoneCamera.GetCameraFov();
            QualitySettings.shadowDistance = this.zoneCamera.GetShadowDistance();
            this.defaultCamera.cullingMask = this.inventoryCameraMask;
            // Fits the skybox to the screen aspect. For 1920x1080 the offset y is 0.5*(1-1.778),
            // about -0.389, and the scale y is 1080/1920, which is 0.5625.
            this.colorEffect.skyboxOffset = new Vector2(0.0f, 0.5f * (1.0f - (float)Screen.width / (float)Screen.height));
            this.colorEffect.skyboxScale = new Vector2(1.0f, (float)Screen.height / (float)Screen.width);
            controller.GetCameraController().GetJournalScreenShooter().StartScreenShot();
            controller.GetCameraController().GetEdgeDetectEffect().SetEdgeDetectMaterial(this.edgeInventory);
            this.wasOnTerminal = this.colorEffect.IsTerminal();
            this.colorEffect.SetTerminal(false);
            this.waitAnimation = true;
        }
        else if (this.state == InventoryState.WAIT)
        {
            // When the count reaches zero the state moves to NEED_SCREENSHOT. It then waits there
            // until SetScreenShot is called.
            this.nbWaitFrame--;
            if (this.nbWaitFrame <= 0)
            {
                this.state = InventoryState.NEED_SCREENSHOT;
                controller.GetCameraController().GetJournalScreenShooter().LaunchScreenShot();
            }
        }

        // The NEED_OPEN branch above sets waitAnimation in the same call, so OPENED is reached
        // only on a later call, after EndAnimation has cleared it.
        if (!this.waitAnimation)
        {
            if (this.state == InventoryState.WAIT_OPEN_ANIMATION)
            {
                this.state = InventoryState.OPENED;
                controller.GetUIController().tutorialUI.Resume(null);
                this.waitAnimation = false;
            }
            else if (this.state == InventoryState.WAIT_CLOSE_ANIMATION)
            {
                // Finishing the close undoes everything the NEED_OPEN branch changed. The skybox
                // and edge material come from the current place rather than from saved values.
                controller.GetPauseController().ExitPause();
                this.gameObject.SetActive(false);
                GameController.GetInstance().GetInputsController().ExitAllUI();
                controller.GetUIController().EnableCanevas(true);
                this.zoomEffect.SetActive(this.zoomEnabled);
                this.state = InventoryState.CLOSED;
                this.closeButton.ForceExit();
                this.quitButton.ForceExit();
                this.combineButton.ForceExit();
                this.prevPage.ForceExit();
                this.nextPage.ForceExit();
                this.defaultCamera.transform.position = this.previousPosition;
                this.defaultCamera.transform.rotation = this.previousRotation;
                this.defaultCamera.fieldOfView = this.previousFov;
                QualitySettings.shadowDistance = this.previousShadowDistance;
                this.defaultCamera.cullingMask = this.sceneCameraMask;
                Place currentPlace = GameController.GetInstance().GetPlaceController().GetCurrentPlace();
                this.colorEffect.skyboxOffset = currentPlace.skyboxOffset;
                this.colorEffect.skyboxScale = currentPlace.skyboxScale;
                this.colorEffect.skyboxTexture = currentPlace.GetSkybox();
                controller.GetCameraController().GetJournalScreenShooter().StopScreenShot();
                controller.GetCameraController().GetEdgeDetectEffect().SetEdgeDetectMaterial(currentPlace.edgeDetectMaterial);
                this.colorEffect.SetTerminal(this.wasOnTerminal);
                this.waitAnimation = false;
            }
        }

        MainMenu mainMenu = controller.GetUIController().mainMenu;
        bool mainMenuIsOpen = mainMenu.IsOpen();

        InteractiveCursorType cursorType;
        OverableInteractive overInteractive;
        ItemReceiver newItemReceiver;
        // Probes with a zero position to get the cursor type. While the main menu is animating,
        // that type is replaced with MOVE.
        inputController.SearchNewSpot(Vector3.zero, out cursorType, out overInteractive, out newItemReceiver);
        if (mainMenu.IsOnAnimation())
        {
            cursorType = InteractiveCursorType.MOVE;
        }

        bool displayToolTip = false;

        if (this.state == InventoryState.OPENED)
        {
            // For a non-mouse controller there is no pointer, so the hovered rune is the look rune
            // of the current zoom browser.
            if (inputController.GetControllerType() != InputsController.ControllerType.MOUSE)
            {
                inputController.SetCursor(InteractiveCursorType.MOVE, (this.waitAnimation || mainMenu.IsOnAnimation()));
                if (!this.OnAnimation() && this.itemZoomBrowser != null && !mainMenuIsOpen)
                {
                    InventoryLookRune runeLook = this.itemZoomBrowser.GetLookRune();
                    if (runeLook != null)
                    {
                        runeLook.RefreshAnchor();
                        PostEffectMaskRenderer.AddBloom(runeLook);
                        controller.GetUIController().toolTipUI.EnterRune(runeLook);
                        displayToolTip = true;
                    }
                }
                // Cleared so that, after a switch back to the mouse, the first rune hovered plays
                // the hover sound.
                this.previousInventoryRune = null;
            }
            else
            {
                // Mouse input looks for runes only over UI, outside the open animation, while not
                // dragging and with the main menu closed, and then raycasts on the Journal layer
                // only.
                OverableUI overableUI = inputController.GetOverUI();
                InventoryLookRune currentInventoryRune = null;
                if (overableUI == null)
                {
                    inputController.SetCursor(InteractiveCursorType.MOVE, (this.waitAnimation || mainMenu.IsOnAnimation()));
                }
                else
                {
                    inputController.SetCursor(cursorType, (this.waitAnimation || mainMenu.IsOnAnimation()));
                    if (!this.waitAnimation)
                    {
                        overableUI.CheckClick();
                        if (!inputController.IsDragging() && !mainMenuIsOpen)
                        {
                            Collider col = inputController.PointerRayCast(this.inventoryCameraMask);
                            if (col != null)
                            {
                                currentInventoryRune = col.GetComponent<InventoryLookRune>();
                                if (currentInventoryRune != null)
                                {
                                    currentInventoryRune.RefreshAnchor();
                                    PostEffectMaskRenderer.AddBloom(currentInventoryRune);
                                    controller.GetUIController().toolTipUI.EnterRune(currentInventoryRune);
                                    displayToolTip = true;
                                    // The hover sound plays only when the rune under the pointer
                                    // differs by instance ID from the one found on the previous
                                    // Loop call.
                                    if (previousInventoryRune == null || previousInventoryRune.GetInstanceID().Equals(currentInventoryRune.GetInstanceID()) == false)
                                    {
                                        controller.PlayGlobalSound("Play_world_rune_hover", true);
                                    }
                                }
                            }
                        }
                    }
                }
                // Stores null whenever no rune was hit, so hovering the same rune again plays the
                // sound again.
                previousInventoryRune = currentInventoryRune;
            }
            if (!this.waitAnimation)
            {
                controller.GetUIController().tutorialUI.Loop(null);
            }
        }
        else
        {
            if (inputController.GetOverUI() == null)
            {
                inputController.SetCursor(InteractiveCursorType.MOVE, true);
            }
            else
            {
                inputController.SetCursor(cursorType, true);
            }
            // Any state other than OPENED forgets the last hovered rune.
            previousInventoryRune = null;
        }

        // The rune tooltip is forced out on every call that did not find a rune, including every
        // call while not OPENED.
        if (!displayToolTip)
        {
            controller.GetUIController().toolTipUI.ForceExitRune();
        }
        this.closeButton.Loop();
        this.quitButton.Loop();
        this.combineButton.Loop(this.itemReceiver != null);
        this.prevPage.Loop(this);
        this.nextPage.Loop(this);
        this.itemManager.Loop();
        // Only the shown items are updated; items filtered out by Open get no Loop call.
        foreach (ItemZoom item in this.ownedItems)
        {
            item.Loop();
        }

        InputsController.ControllerType controllerType = inputController.GetControllerType();

        // The combine prompt appears only for non-mouse controllers and only while an item
        // receiver is set.
        if (controllerType == InputsController.ControllerType.MOUSE)
        {
            this.combine.SetActive(false);
        }
        else
        {
            this.combine.SetActive(this.itemReceiver != null);
        }

        if (this.combine.activeSelf)
        {
            this.combineIndic.sprite = this.indics[(int)controllerType];
        }
    }

    public bool IsClosed()
    {
        return this.state == InventoryState.CLOSED;
    }

    public bool IsOpened()
    {
        return this.state == InventoryState.OPENED;
    }

    public bool OnPause()
    {
        // True from WAIT_OPEN_ANIMATION through WAIT_CLOSE_ANIMATION, and false in the waiting and
        // screenshot steps before the view opens.
        return (this.state != InventoryState.CLOSED) && (this.state != InventoryState.NEED_OPEN) && (this.state != InventoryState.NEED_SCREENSHOT) && (this.state != InventoryState.WAIT);
    }

    /// <summary>
    /// Ignores the texture and only advances the state, so the next Loop call sets up the opened
    /// view.
    /// </summary>
    public void SetScreenShot(RenderTexture newScreenShot)
    {
        this.state = InventoryState.NEED_OPEN;
    }

    /// <summary>
    /// Called from outside when an animation ends. It lets Loop complete a pending open or close
    /// and re-enables click checks after a page change.
    /// </summary>
    public void EndAnimation()
    {
        this.waitAnimation = false;
    }

    private void ResetTriggers()
    {
        this.globalAnimator.ResetTrigger(Inventory.CLOSE_INVENTORY);
        this.globalAnimator.ResetTrigger(Inventory.PREV_INVENTORY);
        this.globalAnimator.ResetTrigger(Inventory.NEXT_INVENTORY);
    }

    /// <summary>
    /// Resumes every shown item view and shows only the selected one.
    /// </summary>
    private void RefreshItem()
    {
        for (int i = 0; i < this.ownedItems.Length; i++)
        {
            this.ownedItems[i].Resume();
            if (i == this.selectedItem)
            {
                this.ownedItems[i].Show();
            }
        }
    }

    public void ClearInventory()
    {
        this.defaultCamera.cullingMask = sceneCameraMask;
    }

    /// <summary>
    /// Wraps around, so with three items index 0 goes to 2. The animator trigger and waitAnimation
    /// block clicks until EndAnimation is called.
    /// </summary>
    public void PrevItem()
    {
        if (this.selectedItem <= 0)
        {
            this.selectedItem = this.ownedItems.Length - 1;
        }
        else
        {
            this.selectedItem--;
        }
        this.waitAnimation = true;
        this.globalAnimator.SetTrigger(Inventory.PREV_INVENTORY);
        this.itemManager.Select(this.ownedItems[this.selectedItem].type, false);
        GameController.GetInstance().PlayGlobalSound("Play_generic_valid", false);
    }

    /// <summary>
    /// Wraps around, so the last index goes back to 0.
    /// </summary>
    public void NextItem()
    {
        if (this.selectedItem >= this.ownedItems.Length - 1)
        {
            this.selectedItem = 0;
        }
        else
        {
            this.selectedItem++;
        }
        this.waitAnimation = true;
        this.globalAnimator.SetTrigger(Inventory.NEXT_INVENTORY);
        this.itemManager.Select(this.ownedItems[this.selectedItem].type, false);
        GameController.GetInstance().PlayGlobalSound("Play_generic_valid", false);
    }

    /// <summary>
    /// Does nothing if the item is absent or already selected. It always uses the NEXT trigger,
    /// whatever the direction of the change.
    /// </summary>
    public void SelectItem(ItemType itemType)
    {
        for (int i = 0; i < this.ownedItems.Length; i++)
        {
            if (this.ownedItems[i].type == itemType && this.selectedItem != i)
            {
                this.selectedItem = i;
                this.waitAnimation = true;
                this.globalAnimator.SetTrigger(Inventory.NEXT_INVENTORY);
                GameController.GetInstance().PlayGlobalSound("Play_generic_valid", false);
                this.itemManager.Select(itemType, false);
                return;
            }
        }
    }

    /// <summary>
    /// Relies on selectedItem being in range for ownedItems.
    /// </summary>
    public bool IsSelected(ItemType itemType)
    {
        return this.ownedItems[this.selectedItem].type == itemType;
    }    

    
    /// <summary>
    /// Finds the definition with a linear search over itemDefs by item type. It returns null when
    /// the index is out of range or when no definition matches.
    /// </summary>
    public ItemDefinition GetSelectedItem()
    {
        if (this.selectedItem >= 0 && this.selectedItem < this.ownedItems.Length)
        {
            ItemType itemType = this.ownedItems[this.selectedItem].type;
            foreach (ItemDefinition def in GameController.GetInstance().GetUIController().inventoryUI.itemDefs)
            {
                if (def.itemType == itemType)
                {
                    return def;
                }
            }
            return null;
        }
        return null;
    }

    public bool HasSeveralItems()
    {
        return this.ownedItems.Length > 1;
    }

    public bool OnAnimation()
    {
        return this.waitAnimation;
    }

    public void LateLoop()
    {
        if (!this.IsClosed())
        {
            this.prevPage.LateLoop();
            this.nextPage.LateLoop();
        }
    }

    /// <summary>
    /// Caches one browser for the selected item and rebuilds it only when the cached browser's ID
    /// no longer matches the selected item's instance ID.
    /// </summary>
    public AbstractUIBrowser GetBrowser()
    {
        if (this.selectedItem >= 0 && this.selectedItem < this.ownedItems.Length)
        {
            if (this.itemZoomBrowser == null || itemZoomBrowser.GetBrowserId().Equals(this.ownedItems[this.selectedItem].GetInstanceID()) == false)
            {
                this.itemZoomBrowser = new InventoryZoomBrowser(this.ownedItems[this.selectedItem]);
            }
            return this.itemZoomBrowser;
        }
        return null;
    }

    public int GetBrowserId()
    {
        if (this.selectedItem >= 0 && this.selectedItem < this.ownedItems.Length)
        {
            return this.ownedItems[this.selectedItem].GetInstanceId();
        }
        // When nothing is selected, the inventory's own instance ID is used instead.
        return base.GetInstanceID();
    }

    public IEnumerable<BulleTradUI> GetBulles()
    {
        return null;
    }

    /// <summary>
    /// Passes the selected definition to the receiver and then closes. Close runs only if the state
    /// is OPENED, and it clears the receiver so combining happens once per opening.
    /// </summary>
    public void TryCombine()
    {
        if (this.itemReceiver != null)
        {
            ItemDefinition selectedItemDef = this.GetSelectedItem();
            if (selectedItemDef != null)
            {
                this.itemReceiver.OnItem(selectedItemDef);
                GameController.GetInstance().PlayGlobalSound("Play_inventory_close", true);
                this.Close();
            }
        }
    }

    public bool HasItemReceiver()
    {
        return this.itemReceiver != null;
    }
}
