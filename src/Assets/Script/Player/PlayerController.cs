using UnityEngine;
using System.Collections.Generic;

/**
 * Classe controlant le joueur
 */
public class PlayerController : MonoBehaviour {


	// ---------------------------------------------------------
	// Gestion des variables


	/**
	 * Journal du joueur
	 */
	public PlayerJournal playerJournal;

	/**
	 * Tatouage du joueur
	 */
	public PlayerTatoo tatoo;

	/**
	 * Récupération des meshs sans tête (et sans pages)
	 */
	public SkinnedMeshRenderer playerMainMesh;
	public Mesh noHeadMesh;
	private bool headDisplayed;

	/**
	 * Référence du joueur pour les régions
	 */
	public Transform collisionTrigger;


	/**
	 * Elements necessaires aux renderers
	 */
	private Renderer[] playerRenderers;

	/**
	 * Elements necessaires aux colliders
	 */
	private Collider[] playerColliders;

	/**
	 * Liste des pages a reveler
	 */
	private List<PageRevelator> pageRevelators;

	/**
	 * Elements humanoide du joueur
	 */
	private HumanoidMove playerMove;

	/**
	 * Permet d'extraire la position du joueur pour les cinematiques
	 * et d'ignorer le deplacement de la position du joeur en cas d'animation
	 */
	private AbstractSpot cinematicSpot;

	/**
	 * Pseudo spot nécessaire pour l'enchainement cinématique-dialogue90
	 */
	private AbstractSpot deferedCinematicSpot;

	/**
	 * Booléen nécessaire pour les dialogues à la première personne
	 */
	private bool onCinematic;


	// ---------------------------------------------------------
	// Fonctions


	/**
	 * Déclaration des templates nécessaires au perso
	 */
	public void Init(Portal portal) {
		playerMove = this.GetComponentInChildren<HumanoidMove> ();
		playerRenderers = this.GetComponentsInChildren<Renderer>();
		playerColliders = this.GetComponentsInChildren<Collider>();
		pageRevelators = new List<PageRevelator>();

		// The base speed is captured once, so ChangeRunSpeed always scales from it and repeated
		// calls do not compound.
		initialRunSpeed = playerMove.runSpeed;

		playerMove.Init (new PortalSpot (portal, false), false, true, 1f, HumanoidAnimatorType.DEFAULT, 0, UnityEngine.AI.ObstacleAvoidanceType.HighQualityObstacleAvoidance);

		cinematicSpot = null;
		deferedCinematicSpot = null;
		onCinematic = false;

		playerJournal.Init ();
		tatoo.Init ();

		defaultMesh = playerMainMesh.sharedMesh;
		headDisplayed = true;

		// The trigger is detached from the player hierarchy. Unity keeps its world position, but
		// it no longer follows the player transform by itself.
		this.collisionTrigger.transform.SetParent (null);
	}


