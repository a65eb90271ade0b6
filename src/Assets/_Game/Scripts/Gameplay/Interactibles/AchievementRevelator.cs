/*
 * Watches an achievement's unlock requirements every frame and asks the platform controller to
 * unlock it once they hold. Loop skips the check in demo builds, during a cutoff transition, when
 * the platform already reports the achievement unlocked, and after it has been revealed unless the
 * platform allows retries. The test depends on the achievement type: the three link achievements
 * count solved terminal links, and any other type passes at once. Every configured condition that
 * has an associated object must then also be valid. Its revealed flag doubles as a two-value
 * state, while the interaction members only return fixed values or do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementRevelator : AbstractStatefullInteractive
{
    public AbstractInteractiveState.OperatedOperation[] conditions;
    public AchievementType achievement;
    /// <summary>
    /// Set once the test passes or a positive state is forced; while set, Loop stops re-testing
    /// unless the platform allows unlock retries, in which case it is recomputed each frame and can
    /// fall back to false.
    /// </summary>
    private bool revelated;

    override public void Init()
    {
        revelated = false;
    }

    override public void Resume()
    {
    }

    override public void Loop()
    {
        GameController gameController = GameController.GetInstance();
        AbstractPlateform plateformController = gameController.GetPlateformController();
        
        if (!plateformController.IsDemo() && (!revelated || plateformController.CanRetryUnlockAchievements()) && !gameController.GetUIController().cutoffUI.IsOnTransition() && !plateformController.IsUnlockAchievement(achievement))
        {
            switch (achievement)
            {
                case AchievementType.META_FIRST_LINK:
                    revelated = gameController.GetUIController().GetTerminalUI().GetNbSolvedLinks() >= 1;
                break;
                case AchievementType.META_HALF_LINK:
                    // Integer division rounds half down: with 7 links, 3 solved are enough; with 0
                    // links this case and the next one pass immediately, since 0 >= 0.
                    revelated = gameController.GetUIController().GetTerminalUI().GetNbSolvedLinks() >= gameController.GetUIController().GetTerminalUI().GetNbLinks()/2;
                break;
                case AchievementType.META_ALL_LINK:
                    revelated = gameController.GetUIController().GetTerminalUI().GetNbSolvedLinks() >= gameController.GetUIController().GetTerminalUI().GetNbLinks();
                break;

                default:
                    revelated = true;
                break;
            }

            if (revelated && conditions != null)
            {
                // Conditions whose associated field is null are skipped and cannot block the
                // unlock; the first invalid one with an associated object ends the check.
                foreach (AbstractInteractiveState.OperatedOperation condition in conditions)
                {
                    if (condition.associated != null && !condition.IsValid())
                    {
                        revelated = false;
                        break;
                    }
                }
            }

            // The unlock request is skipped once the platform reports the achievement unlocked,
            // because the outer test then fails.
            if (revelated){
                gameController.GetPlateformController().UnlockAchievement(achievement);
            }
        }
    }

    override public void PhysicLoop()
    {
    }

    override public bool IsOnAction()
    {
        return false;
    }

    override public bool IsCinematic()
    {
        return false;
    }

    override public int GetState()
    {
        // Reports 1 also when the platform already has the achievement, even if this object never
        // revealed it itself.
        if (revelated || GameController.GetInstance().GetPlateformController().IsUnlockAchievement(achievement))
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    override public int GetNbState()
    {
        return 2;
    }

    override public void ForceState(int newState, bool allowTransition)
    {
        // Any positive state marks it revealed; without unlock retries, Loop then neither re-tests
        // nor calls UnlockAchievement for that forced state.
        revelated = newState > 0;
    }

    override public void PrepareInteraction(HumanoidMove humanoid)
    {
    }

    override public void StartInteraction(HumanoidMove humanoid, ItemDefinition item)
    {
    }

    override public void StopInteraction(HumanoidMove humanoid)
    {
    }

    override public void LoopInteraction(HumanoidMove humanoid)
    {
    }

    override public bool ForceTransition(HumanoidMove humanoid)
    {
        return true;
    }

    override public bool ForceQuit(HumanoidMove humanoid)
    {
        return true;
    }

    override public bool IsEndInteraction(HumanoidMove humanoid)
    {
        return true;
    }

    override public bool ForcePlayerToRun()
    {
        return false;
    }

    override public bool ForcePlayerToWalk()
    {
        return false;
    }

    override public InteractionSpot GetNewInteractionSpot(HumanoidMove humanoid)
    {
        return null;
    }

    override public InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.MOVE;
    }

    override public SpotType GetSpotType()
    {
        return SpotType.WALK;
    }

    /// <summary>
    /// No humanoid can use it, and GetNewInteractionSpot above offers no spot.
    /// </summary>
    override public bool CanBeUsed(HumanoidMove humanoid)
    {
        return false;
    }

    override public bool OpenKeys()
    {
        return false;
    }

    override public void LookAtInteractive(HumanoidMove humanoid)
    {
    }

    override public Vector3 GetLookDirection(HumanoidMove humanoid)
    {
        return humanoid.transform.forward;
    }

    override public bool IsPlayerOnAction()
    {
        return false;
    }

    override public bool ReUse()
    {
        return false;
    }

    override public bool IsReady()
    {
        return false;
    }

    override public Vector3 GetTargetPosition()
    {
        return Vector3.zero;
    }

    override public void OnZoomCut(HumanoidMove humanoid)
    {
    }

    override public void OnUnZoomCut(HumanoidMove humanoid)
    {
    }

    override public void OnUnZoomEnd(HumanoidMove humanoid)
    {
    }

    override public void IsOverMouse()
    {
    }

    override public void OnOver()
    {
    }

    override public void OnChangeCamera(AbstractZoneCamera newCamera)
    {
    }

    override public bool NeedLookOnCinematic()
    {
        return false;
    }

    override public void SearchPlaceToLoad(HashSet<PlaceId> linkedPlace)
    {
    }

    override public bool CanBeEscaped()
    {
        return false;
    }

    /// <summary>
    /// Marked for saving, with GetDefaultState below giving 0 as the unrevealed value.
    /// </summary>
    override public bool ToSave()
    {
        return true;
    }

    override public int GetDefaultState()
    {
        return 0;
    }

    override public bool NeedInteraction()
    {
        return true;
    }

    override public InteractiveCursorType GetAimCursor()
    {
        return InteractiveCursorType.MOVE;
    }

    override public void OnItem(ItemDefinition item)
    {
    }

    override public void OnDragOver()
    {
    }

    override public bool CanReceiveItem()
    {
        return false;
    }

    override public void Hide()
    {
    }

    override public bool CanBeUsedByPlayer()
    {
        return false;
    }

    override public AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        return null;
    }

    override public PNJ GetFollowable()
    {
        return null;
    }

    override protected AbstractInteractive.InteractionPadInfo GetPadInfos()
    {
        return null;
    }

    override public OverableUI TryEnterUI(bool onSelect)
    {
        return null;
    }

    override public bool DisplayCursor()
    {
        return true;
    }

    override public ItemReceiver GetItemReceiver()
    {
        return null;
    }

    override public bool InRadar()
    {
        // Kept out of the radar; the radar list below is an empty array rather than null.
        return false;
    }

    override public AbstractPadInteractive[] GetRadarInteractives()
    {
        return new AbstractPadInteractive[0];
    }

    override public AbstractPadUI GetUIBrowser()
    {
        return null;
    }

    override public bool IsRadarNew()
    {
        return false;
    }

    override public void FlagHasBeenUsed()
    {
    }

    /// <summary>
    /// Never reports being used, as FlagHasBeenUsed records nothing.
    /// </summary>
    override public bool HasBeenFlagUsed()
    {
        return false;
    }
}
