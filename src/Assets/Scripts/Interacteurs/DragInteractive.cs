/*
 * Moves a box collider in fixed steps along world X or Z between numbered states, each one scale
 * units from its neighbour. CanBeUsed reads the input direction and a raycast against the Puzzle
 * layer to choose nextState. IsOverMouse shows an outline at that target, OnStartInteraction
 * commits it and starts the humanoid pulling or pushing, and OnLoopInteraction glides the collider
 * there along moveCurve. Each frame of the glide feeds a speed value to an audio RTPC.
 * currentState is the value saved and reported; nextState stays only a candidate until an
 * interaction starts.
 */
using System;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Rendering;

public class DragInteractive : AbstractTargetInteractive, AbstractPostEffectMaskMesh, HumanoidAnchor
{
	[Tooltip("doit contenir tout les états")]
	public BoxCollider dragableCollider;
	[Tooltip("echelle d'un cran")]
	public int scale;
	[Tooltip("le nb d'état, ne doit pas etre superieur ou egal à 1000 !")]
	public int nbState;
	[Tooltip("état ou se trouve l'obje au début")]
	public int initialState;
	/// <summary>
	/// Extent of the object along its axis: the probe ray starts half of it plus 0.1 beyond the
	/// collider centre.
	/// </summary>
	public float width;

	[Tooltip("orientation")]
	public bool vertical;
	[Tooltip("correction de l'orientation sur cetains plateaux")]
	public bool verticalForPad;

	[Tooltip("courbe de mouvement")]
	public AnimationCurve moveCurve;
	[Tooltip("durée de la transition d'un cran à l'autre en sec")]
	public float moveSpeed;
	[Tooltip("facteur de converion vitesse rtpc => animation")]
	public float speedAnimationScale;

	[Tooltip("Le mesh pour l'outline")]
	public Renderer oultineMesh;

	[InfoBox("RTPC", EInfoBoxType.Normal)]
	public String moveRTPC;
	public float moveRTPCSpeedScale;

	/// <summary>
	/// Position of state 0; state s lies s * scale back along the axis from here.
	/// </summary>
	private Vector3 initialPosition;
	
	//state
	private int currentState;
	private int puzzleLayer;
	private int nextState;
	
	//move
	private float moveTimeLeft;
	/// <summary>
	/// Reciprocal of the full distance, so moveTimeLeft * moveRate runs from 1 at the start down to
	/// 0 on arrival.
	/// </summary>
	private float moveRate;
	private Vector3 originPos;
	private float speed;


	protected override void OnInit()
	{
		oultineMesh.enabled = false;

		//compute initial position
		if (vertical)
		{
			// Example: collider at z = 10, initialState 2, scale 1 gives z = 12 here, and
			// GetNextPosition(2) returns 10 again, so the object starts where it was placed.
			initialPosition = dragableCollider.transform.position + new Vector3(0, 0, initialState) * scale;
		}
		else
		{
			initialPosition = dragableCollider.transform.position + new Vector3(initialState, 0, 0) * scale;
		}

		//state
		currentState = initialState;
		//init raycast parameters
		puzzleLayer = LayerMask.GetMask("Puzzle");
		// The preview target starts on the current state until CanBeUsed computes another one.
		nextState = currentState;
		//move
		moveTimeLeft = 0;
	}

	protected override void OnResume()
	{
		// Snaps to the saved state with no glide, and sends the RTPC a zero speed.
		dragableCollider.transform.position = GetNextPosition(currentState);
		moveTimeLeft = 0;
		speed = 0;

		PlaySound(SoundMove.EventType.IDLE);

		SetMoveRTPC();
	}

	public override void IsOverMouse()
	{
		if(pickInteractive != null)
		{
			PostEffectMaskRenderer.AddBloom(this);
		
			// The outline shows where the object would land, not where it is.
			oultineMesh.transform.position = GetNextPosition(nextState);
		}
	}
	
	/// <summary>
	/// Higher states sit further toward the negative axis: with initialPosition z = 12 and scale 1,
	/// state 0 is at 12 and state 4 at 8.
	/// </summary>
	private Vector3 GetNextPosition(int targetState)
	{
		if (vertical)
		{
			return initialPosition - new Vector3(0, 0, targetState) * scale;
		}
		else
		{
			return initialPosition - new Vector3(targetState, 0, 0) * scale;
		}
	}