	/**
	 * Gestion des effets du joueur
	 */
	public void Loop() {
		// Reférences au game controller
		GameController gameController = GameController.GetInstance();
		UIController uiController = gameController.GetUIController();
		InputsController inputsController = gameController.GetInputsController();
		bool onCameraAnim = gameController.GetCameraController().IsOnAnimation();

		// Gestion de la cinematique
		onCinematic = cinematicSpot != null;

		// Si on ne devrait pas y etre
		if (cinematicSpot != null &&
			playerMove.GetCurrentSpot().IsFinish() &&
			!playerMove.IsOnAction()) {

			// onCinematic was computed before this reset, so it stays true for the rest of this
			// frame.
			cinematicSpot = null;
		}

		// Il se peut egalement qu'on soit en cinématique sans "typer" comme tel le spot
		if (!onCinematic) {
			// A place can put the player in a cinematic without a cinematic spot.
			onCinematic = gameController.GetPlaceController().GetCurrentPlace ().IsCinematic (playerMove);
		}

		uiController.cinematicUI.SetCinetamic (onCinematic);


		// Etape 2 : Gestion du comportement souris
		InteractiveCursorType cursorType;
		OverableInteractive overableInteractive;
		ItemReceiver itemReceiver;
		AbstractSpot mouseSpot = inputsController.SearchNewSpot (
										this.transform.position, out cursorType, out overableInteractive, out itemReceiver);
		OverableUI overableUi = inputsController.GetOverUI ();

		// Si on ne peut rien faire (cad camera animee ou demandant un cholix parmi plusieurs récupérations)
		SpotType currentSpotType = playerMove.GetCurrentSpot ().GetSpotType (playerMove);
		// Any one of these states blocks player input on the world for this frame.
		bool disableCursor = (onCameraAnim ||
							  gameController.GetCameraController().GetTargetZone().IsDisableCursor()
							  || uiController.cutoffUI.IsOnTransition()
							  || (currentSpotType == SpotType.FOLLOW && !playerMove.IsOnAllowedDoorLayer())
							  || uiController.inventoryUI.OnAnimation()
							 );

		// En absence de cinematique
		if (overableUi != null && overableUi.ForceCusorOn () && !onCameraAnim) {
			// With a UI forcing the cursor, a click on an item receiver moves to it when the
			// inventory does not open. Otherwise the UI handles the click and the cursor stays
			// enabled.
			if (itemReceiver != null && inputsController.OnGameClic() && !inputsController.TryOpenInventory (itemReceiver) && mouseSpot != null) {
				playerMove.ChangeSpot (mouseSpot, false);
			} else {
				overableUi.CheckClick ();
				disableCursor = false;
			}
		} else if (!disableCursor && !onCinematic && currentSpotType != SpotType.TRANSITION && !playerMove.IsOnAction()) {
			// On commence par le UI

			// Si ui prioritaire sur l objet
			if (overableUi != null) {
				overableUi.CheckClick ();
			} else {
				// Si on est pas sur un UI et si un item peut etre ramassé
				if (itemReceiver != null) {
					// Si touche entrée, on ramasse, sinon on vérifie juste le zoom du Pad
					if (inputsController.OnGameClic() && !inputsController.TryOpenInventory (itemReceiver) && mouseSpot != null) {
						playerMove.ChangeSpot (mouseSpot, false);
					}
				}
				// Sinon donner le comportement en fonction du click
				else {
					switch (currentSpotType) {
					case SpotType.TALK:
						// si prochain spot talk, ou action
						if (inputsController.OnGameClic() && mouseSpot != null) {
							AbstractSpot currentSpot = playerMove.GetCurrentSpot ();
							// Cas speciale si on en est déja pas loin, alors on détruit le spot courant, et on va au plus près du que mouse spot
							if (mouseSpot.IsSameSpot (currentSpot)) {
								currentSpot.Quit (playerMove);
								mouseSpot = new WalkSpot (playerMove.GetAgentPosition (), playerMove, false, false);

							}
							playerMove.ChangeSpot (mouseSpot, false);
						}
						break;

					case SpotType.LOOK:

						if (inputsController.OnGameClic()) {
							bool zoomActiveInItem = uiController.closeZoomUI.IsOnZoom ();

							// Si pas de nouvel objet mouseSpot peut être soit nul, soit vide (juste deplacement),
							//   => Soit contempler la vision 
							//   => Soit quitter la contempaltion
							if (!zoomActiveInItem &&  cursorType == InteractiveCursorType.MOVE) {
								// A plain move click while not zoomed ends the look.
								playerMove.GetCurrentSpot().Quit(playerMove);
							}

							// On peut néanmoins quitter la vision portail à tout moment 
							if (!zoomActiveInItem) {
								if (cursorType == InteractiveCursorType.PORTAL_CLOSED ||
								   cursorType == InteractiveCursorType.PORTAL_OPEN) {
									playerMove.GetCurrentSpot().Quit(playerMove);
								}
							}

							// Si on a mouseSpot comme vision, alors on quitte si zoom 
							if (cursorType == InteractiveCursorType.ACTION) {
								// The action is deferred: it becomes the cinematic spot in the
								// cursor step, once no transition is running.
								playerMove.GetCurrentSpot().Quit(playerMove);
								deferedCinematicSpot = mouseSpot;
							} else if (cursorType == InteractiveCursorType.TALK) {
								playerMove.ChangeSpot (mouseSpot, false);
							}
						}
						break;
						
					case SpotType.AIM:



						// Si on peut lancer un objet
						if (cursorType == InteractiveCursorType.THROW ||
							cursorType == InteractiveCursorType.GRAB_MOVE) {
							if (inputsController.OnGameClic() && mouseSpot != null) {
								playerMove.ChangeSpot (mouseSpot, false);
							}
						}
						// Sinon
						else {
							// Mise à jour du curseur
							cursorType = playerMove.GetCurrentSpot ().GetAimCursor ();

							// si click on quit
							if (inputsController.OnGameClic()) {
								playerMove.GetCurrentSpot ().Quit (playerMove);
							}
						}
						break;
					case SpotType.WALK:
					case SpotType.FOLLOW:
						// on peut changer de target
						if (inputsController.OnGameClic() && mouseSpot != null) {
							playerMove.ChangeSpot (mouseSpot, false);
						}
				
						break;
					}
				}
			}
		// En cas de cinematique
		} else if (!disableCursor && onCinematic) {
			if (currentSpotType == SpotType.TALK) {
				if (overableUi != null) {
					overableUi.CheckClick ();
				}
				// Si prochain spot talk ou auto action, on regarde si on quitte
				else if (inputsController.OnGameClic()) { // On quitte  peut importe le prixdsr
					playerMove.GetCurrentSpot().Quit(playerMove);
				}
			}
		}


		// Gestion des sons d'ambiance
		if (!disableCursor && !onCinematic) {
			inputsController.PostLoop ();
		}

		// Recuperation des infos pour la suite
		playerMove.Loop (true, onCinematic, false, gameController.GetPlaceController ().GetCurrentPlace ().GetPlayerSpecificAnimation ());



		// Gestion du tatoo
		if (!gameController.GetPauseController().InPause()) {
			// During a PNJGhost interaction the tatoo loop runs even in a cinematic. In every
			// other case it runs only while the player is idle and free.
			bool nonAvailableTatooContext = onCinematic && playerMove.GetCurrentSpot ().GetType ().Equals (typeof(InteractionSpot)) && ((InteractionSpot)playerMove.GetCurrentSpot ()).GetInteractive ().GetType().Equals(typeof(PNJGhost));
			if (nonAvailableTatooContext || (!onCinematic && !disableCursor && deferedCinematicSpot == null  && !uiController.cutoffUI.IsOnTransition() && 
									   !playerMove.IsOnAction() && playerMove.GetCurrentSpot().GetSpotType(playerMove) != SpotType.TRANSITION)) {

				tatoo.Loop ();

			}
		}

		// Gestion des curseurs
		if (overableUi != null && overableUi.ForceCusorOn () && !onCameraAnim) {
			disableCursor = false;
			cursorType = overableUi.GetCursorType ();

		// Si cinematique non finie et pas de dialogue postéré : on la lance
		} else if (deferedCinematicSpot != null && !uiController.cutoffUI.IsOnTransition()) {
			// The deferred spot is promoted here. This branch is skipped while a transition is
			// running, so it retries in a later frame.
			cinematicSpot = deferedCinematicSpot;
			deferedCinematicSpot = null;
			playerMove.ChangeSpot(cinematicSpot, false);
			cursorType = InteractiveCursorType.CINEMATIC;
			disableCursor = true;
			
		} else if (onCinematic) {
			cursorType = InteractiveCursorType.CINEMATIC;
			// During a cinematic the cursor stays visible only on a talk spot.
			disableCursor = disableCursor || currentSpotType != SpotType.TALK;

		} else if (playerMove.IsOnAction ()) {
			disableCursor = true;
		}


		// Sinon, on modifie si on fait une action particulière (on conserve celui en cours de transition)
		else {
			SpotType currentSpeType = playerMove.GetCurrentSpot ().GetSpotType (playerMove);

			// Si objectif d'aller sur un point, on affiche ou non le curseur en fonction de si on a atteint ou non le point
			if (currentSpeType == SpotType.LOOK) {
				// Sauf si portail, auquel cas c'est un move, car le contemplation du portail se fait à l'arrivée
				if (cursorType == InteractiveCursorType.PORTAL_CLOSED ||
				   cursorType == InteractiveCursorType.PORTAL_OPEN) {
					// While looking, a portal shows a move cursor, because portal contemplation
					// happens on arrival.
					cursorType = InteractiveCursorType.MOVE;
				}
				disableCursor = disableCursor || uiController.cutoffUI.IsOnTransition();
			}
			else if (currentSpeType == SpotType.TRANSITION) {
				disableCursor = true;
			}

			else if (uiController.cutoffUI.IsOnTransition()) {
				disableCursor = true;
			}
			// Check si il y a une page a reveler. Si c'est le cas on lance le premier en priorité
			else if (this.HasPageToRevele ()) {
				// Reveal waits until the player is not both down and moving.
				if (!playerMove.IsDown () || !playerMove.IsMoving ()) {
					// On verifie que l'inventaire n'est pas en animation
					if (!uiController.inventoryUI.OnAnimation ()) {
						// On revele les pages
						foreach (PageRevelator pageRevelator in pageRevelators) {
							pageRevelator.RevelePage ();
						}

						// On efface tout
						pageRevelators.Clear ();
				
						// On verifie si le joueur est en l'air
						if (playerMove.IsOnAngle () || playerMove.IsDown ()) {
							// When the player is on an angle or down, the journal UI opens
							// directly instead of playing the journal action.
							gameController.GetJournal ().AutoOpenJournal ();
						} else {
							playerMove.Stop (false, false, true);
			
							// && binds tighter than ||, so DEFAULT always qualifies and STEALTH
							// only when not down.
							if (playerMove.GetAnimatorType() == HumanoidAnimatorType.DEFAULT ||
							   playerMove.GetAnimatorType() == HumanoidAnimatorType.STEALTH &&
							   !playerMove.IsDown ()) {
								playerMove.StartAction (HumanoidActionType.JOURNAL, null, false);
								playerJournal.Show ();
							} else {
								gameController.GetJournal ().AutoOpenJournal ();
							}
						}
						disableCursor = true;
					}
				}
			}
		}



		// Fallback if follow spot and leader cannot been followed
		if (playerMove.GetCurrentSpot ().GetType ().Equals (typeof(FollowSpot)) && 
		    !((FollowSpot)playerMove.GetCurrentSpot()).GetLeader().FollowableByPlayer()) {
			// A follow spot whose leader is no longer followable is stopped, so the player does
			// not trail that leader.
			playerMove.Stop (false, false, true);
		}


		gameController.uiController.toolTipUI.Loop ();
		inputsController.SetCursor (cursorType, disableCursor);


		// The target cursor is hidden whenever the main cursor is off, in a cinematic, aiming or
		// under attack.
		if (disableCursor || onCinematic || cursorType == InteractiveCursorType.AIM 
                          || uiController.detectionHaloUI.IsOnAttack())
		{
			gameController.targetCursor.Hide ();
		}


		// Gestion du libellé item si cinematic
		if (onCinematic) {
			inputsController.RemovePreviousInteractive ();
		} else {
			// Arret du slowdown si on ne fait rien
			if (!playerMove.IsPicking () && !gameController.uiController.cutoffUI.IsOnTransition () && 
				!gameController.uiController.closeZoomUI.IsOnZoom()) {
                // Reset si z'est un warpspot ou autre feinte
                playerMove.StopActionsAnimation();
			}

			// On observe l'objet si on la dans le cone et sur le trajet
			if (overableInteractive != null && !inputsController.IsDragging ()) {
				overableInteractive.OnOver ();
			}
		}

        // This runs every frame, but the mesh is swapped only when the place's head setting
        // changes.
        UpdatePlayerHead();
    }

