/*
 * Defines the steps of a scripted test: an abstract step contract, a factory that maps each
 * definition item type to a concrete step, and the condition, follow, hide, interactive, item and
 * move steps. Each step says when the next action may start, which spot, interactive, UI element
 * and click position that action uses, what prerequisite errors it finds, and when it ends. Next
 * advances a step and Loop runs once per frame. Move and hide steps set their interactive inside
 * GetSpot, so GetSpot must run before GetInteractive for them. Every step here returns the
 * parent's time-scale limit unchanged and reports false from CheckErrorStack.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class AbstractTestInstruction
{
    /// <summary>
    /// Error record holding a message and the observed and expected values as strings.
    /// </summary>
    public class TestError
    {
        public string message;
        public string currentValue;
        public string expectedValue;

        public TestError(string newMessage, string newCurrentValue, string newExpectedValue)
        {
            message = newMessage;
            currentValue = newCurrentValue;
            expectedValue = newExpectedValue;
        }
    }

    public abstract bool IsEnd();

    public abstract bool CanChangeAction(HumanoidMove humanoid);

    public abstract AbstractSpot GetSpot(HumanoidMove humanoid);

    public abstract AbstractInteractive GetInteractive();

    public abstract OverableUI GetUI();

    public abstract Vector3 GetClicPosition(HumanoidMove humanoid);

    public abstract void CheckPrerequisite(List<TestError> errorStack);
    public abstract bool CheckErrorStack(List<TestError> errorStack);

    public abstract void Next();

    public abstract float GetTimeScaleMax(float parentTimeScaleMax);

    public abstract void Loop(AbstractTestInstruction testParent);

    /// <summary>
    /// Builds one step from a definition item; a type without a case yields null.
    /// </summary>
    public static AbstractTestInstruction GetTestInstruction(TestDefinition.TestDefinitionItem item, TestLauncher.RecordMode recordMode)
    {
        switch (item.type)
        {
            case TestDefinition.TestDefinitionItemType.INTERACTIVE:
                return new InteractiveTestInstruction(item.interactive, item.flag);
            case TestDefinition.TestDefinitionItemType.PORTAL:
                return new PortalTestInstruction(item.portal);
            case TestDefinition.TestDefinitionItemType.MOVE:
                return new MoveTestInstruction(item.offset, item.flag);
            case TestDefinition.TestDefinitionItemType.UI:
                return new UiTestInstruction(item.uiItemType, item.valueInt, item.languageType);
            case TestDefinition.TestDefinitionItemType.INSTRUCTIONS:
                // Nested instruction list that receives the same record mode.
                return new TestInstructions(item.subTest, recordMode);
            case TestDefinition.TestDefinitionItemType.ITEM:
                return new ItemTestInstruction(item.interactive, item.item);
            case TestDefinition.TestDefinitionItemType.RELOAD:
                return new ReloadTestInstruction(item.portal, item.flag, item.testSave, item.flag2 ? 4 : 0);
            case TestDefinition.TestDefinitionItemType.WAIT:
                return new WaitTestInstruction(item.value);
            case TestDefinition.TestDefinitionItemType.FOLLOW:
                return new FollowTestInstruction(item.interactive, item.value);
            case TestDefinition.TestDefinitionItemType.CONDITION:
                return new ConditionTestInstructions(item.interactive, item.op, item.valueInt);
            case TestDefinition.TestDefinitionItemType.RANDOM:
                return new RandomTestInstructions(item.valueInt);
            case TestDefinition.TestDefinitionItemType.HIDE:
                return new HideTestInstruction(item.offset);
            case TestDefinition.TestDefinitionItemType.PUZZLE:
                // value is a float and is truncated here, so 2.9 becomes 2.
                return new PuzzleTestInstruction(item.valueInt, (int)item.value);
        }

        return null;
    }
}

/// <summary>
/// Waits until an interactive's state, compared with a fixed value by the given operator, holds; it
/// offers no spot, interactive or UI.
/// </summary>
public class ConditionTestInstructions : AbstractTestInstruction
{
    private AbstractInteractiveLoader interactive;
    private AbstractInteractiveState.OperadedOperator op;
    private int state;

    private bool isEnd;

    public ConditionTestInstructions(AbstractInteractiveLoader newInteractive, AbstractInteractiveState.OperadedOperator newOp, int newState)
    {
        interactive = newInteractive;
        op = newOp;
        state = newState;

        isEnd = false;
    }

    public override bool IsEnd()
    {
        return isEnd;
    }

    public override bool CanChangeAction(HumanoidMove humanoid)
    {
        // Evaluated on every call against the loader's current state.
        return AbstractInteractiveState.OperationResult(op, interactive.GetState(), state);
    }

    public override AbstractSpot GetSpot(HumanoidMove humanoid)
    {
        return null;
    }

    public override AbstractInteractive GetInteractive()
    {
        return null;
    }

    public override OverableUI GetUI() {
        return null;
    }

    public override Vector3 GetClicPosition(HumanoidMove humanoid)
    {
        return Vector2.zero;
    }

    public override void CheckPrerequisite(List<TestError> errorStack)
    {
        
    }

    public override bool CheckErrorStack(List<TestError> errorStack)
    {
        return false;
    }

    public override void Next()
    {
        // Ends only if the condition holds when Next runs; otherwise the step stays open and a
        // later Next can end it.
        if (AbstractInteractiveState.OperationResult(op, interactive.GetState(), state)) isEnd = true;
    }

    public override float GetTimeScaleMax(float parentTimeScaleMax)
    {
        return parentTimeScaleMax;
    }

    public override void Loop(AbstractTestInstruction testParent) {}
}

/// <summary>
/// Follows a character and ends only after Next has run and the timer has run out.
/// </summary>
public class FollowTestInstruction : AbstractTestInstruction
{
    private AbstractInteractiveLoader interactive;
    /// <summary>
    /// Seconds remaining; Loop subtracts frame time whether or not Next has run.
    /// </summary>
    private float timeLeft;

    private bool finish;

    public FollowTestInstruction(AbstractInteractiveLoader newInteractive, float newTime)
    {
        interactive = newInteractive;
        timeLeft = newTime;

        finish = false;
    }

    public override bool IsEnd()
    {
        // Created with 2 seconds, four 0.5 s frames bring timeLeft to 0, and IsEnd turns true once
        // Next has also run.
        return finish && timeLeft <= 0;
    }

    public override bool CanChangeAction(HumanoidMove humanoid)
    {
        AbstractSpot spot = humanoid.GetCurrentSpot();
        AbstractInteractive inter = GameController.GetInstance().GetPlaceController().GetCurrentPlace().allInteractives.Get(interactive.interactiveId);
        // Requires a closed journal, a spot that is finished or else escapable, not a transition
        // and with no action running, and a target whose exact type is PNJ that can be followed; a
        // subclass of PNJ fails the GetType check.
        return GameController.GetInstance().GetJournal().IsClosed()
            && (spot.IsFinish() || (spot.GetSpotType(humanoid) != SpotType.TRANSITION && spot.CanBeEscaped() && !humanoid.IsOnAction()))
            && inter.GetType().Equals(typeof(PNJ)) && ((PNJ)inter).FollowableByPlayer();
    }

    public override AbstractSpot GetSpot(HumanoidMove humanoid)
    {
        // The cast needs the target to be a PNJ, which CanChangeAction also requires.
        return new FollowSpot(((PNJ)GameController.GetInstance().GetPlaceController().GetCurrentPlace().allInteractives.Get(interactive.interactiveId)).GetEndQueue(), true, 0, -1);
    }

    public override AbstractInteractive GetInteractive()
    {
        return GameController.GetInstance().GetPlaceController().GetCurrentPlace().allInteractives.Get(interactive.interactiveId);
    }

    public override OverableUI GetUI()
    {
        return null;
    }

    public override Vector3 GetClicPosition(HumanoidMove humanoid)
    {
        // A null humanoid yields the origin instead of throwing.
        if (humanoid == null) return Vector3.zero;
        return humanoid.transform.position;
    }

    public override void CheckPrerequisite(List<TestError> errorStack)
    {
        GameController gameController = GameController.GetInstance();

        PlaceId newCurrentPlaceId = gameController.GetPlaceController().GetGameSave().GetCurrentPlaceId();

        // A place mismatch is reported as level_id strings, for example "2_5" observed against
        // "2_7" expected; the follower checks run only in the matching place.
        if (newCurrentPlaceId.level != interactive.level || newCurrentPlaceId.id != interactive.placeId)
        {
            errorStack.Add(new TestError("Unvalid Place", newCurrentPlaceId.level + "_" + newCurrentPlaceId.id, interactive.level + "_" + interactive.placeId));
        }
        else
        {
            AbstractInteractive inter = gameController.GetPlaceController().GetCurrentPlace().allInteractives.Get(interactive.interactiveId);

            if (!inter.GetType().Equals(typeof(PNJ)))
            {
                errorStack.Add(new TestError("Unvalid Follower " + inter.name, "False", "True"));
            }
            else if (!((PNJ)inter).FollowableByPlayer())
            {
                errorStack.Add(new TestError("Follower " + inter.name + " cannot be followed", "False", "True"));
            }
        }
    }

    public override bool CheckErrorStack(List<TestError> errorStack)
    {
        return false;
    }

    public override void Next()
    {
        finish = true;
    }

    public override float GetTimeScaleMax(float parentTimeScaleMax)
    {
        return parentTimeScaleMax;
    }

    public override void Loop(AbstractTestInstruction testParent)
    {
        timeLeft -= Time.deltaTime;
    }
}

/// <summary>
/// Walks to a fixed point relative to the current place with the walk parameters' down flag set,
/// and never targets an interactive.
/// </summary>
public class HideTestInstruction : AbstractTestInstruction
{
    private Vector3 offset;

    private bool finish;

    private AbstractInteractive interactive;

    public HideTestInstruction(Vector3 newOffset)
    {
        offset = newOffset;

        finish = false;

        interactive = null;
    }

    public override bool IsEnd()
    {
        return finish;
    }

    public override bool CanChangeAction(HumanoidMove humanoid)
    {
        // Same gate as the interactive, item and move steps: the journal is closed and the current
        // spot is finished for testing.
        return GameController.GetInstance().GetJournal().IsClosed() && humanoid.GetCurrentSpot().IsFinishForTest();
    }

    public override AbstractSpot GetSpot(HumanoidMove humanoid)
    {
        WalkSpot spot = new WalkSpot(GetClicPosition(humanoid), humanoid, false, true);

        // Cleared so that GetInteractive stays null for this step.
        interactive = null;
        spot.GetWalkSpotParameters().down = true;

        return spot;
    }

    public override AbstractInteractive GetInteractive()
    {
        return interactive;
    }

    public override OverableUI GetUI()
    {
        return null;
    }

    public override Vector3 GetClicPosition(HumanoidMove humanoid)
    {
        // The offset is applied in world axes from the place's position, unlike the move step,
        // whose offset follows the humanoid's axes.
        return GameController.GetInstance().GetPlaceController().GetCurrentPlace().transform.position + offset;
    }

    public override void CheckPrerequisite(List<TestError> errorStack)
    {
        
    }

    public override bool CheckErrorStack(List<TestError> errorStack)
    {
        return false;
    }

    public override void Next()
    {
        finish = true;
    }

    public override float GetTimeScaleMax(float parentTimeScaleMax)
    {
        return parentTimeScaleMax;
    }

    public override void Loop(AbstractTestInstruction testParent) { }
}

/// <summary>
/// Uses an interactive in the expected place and can first walk next to it.
/// </summary>
public class InteractiveTestInstruction : AbstractTestInstruction
{
    private AbstractInteractiveLoader interactive;
    private bool finish;
    /// <summary>
    /// When set, the step runs in two phases: first a plain walk to the interactive's position with
    /// no interactive reported, then, after Next clears the flag, the real interaction.
    /// </summary>
    private bool goNear;

    public InteractiveTestInstruction(AbstractInteractiveLoader newInteractive, bool newGoNear)
    {
        interactive = newInteractive;

        finish = false;

        goNear = newGoNear;
    }

    public override bool IsEnd()
    {
        return finish;
    }

    public override bool CanChangeAction(HumanoidMove humanoid)
    {
        return GameController.GetInstance().GetJournal().IsClosed() && humanoid.GetCurrentSpot().IsFinishForTest();
    }

    public override AbstractSpot GetSpot(HumanoidMove humanoid)
    {
        if (goNear)
        {
            return new WalkSpot(GameController.GetInstance().GetPlaceController().GetCurrentPlace().allInteractives.Get(interactive.interactiveId).transform.position, humanoid, false, true);
        }

        // Without a pending approach, the interactive supplies its own interaction spot.
        return GameController.GetInstance().GetPlaceController().GetCurrentPlace().allInteractives.Get(interactive.interactiveId).GetNewInteractionSpot(humanoid);
    }

    public override AbstractInteractive GetInteractive()
    {
        if (goNear) {
            return null;
        }

        return GameController.GetInstance().GetPlaceController().GetCurrentPlace().allInteractives.Get(interactive.interactiveId);
    }

    public override OverableUI GetUI()
    {
        return null;
    }

    public override Vector3 GetClicPosition(HumanoidMove humanoid)
    {
        if (humanoid == null) return Vector3.zero;
        return humanoid.transform.position;
    }

    public override void CheckPrerequisite(List<TestError> errorStack)
    {
        GameController gameController = GameController.GetInstance();

        PlaceId newCurrentPlaceId = gameController.GetPlaceController().GetGameSave().GetCurrentPlaceId();

        if (newCurrentPlaceId.level != interactive.level || newCurrentPlaceId.id != interactive.placeId)
        {
            errorStack.Add(new TestError("Unvalid Place", newCurrentPlaceId.level + "_" + newCurrentPlaceId.id, interactive.level + "_" + interactive.placeId));
        }
        else if (!goNear)
        {
            AbstractInteractive inter = gameController.GetPlaceController().GetCurrentPlace().allInteractives.Get(interactive.interactiveId);

            if (!inter.CanBeUsedByPlayer()) {
                errorStack.Add(new TestError(inter.name + " cannot be used", "False", "True"));
            }
        }
    }

    public override bool CheckErrorStack(List<TestError> errorStack)
    {
        return false;
    }

    public override void Next()
    {
        // After an approach, the first Next only switches phase; the step ends at the following
        // Next.
        if (goNear)
        {
            goNear = false;
            return;
        }

        finish = true;
    }

    public override float GetTimeScaleMax(float parentTimeScaleMax)
    {
        return parentTimeScaleMax;
    }

    public override void Loop(AbstractTestInstruction testParent) {}
}

/// <summary>
/// Applies an inventory item to an interactive in the expected place.
/// </summary>
public class ItemTestInstruction : AbstractTestInstruction
{
    private AbstractInteractiveLoader interactive;
    private ItemType item;
    private bool finish;

    public ItemTestInstruction(AbstractInteractiveLoader newInteractive, ItemType newItem)
    {
        interactive = newInteractive;
        item = newItem;

        finish = false;
    }

    public override bool IsEnd()
    {
        return finish;
    }

    public override bool CanChangeAction(HumanoidMove humanoid)
    {
        return GameController.GetInstance().GetJournal().IsClosed() && humanoid.GetCurrentSpot().IsFinishForTest();
    }

    public override AbstractSpot GetSpot(HumanoidMove humanoid)
    {
        // This step produces no spot.
        return null;
    }

    public override AbstractInteractive GetInteractive()
    {
        GameController gameController = GameController.GetInstance();

        // Each call applies the item through OnItem before returning the interactive, so repeated
        // calls apply it again.
        AbstractStatefullInteractive inter = gameController.GetPlaceController().GetCurrentPlace().allInteractives.Get(interactive.interactiveId);
        inter.OnItem(gameController.GetUIController().inventoryUI.GetItem(item));
        return inter;
    }

    public override OverableUI GetUI()
    {
        return null;
    }

    public override Vector3 GetClicPosition(HumanoidMove humanoid)
    {
        if (humanoid == null) return Vector3.zero;
        return humanoid.transform.position;
    }

    public override void CheckPrerequisite(List<TestError> errorStack)
    {
        GameController gameController = GameController.GetInstance();

        PlaceId newCurrentPlaceId = gameController.GetPlaceController().GetGameSave().GetCurrentPlaceId();

        if (newCurrentPlaceId.level != interactive.level || newCurrentPlaceId.id != interactive.placeId)
        {
            errorStack.Add(new TestError("Unvalid Place", newCurrentPlaceId.level + "_" + newCurrentPlaceId.id, interactive.level + "_" + interactive.placeId));
        }
    }

    public override bool CheckErrorStack(List<TestError> errorStack)
    {
        return false;
    }

    public override void Next()
    {
        finish = true;
    }

    public override float GetTimeScaleMax(float parentTimeScaleMax)
    {
        return parentTimeScaleMax;
    }

    public override void Loop(AbstractTestInstruction testParent) {}
}

/// <summary>
/// Clicks at a point offset from the humanoid and can turn what lies there into an interaction.
/// </summary>
public class MoveTestInstruction : AbstractTestInstruction
{
    private Vector3 offset;
    private bool finish;
    private AbstractInteractive interactive;
    private bool needHit;

    /// <summary>
    /// Same clickable layers as the grid tester, computed once per step.
    /// </summary>
    private int clicLayer;

    public MoveTestInstruction(Vector3 newOffset, bool newHit)
    {
        offset = newOffset;

        finish = false;

        interactive = null;
        clicLayer = LayerMask.GetMask(new string[] { "Decors", "PNJ", "OnlyCliquable" });
        needHit = newHit;
    }

    public override bool IsEnd()
    {
        return finish;
    }

    public override bool CanChangeAction(HumanoidMove humanoid)
    {
        return GameController.GetInstance().GetJournal().IsClosed() && humanoid.GetCurrentSpot().IsFinishForTest();
    }

    public override AbstractSpot GetSpot(HumanoidMove humanoid)
    {
        // With needHit, a ray from the camera toward the point decides the spot: a hit on a usable
        // interactive gives its interaction spot, and anything else gives a walk to the point.
        Vector3 position = GetClicPosition(humanoid);
        Vector3 origin = GameController.GetInstance().GetCameraController().GetCamera().transform.position;

        if (needHit && Physics.Raycast(origin, position - origin, out RaycastHit hit, float.MaxValue, clicLayer))
        {
            // Stored for GetInteractive, so GetSpot must run first for this step to report a
            // target.
            interactive = hit.collider.GetComponent(typeof(AbstractInteractive)) as AbstractInteractive;

            if (interactive == null || !interactive.CanBeUsed(humanoid))
            {
                return new WalkSpot(position, humanoid, false, true);
            }

            return interactive.GetNewInteractionSpot(humanoid);
        }

        // Without a hit, or when needHit is off, no interactive is reported.
        interactive = null;
        return new WalkSpot(position, humanoid, false, true);
    }

    public override AbstractInteractive GetInteractive()
    {
        return interactive;
    }

    public override OverableUI GetUI()
    {
        return null;
    }

    public override Vector3 GetClicPosition(HumanoidMove humanoid)
    {
        if (humanoid == null) return Vector3.zero;
        // The offset follows the humanoid's local axes: an unrotated humanoid facing world +Z with
        // offset (1, 0, 2) targets a point 1 to its right and 2 ahead.
        return humanoid.transform.position + humanoid.transform.right * offset.x + humanoid.transform.up * offset.y + humanoid.transform.forward * offset.z;
    }

    public override void CheckPrerequisite(List<TestError> errorStack)
    {
        
    }

    public override bool CheckErrorStack(List<TestError> errorStack)
    {
        return false;
    }

    public override void Next()
    {
        finish = true;
    }

    public override float GetTimeScaleMax(float parentTimeScaleMax)
    {
        return parentTimeScaleMax;
    }

    public override void Loop(AbstractTestInstruction testParent) {}
}
