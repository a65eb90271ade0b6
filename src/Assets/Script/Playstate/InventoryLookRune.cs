/*
 * A rune inscription on an inspected inventory item. It supplies the item's text, language and
 * screen anchor, and it allows the tip only within an angle window of the item's rotation. Init
 * must run first to set the pivot and mesh. Resume or RefreshAnchor caches the world anchor, which
 * GetPosition projects through the current camera on each call.
 */
using UnityEngine;

public class InventoryLookRune : MonoBehaviour, AbstractRuneTip, AbstractPostEffectMaskMesh
{
  public Inscription inscription;

  public Vector3 bulleOffset;

  /// <summary>
  /// Inclusive angle bounds, in degrees, checked by CanDisplayRunes; invertDisplayCondition selects
  /// the outside of this window instead.
  /// </summary>
  public float displayMin;

  public float displayMax;

  public bool invertDisplayCondition;

  public bool isCompass;

  private Transform itemRotationPivot;

  private Vector3 anchor;

  private MeshRenderer renderMesh;

  public void Init(Transform newItemRotationPivot)
  {

    renderMesh = GetComponentInChildren<MeshRenderer>();

    itemRotationPivot = newItemRotationPivot;
  }

  public void Resume()
  {

    RefreshAnchor();
  }

  public void RefreshAnchor()
  {

    anchor = LookRune.ComputeAnchor(transform, bulleOffset);
  }

  public InteractiveCursorType GetCursorType()
  {

    return InteractiveCursorType.DRAG;
  }

  public int GetInstanceId()
  {

    return gameObject.GetInstanceID();
  }

  public Vector3 GetPosition()
  {

    return GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(anchor);
  }

  public int[] GetRunes()
  {

    return inscription.inscription.runes;
  }

  public string GetTranslation(I18nType type)
  {

    return inscription.inscription.i18n.GetTranslation(type);
  }

  public LanguageData GetLanguage()
  {

    return GameController.GetInstance().GetLanguageController().GetLanguageData(inscription.inscription.language);
  }

  public LanguageType GetLanguageType()
  {

    return inscription.inscription.language;
  }

  public bool IsDisplayed()
  {

    GameController controller = GameController.GetInstance();

    UIController UIController = controller.GetUIController();

    // Displayed only while the journal is closed and the main menu is not open.
    return controller.GetJournal().IsClosed() && !UIController.mainMenu.IsOpen();
  }

  public void DrawOnFX(UnityEngine.Rendering.CommandBuffer commandBuffer, bool isBloom)
  {

    if (!GameController.GetInstance().GetUIController().mainMenu.IsOpen())
    {

      commandBuffer.DrawRenderer(renderMesh, GameController.GetInstance().GetUIController().runeBloomMat);
    }
  }

  public bool OnlyOneFrame()
  {

    return true;
  }

  public bool IsKeyRune()
  {

    return false;
  }

  public SpeechLine GetSpeechLine()
  {

    return inscription.inscription;
  }

  public bool CanDisplayRunes()
  {

    float angle;

    if (isCompass)
    {

      // Measures the turn around the pivot's up axis from the parent's forward to the pivot's
      // back, remapped from -180..180 to 0..360; for example, -90 becomes 270.
      angle = Vector3.SignedAngle(itemRotationPivot.parent.forward, -itemRotationPivot.forward, itemRotationPivot.up);

      if (angle < 0f)
      {

        angle += 360f;
      }
    }
    else
    {

      // Otherwise uses the length of the local Euler vector: (30, 40, 0) gives 50.
      angle = itemRotationPivot.localEulerAngles.magnitude;
    }

    if (invertDisplayCondition)
    {

      // Example: min 20 and max 340 show the rune only within 20 degrees of zero, on either side
      // of the wrap.
      return IsDisplayed() && (angle <= displayMin || angle >= displayMax);
    }
    else
    {

      return IsDisplayed() && angle >= displayMin && angle <= displayMax;
    }
  }
}