    private void UpdatePlayerHead()
    {
        bool displayHead = GameController.GetInstance().GetPlaceController().GetCurrentPlace().DisplayPlayerHead();
        if(displayHead != headDisplayed)
        {
            if (displayHead)
            {
                playerMainMesh.sharedMesh = defaultMesh;
            }
            else
            {
                playerMainMesh.sharedMesh = noHeadMesh;
            }
            headDisplayed = displayHead;
        }
    }


    /**
     * Gestion des effets speciaux du joueur en Physic
     */
    public void PhysicLoop() {
		CameraController cameraController = GameController.GetInstance().GetCameraController ();
		playerMove.canRun = cameraController.PlayerCanRun ();
		playerMove.PhysicLoop (cameraController.PlayerForceRun (), !playerMove.canRun);
	}


	/**
	 * Lance une cinématique déclarée via l'endroit spécifié
	 */
	public void LaunchCinematic() {
		// The current spot becomes the cinematic spot, without any spot change.
		cinematicSpot = playerMove.GetCurrentSpot();
	}


	/**
	 * Lance une cinématique déclarée via le switch
	 */
	public void LaunchCinematic(AbstractInteractive cinematicInteractive, bool forceStaticSpot = false) {
		InteractionSpot interaction = cinematicInteractive.GetNewInteractionSpot (playerMove);
		if(forceStaticSpot) {
			// With forceStaticSpot, SetStaticPosition(true) is called on the spot before it is
			// assigned.
			interaction.SetStaticPosition(true);
		}

		cinematicSpot = interaction;

		playerMove.ChangeSpot(cinematicSpot, false);
	}


