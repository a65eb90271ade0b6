/*
 * Represents one playing card of the card game. It shows one face object at a time and can be
 * snapped to its turned or unturned pose without playing animations. It also highlights its back
 * mesh and forwards clicks to the owning puzzle by element id. The hand animations drive its
 * animator, and the runes collected from its children feed the puzzle's rune tips.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

public class CardPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh
{
    public GameObject[] faces;
    public LookRune[] runes;
    public MeshRenderer backMesh;
    private int face;

    private Animator cardAnimator;

    /// <summary>
    /// The animator starts disabled so the card keeps its pose until it is turned. runes is rebuilt
    /// from every LookRune under the card, replacing any array set in the inspector.
    /// </summary>
    public void Init(AbstractPuzzle newPuzzle)
    {
        InitPuzzleElement(newPuzzle);
        cardAnimator = GetComponent<Animator>();
        cardAnimator.enabled = false;
        runes = GetComponentsInChildren<LookRune>();
        foreach (LookRune rune in runes)
        {
            rune.Init();
        }
        InitSound();
    }

    public Animator GetAnimator()
    {
        return cardAnimator;
    }

    /// <summary>
    /// Activates only faces[newFace]. A value outside the array hides every face, while GetFace
    /// still returns that value.
    /// </summary>
    public void SetFaces(int newFace)
    {
        face = newFace;

        for (int cpt = 0; cpt < faces.Length; cpt++)
            faces[cpt].SetActive(cpt == face);
    }

    /// <summary>
    /// Enables the animator and samples the FaceBack clip at its last frame, putting the card in
    /// its fully turned pose at once. Only the first clip with that name is used. If there is none,
    /// the animator is simply enabled.
    /// </summary>
    public void ForceTurn()
    {
        cardAnimator.enabled = true;
        foreach (AnimationClip clip in cardAnimator.runtimeAnimatorController.animationClips)
        {
            if (clip.name.Equals("FaceBack"))
            {
                clip.SampleAnimation(gameObject, clip.length);
                return;
            }
        }
    }

    /// <summary>
    /// Reverses ForceTurn. Stopping the animator keeps it from overriding the pose; the local
    /// rotation is then zeroed and the card is reactivated.
    /// </summary>
    public void ForceUnTurn()
    {
        cardAnimator.enabled = false;
        transform.localRotation = Quaternion.identity;
        gameObject.SetActive(true);
    }

    public int GetFace()
    {
        return face;
    }

    public override void OnEnter()
    {
        if (IsDisplayed())
        {
            GameController gc = GameController.GetInstance();
            gc.GetInputsController().EnterUI(this);
            PostEffectMaskRenderer.AddBloom(this);
        }
    }

    public override bool AutoExit(bool forceExit)
    {
        GameController gc = GameController.GetInstance();
        gc.GetInputsController().ExitUI(this);
        PostEffectMaskRenderer.RemoveBloom(this);
        return true;
    }

    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
    {
        GameController gc = GameController.GetInstance();

        if (backMesh != null && gc.IsInGame())
            commandBuffer.DrawRenderer(backMesh, gc.GetUIController().outlineBloomMat, 0);
    }

    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.BUTTON;
    }

    /// <summary>
    /// A UI click forwards this card's element id to the puzzle.
    /// </summary>
    public override void CheckClick()
    {
        if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnUiClic())
        {
            puzzle.ClicOnElement(puzzleElementId);
        }
    }

    public override bool TryOpenJournal()
    {
        return false;
    }

    /// <summary>
    /// Returns false until Init has set the puzzle; after that the puzzle decides.
    /// </summary>
    public override bool IsDisplayed()
    {
        if (puzzle == null)
        {
            return false;
        }
        return puzzle.ElementIsDisplayed(puzzleElementId);
    }

    public bool OnlyOneFrame()
    {
        return false;
    }

    public override int GetState()
    {
        return 0;
    }

    public override bool IsOnAction()
    {
        return false;
    }

    public override int GetNbState()
    {
        return 1;
    }

    protected override bool IsActiveRune()
    {
        return false;
    }

    public override ItemReceiver GetItemReceiver()
    {
        return null;
    }

    public override bool CanBeUsedByPlayer()
    {
        return IsDisplayed();
    }

    public override bool DisplayCursor()
    {
        return false;
    }

    public override Vector3 GetCursorWorldPosition()
    {
        return transform.position;
    }
}
