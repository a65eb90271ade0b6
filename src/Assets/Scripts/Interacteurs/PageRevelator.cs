/*
 * Decides when a page of the given language becomes revealable and queues itself with the player
 * controller once every condition holds and the language data still allows it. Only one page is
 * queued at a time: the check waits while the player already has a page pending. GetState reports
 * 0 when not revealed, 1 when revealed and 2 when the page is also valid.
 */
using UnityEngine;

public class PageRevelator : AbstractOperated
{
	public AbstractInteractiveState.OperatedOperation[] conditions;
	public LanguageType language;
	public int pageId;
    [Tooltip("Allow several writing of the page")]
	public bool allowSeveralWrite;
	[Tooltip("Valid it right now")]
	public bool autoValidate;
	private bool revelated;

	public override void Init()
	{
	}

	public override void Resume()
	{
		// A page the language data no longer allows to reveal counts as already revealed.
		revelated = !GameController.GetInstance().GetLanguageController().GetLanguageData(language).CanRevelePage(pageId);
		UpdateIsRevelated();
	}
	
	public override void Loop()
	{
		if(isActiveAndEnabled)
		{
			UpdateIsRevelated();
		}
	}

	public override void LateLoop()
	{
	}

	public override void PhysicLoop()
	{
	}

	private void UpdateIsRevelated()
	{
		GameController gameController = GameController.GetInstance();
		//si aucun état n'est valide
		if (!revelated && !gameController.GetPlayerController().HasPageToRevele())
		{
			//vérification des étapes nécessaires
			revelated = true;
			// An empty condition list reveals immediately.
			foreach (AbstractInteractiveState.OperatedOperation condition in conditions)
			{
				if (!condition.IsValid())
				{
					revelated = false;
					break;
				}
			}

			if (revelated && gameController.GetLanguageController().GetLanguageData(language).CanRevelePage(pageId))
			{
				gameController.GetPlayerController().AddPageToRevele(this);
			}
		}
	}

	public void ForceRevelated()
    {
		GameController gameController = GameController.GetInstance();
		// Bypasses the conditions; allowSeveralWrite queues the page even when it was already
		// revealed.
		if ((!revelated && gameController.GetLanguageController().GetLanguageData(language).CanRevelePage(pageId)) || allowSeveralWrite)
		{
			gameController.GetPlayerController().AddPageToRevele(this);
		}
		revelated = true;
	}

	public void RevelePage()
	{
		GameController gameController = GameController.GetInstance();
		// The current place is saved only when the language data reports the reveal succeeded.
		if (gameController.GetLanguageController().GetLanguageData(language).RevelePage(pageId, allowSeveralWrite, autoValidate, false))
		{
			PlaceController placeController = gameController.GetPlaceController();
			placeController.GetGameSave().SavePlace(placeController.GetCurrentPlace(), true);
		}
	}

	public override bool IsOnAction()
	{
		return false;
	}

	public override bool IsCinematic()
	{
		return false;
	}

	public override int GetState()
	{
		if (revelated)
		{
			return GameController.GetInstance().GetLanguageController().GetLanguageData(language).IsValidPage(pageId) ? 2 : 1;
		}
		return 0;
	}

	public override int GetNbState()
	{
		return 3;
	}

	public override bool IsOnAnimation()
	{
		return IsOnAction();
	}
}