	/**
	 * Test si on est en mode cinématique
	 */
	public bool IsOnCinematicSpot() {
		return cinematicSpot != null;
	}


	/**
	 * Renvoi l'objet Humanoid
	 */
	public HumanoidMove GetHumanoid() {
		return playerMove;
	}


	/**
	 * On test si on est en action
	 */
	public bool IsOnAction() {
		// A cinematic spot counts as an action, whatever the current spot reports.
		return playerMove.GetCurrentSpot ().IsPlayerOnAction () || cinematicSpot != null;
	}


	/**
	 * Fonction d'affichage et d'occultation ?
	 */
	public bool IsDisplayed() {
		// On affiche le joueur si un de ses renderers est actif
		foreach (Renderer renderer in playerRenderers) {
			if (renderer.enabled) {
				return true;
			}
		}

		return false;
	}
	
	public void DisplayPlayer(bool display) {
		foreach (Renderer renderer in playerRenderers) {
			renderer.enabled = display;
		}
	}

	public void ShowPlayerShadow(bool displayShadow) {
		foreach (Renderer renderer in playerRenderers) {
			if (displayShadow) {
				renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
			} else {
				renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			}
		}
	}

	public void PausePlayerAnimator(bool pause) {
		playerMove.GetAnimator().SetPause (pause);
	}
	