	protected override void OnStartInteraction(HumanoidMove humanoid)
	{
		// Commits the candidate chosen by CanBeUsed; from here on currentState names the
		// destination even though the collider has not moved yet.
		currentState = nextState;

		//move compute
		//distance must be a multiple of scale
		if (vertical)
		{
			// Only the moving axis is measured, e.g. from z = 10 to z = 8 gives 2.
			moveTimeLeft = Mathf.Abs(GetNextPosition(currentState).z - dragableCollider.transform.position.z);
		}
		else
		{
			moveTimeLeft = Mathf.Abs(GetNextPosition(currentState).x - dragableCollider.transform.position.x);
		}

		//moveRate
		if (moveTimeLeft > 0)
		{
			// Example: a distance of 2 gives 0.5; a zero distance uses 1 so the rate is never a
			// division by zero.
			moveRate = (1 / moveTimeLeft);
		}
		else
		{
			moveRate = 1;
		}

		// Start point of the lerp, kept fixed for the whole glide.
		originPos = dragableCollider.transform.position;

		speed = 0;

		//play
		if (Utils.Angle2D(humanoid.transform.forward, GetNextPosition(currentState) - originPos) > 90)
		{
			humanoid.StartAction(HumanoidActionType.GRAB_PULL, this);
		}
		else
		{
			humanoid.StartAction(HumanoidActionType.GRAB_PUSH, this);
		}

		PlaySound(SoundMove.EventType.START_INTERACTION);

		SetMoveRTPC();
	}

	protected override void OnLoopInteraction(HumanoidMove humanoid)
	{
		Vector3 destination = GetNextPosition(currentState);
		float computedMoveMove = Time.deltaTime * moveSpeed;

		//animation
		if (moveTimeLeft < computedMoveMove)
		{
			moveTimeLeft = 0;
			dragableCollider.transform.position = destination;
			speed = 0;
			PlaySound(SoundMove.EventType.IDLE);
		}
		else
		{
			moveTimeLeft -= computedMoveMove;
			// Curve input is the remaining fraction, e.g. 0.5 left of 2 evaluates at 0.25;
			// Lerp(destination, origin, ratio) puts ratio 1 at the origin and 0 at the
			// destination.
			float ratio = moveCurve.Evaluate(moveTimeLeft * moveRate);
			dragableCollider.transform.position = Vector3.Lerp(destination, originPos, ratio);

			//speed
			speed = Mathf.Abs(ratio - moveCurve.Evaluate(moveTimeLeft * moveRate + 0.001f)) / 0.001f;
			speed *= speedAnimationScale;
		}

		SetMoveRTPC();
	}

	private void SetMoveRTPC()
	{
		// The RTPC only ever receives values between 0 and 100.
		SoundUtils.SetRTPCValue(moveRTPC, Mathf.Clamp(speed * moveRTPCSpeedScale, 0, 100), this.gameObject);
	}

	protected override void OnStopInteraction(HumanoidMove humanoid)
	{
		speed = 0;
		humanoid.ForceStopAction();
	}

	public override void LookAtInteractive(HumanoidMove humanoid)
	{
	}

	public override Vector3 GetLookDirection(HumanoidMove humanoid)
	{
		return humanoid.transform.forward;
	}

	public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
	{
		Material usedMaterial = GameController.GetInstance().GetUIController().outlineBloomMat;
		// One draw per material slot so every submesh of the outline gets the bloom material.
		for (int i = 0; i < oultineMesh.materials.Length; i++)
		{
			commandBuffer.DrawRenderer(oultineMesh, usedMaterial, i);
		}
	}

	public bool OnlyOneFrame()
	{
		return true;
	}

	public override void ForceState(int newState, bool allowTransition)
	{
		// Jumps without a glide and leaves nextState unchanged until CanBeUsed recomputes it.
		currentState = newState;
		dragableCollider.transform.position = GetNextPosition(currentState);
	}

	public override int GetDefaultState()
	{
		return initialState;
	}

	public override int GetNbState()
	{
		return nbState;
	}

	public override int GetState()
	{
		return currentState;
	}

	public override bool ToSave()
	{
		return true;
	}