	public void DisplayPlayerColliders(bool display) {
		foreach (Collider collider in playerColliders) {
			collider.enabled = display;
		}
	}





	/**
	 * Gestion des Pages à  revelé
	 */
	public void AddPageToRevele(PageRevelator pageRevelator) {
		pageRevelators.Add (pageRevelator);

		// The current move is forced to finish after the page is queued.
		playerMove.GetCurrentSpot ().ForceFinishMove ();
	}

	public void ClearPageToRevele() {
		pageRevelators.Clear ();
	}

	public bool HasPageToRevele() {
		return pageRevelators.Count > 0;
	}


	/**
	 * Gestion des cameras
	 */
	public bool IsOnCinematic() {
		return this.onCinematic;
	}

	/**
	 * Est-ce que la caméra devrait update la scene ?
	 */
	public bool ForceUpdateCameraZone() {
		// The camera zone is forced to update only while moving, and only after a UI click or
		// while following.
		return playerMove.IsMoving() &&
					(GameController.GetInstance ().GetInputsController ().OnUiClic () ||
					playerMove.GetCurrentSpot().GetSpotType(playerMove) == SpotType.FOLLOW);
	}

	public void SetDeferedCinematicSpot(AbstractSpot newCinematiCSpot) {
		this.deferedCinematicSpot = newCinematiCSpot;
	}

    public void StopDeferedCinematicSpot() {
        deferedCinematicSpot = null;
    }

    public void StopCinematicSpot() {
		this.cinematicSpot = null;
	}





    /// <summary>
    /// Init overwrites this with the renderer's shared mesh, so the value set in the Inspector is
    /// not kept.
    /// </summary>
    public Mesh defaultMesh;
    private float initialRunSpeed;

    public void ChangeRunSpeed(float additionalPlayerSpeedRate)
    {
        // For example, initial speed 5 and rate 0.2 give 6. A rate of 0 restores the initial
        // speed.
        playerMove.ChangeRunSpeed(initialRunSpeed * (1f + additionalPlayerSpeedRate));
    }
}