	public override bool CanBeUsed(HumanoidMove humanoid)
	{
		// nextState is recomputed only while no interaction is awaited, so the target chosen
		// before waiting stays fixed.
		if (!waitInteraction)
		{
			//check state
			Vector3 moveDirection = GameController.GetInstance().GetInputsController().MoveDirection(dragableCollider.transform.position);
			Vector3 cubePos = dragableCollider.transform.position;
			int nextStateIndication;

			if (vertical)
			{
				if (moveDirection.z > 0)
				{
					cubePos += new Vector3(0, 0, width * 0.5f + 0.1f);
				}
				else
				{
					cubePos -= new Vector3(0, 0, width * 0.5f + 0.1f);
				}

				// Finds the nearest Puzzle-layer obstacle in the move direction; no hit means the
				// move is bounded only by the input.
				if (Physics.Raycast(cubePos, new Vector3(0, 0, moveDirection.z), out RaycastHit hitInfo, float.MaxValue, puzzleLayer))
				{
					// The 0.1 absorbs float error before truncation, e.g. a gap of 1.95 becomes 2
					// rather than 1.
					nextStateIndication = (int)(hitInfo.point.z - cubePos.z + 0.1f);
					if (moveDirection.z > 0)
					{
						// The move is the smaller of the free gap and the requested amount, e.g.
						// gap 3 and input 1 gives 1.
						nextStateIndication = Mathf.Min(nextStateIndication, (int)moveDirection.z);
					}
					else
					{
						nextStateIndication = Mathf.Max(nextStateIndication, (int)moveDirection.z);
					}
				}
				else
				{
					nextStateIndication = (int)moveDirection.z;
				}
			}
			else
			{
				if (moveDirection.x > 0)
				{
					cubePos += new Vector3(width * 0.5f + 0.1f, 0, 0);
				}
				else
				{
					cubePos -= new Vector3(width * 0.5f + 0.1f, 0, 0);
				}

				if (Physics.Raycast(cubePos, new Vector3(moveDirection.x, 0, 0), out RaycastHit hitInfo, float.MaxValue, puzzleLayer))
				{
					nextStateIndication = (int)(hitInfo.point.x - cubePos.x + 0.1f);
					if (moveDirection.x > 0)
					{
						nextStateIndication = Mathf.Min(nextStateIndication, (int)moveDirection.x);
					}
					else
					{
						nextStateIndication = Mathf.Max(nextStateIndication, (int)moveDirection.x);
					}
				}
				else
				{
					nextStateIndication = (int)moveDirection.x;
				}
			}

			// Integer division, so with scale 2 a one-unit gap gives zero steps.
			nextStateIndication /= scale;

			// Subtracted because moving toward the positive axis lowers the state: currentState 3
			// and indication 2 give 1, clamped to 0 .. nbState - 1.
			nextState = Mathf.Clamp(currentState - nextStateIndication, 0, nbState - 1);
		}

		// The return value ignores the computed state: it is true whenever waitInteraction is set
		// or pickInteractive is non-null.
		return waitInteraction || pickInteractive != null;
	}

	protected override bool IsOnAction(HumanoidMove humanoid)
	{
		return moveTimeLeft > 0;
	}

	public Transform GetAnchorTransform()
	{
		return dragableCollider.transform;
	}

	public float GetSpeed()
	{
		return speed;
	}

	public override bool NeedInteraction()
	{
		return true;
	}

	public override InteractiveCursorType GetCursorType()
	{
		return InteractiveCursorType.GRAB_MOVE;
	}

    public override void OnItem(ItemDefinition item)
    {
    }

    public override void OnDragOver()
    {
    }

    public override bool CanReceiveItem()
    {
        return false;
    }

    public override void Hide()
    {
    }

    public override bool CanBeUsedByPlayer()
    {
		return CanBeUsed(GameController.GetInstance().GetPlayerController().GetHumanoid());
	}

    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        return null;
    }

    public override PNJ GetFollowable()
    {
        return null;
    }

    public void ForceStop()
    {
    }

    protected override AbstractInteractive.InteractionPadInfo GetPadInfos()
    {
		return null;
	}

    public override OverableUI TryEnterUI(bool onSelect)
    {
		// Entering through the UI shows the same outline preview as mouse hovering.
		IsOverMouse();
		return null;
    }

    public override bool DisplayCursor()
    {
        return false;
    }

    public int GetNextState()
    {
        return nextState;
    }

    public override ItemReceiver GetItemReceiver()
    {
        return null;
    }

    public bool ForceY()
    {
        return false;
    }

    public override bool InRadar()
    {
        return false;
    }

    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        return new AbstractPadInteractive[0];
    }

    public override AbstractPadUI GetUIBrowser()
    {
        return null;
    }

    public override bool IsRadarNew()
    {
        return false;
    }

	public override void FlagHasBeenUsed()
    {
	}

	public override bool HasBeenFlagUsed()
	{
		return false;
	}
}
