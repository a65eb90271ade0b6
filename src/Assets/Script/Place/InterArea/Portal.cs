using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

/**
 * Classe permettant de gérer le portail, outil chargée de lancer les écrans de transition, la caméra ainsi que les déplacements pathfinding
 */
public class Portal : MonoBehaviour, AbstractPadInteractive, OverableInteractive {

	// ---------------------------------------------------------
	// Gestion des variables

	/**
	 * Caméra du lieu
	 */
	public ZoneCamera cameraZone;

	/**
	 * Liste des caméras alternatives si plusieurs caméras possibles pour ce même portail
	 * (exemple d'application portail de l'asile)
	 */
    public AlternativeCamera[] altCameraZones;

    /// <summary>
    /// A camera alternative applies only when every condition holds. An empty conditions array
    /// counts as valid, so such an entry always wins if nothing before it did.
    /// </summary>
    [System.Serializable]
    public class AlternativeCamera
    {
        public ZoneCamera altCameraZone;
        public AbstractInteractiveState.OperatedOperation[] conditions;

        public bool IsValid()
        {
            foreach (AbstractInteractiveState.OperatedOperation condition in conditions)
            {
                if (!condition.IsValid())
                {
                    return false;
                }
            }
            return true;
        }
    }
        
	/**
	 * Porte eventuelle associée au portail, la porte est le super proprietaire opérant l'ouverture
	 */
	public Door door;

    /**
     * Pour quelques portails fonctionnant de pair, il faut les cacher selon la direction empruntée
     */
    public PortalHideType hide;
    public enum PortalHideType { SHOW, HIDE, HIDE_IF_CLOSED }

    /**
     * Permet de renseigner s'il y a un garde chargé de la surveillance de ce portail
     * si oui, on bloque également le portail
     * permet effectivement aux gardes de patouiller sur un ou des secteurs
     */
    public Guard guard;

	/**
	 * Interaction si le portail ne peut pas etre emprunté (Exemple de cas d'utilisation, coupe-feu de l'Asile)
	 * Si le portail a des big features on différencie les requeteurs et le résultat de l'interaction
	 */
	public AbstractInteractive interactionIfClosed;

	public bool runOnPortal;


	/**
	 * Lien de chargement du portail suivant 
	 */
	public PortalLoader linkedPortalLoader;


	/**
	 * Liste des portails de reset associés
	 */
	public ResetPortal[] alternativeLinkedPortalLoaders;
	[System.Serializable]
	public class ResetPortal {
		public PortalLoader resetPortalLoader;
		public AbstractInteractiveState.OperatedOperation[] conditions;

		public bool IsValid()
		{
			foreach (AbstractInteractiveState.OperatedOperation condition in conditions)
			{
				if(!condition.IsValid())
				{
					return false;
				}
			}
			return true;
		}
	}

	/**
	 * Liste de portails à reset si requis par un état invisible
	 * placedId = -1 pour dire que c'est le même lieu
	 */
	public ResetPortal[] resetPortals;


    /// <summary>
    /// Portail purement utilité pour demo => pas d'accès, respawn dans position du portail et quitte l'application en arrivant
    /// </summary>
    public bool endDemo;


	/**
	 * Portail de respawn => Pas de déplacement
	 */
	public bool respanwPortal;

	/*
	 * Decallage vectoriel permettant de detecter un deplacement dans un enclos par rapport au point d'entré
	 */
	public Vector3 enterOffset;

	/*
	 * Decallage vectoriel permettant de determiner le deplacement de sortie d'un enclos par rapport au point d'entré
	 */
	public Vector3 exitOffset;

	/**
	 * Décallage vectoriel nécessaire pour respawn le joueur avant l'arrivé de la caméra zone (car il faut la bonne caméra zone pour avoir positionné le joueur)
	 */
	public Vector3 centerOffset;

	/**
	 * Delay pour lancer notre le transition video
	 */
	public float uiTransitionDelay;
	public BlinkType blinkType;

	[System.Serializable]
	public class PortailActionAuto {
		public AbstractInteractive actionAuto;
		public bool cinematic;
		public bool cannotBeInterrupted;

		public AbstractInteractiveState.OperatedOperation[] actionConditions;
		public InteractionSpot.TeleportType teleport;

		/// <summary>
		/// When the player is already on the portal area, only actions flagged cannotBeInterrupted
		/// may start. In every other case, all conditions must hold, and an empty list passes.
		/// </summary>
		public bool CanLaunchActionAuto(bool isOnPortal)
		{
			if (isOnPortal && !this.cannotBeInterrupted)
			{
				return false;
			}
			foreach (AbstractInteractiveState.OperatedOperation actionCondition in actionConditions)
			{
				if (!actionCondition.IsValid())
				{
					return false;
				}
			}
			return true;
		}
	}
	public PortailActionAuto[] actionsAuto;


	[System.Serializable]
	public class PortalActionInteractiveState {
		public AbstractInteractive actionInteractive;
		public int forceState;

		public AbstractInteractiveState.InteractiveOperation[] conditions;
		/// <summary>
		/// The state is forced only when every condition holds. Checking stops at the first failing
		/// condition.
		/// </summary>
		public void ForceActionInteractiveState()
		{
			bool valid = true;
			foreach(AbstractInteractiveState.InteractiveOperation condition in conditions)
			{
				if(!condition.IsValid())
				{
					valid = false;
					break;
				}
			}

			if(valid)
			{
				actionInteractive.ForceState(forceState, false);
			}
		}
	}
	public PortalActionInteractiveState[] interactiveToForce;

	/**
	 * Lieu associé au portal
	 */
	private Place portalPlace;


	/**
	 * Gestion du PAD
	 */
	public AbstractInteractive.InteractionPadInfo padInfos;


	// ------------------------------------------------------------
	// Fonctions de Base

	/**
	 * Gestion de l'init 
	 */
	public void Init() {

		// The guard receives the door before the place lookup, so the guard has its door from the
		// first Init.
		if (this.guard != null) {
			this.guard.Init (this.door);
		}

		// inside place
		portalPlace = GetComponentInParent<Place>();


		// The Wwise emitter is added only when missing, so calling Init again does not stack
		// components.
		if (GetComponent<AkGameObj> () == null) {
			AkGameObj gameObj = this.gameObject.AddComponent<AkGameObj> ();
			gameObj.isEnvironmentAware = false;
		}
	}


	/**
	 * Boucle du garde et de l'interaction si fermé
	 */
	public void Loop() {
		if (this.guard != null) {
			this.guard.Loop ();
		}

		// As soon as the portal is open, the closed-portal interaction is flagged as used. The
		// HasBeenFlagUsed check makes this happen only once.
		if (this.interactionIfClosed != null && !this.interactionIfClosed.HasBeenFlagUsed() && this.IsOpen()) {
			this.interactionIfClosed.FlagHasBeenUsed();
		}
	}


	/**
	 * On relance le gardien si on reprend le jeu
	 */
	public void Resume() {
		if (this.guard != null) {
			this.guard.Resume();
		}
	}

	public void Hide () {
	}


	// ------------------------------------------------------------
	// Fonction de PathFinding entre deux zones



	/**
	 * Renvoi la position du portail pour se teleporter
	 */
	public Vector3 GetEnter() {
		// A respawn portal ignores its offsets, so the player is placed exactly on the portal.
		if (this.respanwPortal) {
			return this.transform.position;
		} else {
			return this.transform.position + this.enterOffset;
		}
	}


	/**
	 * Renvoi la position sur la sortie
	 */
	public Vector3 GetExit(bool onCameraSwitch) {
		if (this.respanwPortal) {
			return this.transform.position;
		} else {
			// During a camera switch, centerOffset is used so the player can be placed before the
			// target zone camera is active.
			if (onCameraSwitch) {
				return this.transform.position + this.centerOffset;
			} else {
				return this.transform.position + this.exitOffset;
			}
		}
	}



	/**
	 * Renvoi la direction de respawn
	 */
	public Vector2 GetRespawnDirection() {
		if (this.respanwPortal) {
			return new Vector2(this.transform.forward.x, this.transform.forward.z);
		} else {
			// The direction points from exit to enter, projected on XZ. For example, enterOffset
			// (0,0,1) and exitOffset (0,0,-1) give (0,2).
			Vector3 direction = this.GetEnter() - this.GetExit(false);
			return new Vector2(direction.x, direction.z);
		}
	}


	/**
	 * Avant de lancer une boucle, on s'assure de remettre les PAHs en default
	 */
	public void ForcePortalActionInteractiveState()
	{
		GameController gameController = GameController.GetInstance();
		// Respawn portals skip their own forced states. The place's forced states and the
		// inventory refresh still run.
		if(!respanwPortal)
		{
			foreach(PortalActionInteractiveState action in interactiveToForce)
			{
				action.ForceActionInteractiveState();
			}
		}

		// On refresh les inventaire
		foreach (PortalActionInteractiveState action in cameraZone.GetPlace().interactiveToForce)
		{
			action.ForceActionInteractiveState();
		}
		gameController.GetUIController().inventoryUI.RefreshItems(false, false, portalPlace);
	}


	public void LaunchPNJAttack() {
		if (this.guard != null) {
			// The door is forced closed before the guard attacks from the portal position.
			this.door.ForceClosed ();
			this.guard.LaunchPNJAttack (this.transform.position);
		}
	}



	/**
	 * Savoir si il y a une porte ouverte associée au portail
	 */
	public bool IsOpen() {
		// A portal without a door is always open. With a door, any state above 0 counts as open.
		return this.door == null || this.door.GetState () > 0;
	}


	public void Launch(HumanoidMove humanoid) {
		// The video is launched with the same PortalSpot that was just given to the humanoid.
		PortalSpot portalSpot = new PortalSpot (this, true);
		humanoid.ChangeSpot (portalSpot, true);

		// Lancement de la video
		GameController.GetInstance (). GetUIController ().cutoffUI.LaunchBink(portalSpot, this.blinkType);
	}

	/**
	 * Renvoi l'enclos associé
	 */
	public ZoneCamera GetZoneCamera() {
        // Alternatives are tested in array order and the first valid one wins. cameraZone is the
        // fallback, also when the array is null or empty.
        if (altCameraZones != null)
        {
            foreach (AlternativeCamera camera in altCameraZones)
            {
                if (camera.IsValid())
                {
                    return camera.altCameraZone;
                }
            }
        }
        return cameraZone;
	}

    /**
     * Lieu associé au portail
     */
    public Place GetPlace()
    {
        return cameraZone.GetPlace();
    }


    /**
	 * Test si l'action auto doit être lancé
	 * Return renvoi faux si pas d'action auto ou si auto action non lançé car non valide
	 */
    public bool TryLaunchActionAuto(HumanoidMove humanoid, bool forceFinishMove) {
		// A null or empty action list means there is nothing to launch.
		if (this.actionsAuto == null || this.actionsAuto.Length == 0) {
			return false;
		}

		// Array order is priority: only the first launchable action runs, and the method returns
		// right after it.
		foreach(PortailActionAuto actionAuto in actionsAuto)
		{
			if(actionAuto.CanLaunchActionAuto(humanoid.IsOnPortalArea()))
			{
				if(actionAuto.cinematic)
				{
					GameController.GetInstance().GetPlayerController().LaunchCinematic(actionAuto.actionAuto, false);
				}
				else {
					InteractionSpot interactionSpot = actionAuto.actionAuto.GetNewInteractionSpot(humanoid);
					interactionSpot.teleport = actionAuto.teleport;

					humanoid.ChangeSpot(interactionSpot, false); 

					// Interactions that cannot be interrupted always finish their move. Others
					// finish it only when the caller asks.
					if(forceFinishMove || actionAuto.cannotBeInterrupted) {
						humanoid.GetCurrentSpot().ForceFinishMove();
					}
				}

				return true;
			}
		}
		return false;
	}


	/**
	 * Test si le portail a une action auto valide qui sera joué à ce palier
	 */
	public bool CanLaunchActionAuto() {
		if (this.actionsAuto == null || this.actionsAuto.Length == 0) {
			return false;
		}

		foreach(PortailActionAuto actionAuto in actionsAuto)
		{
			// Passing false ignores interruptibility, so only the conditions are tested.
			if(actionAuto.CanLaunchActionAuto(false))
			{
				return true;
			}
		}
		return false;
	}


	public bool NeedStartDown (HumanoidMove playerMove) {
		if (this.actionsAuto == null || this.actionsAuto.Length == 0) {
			return false;
		}
		
		foreach(PortailActionAuto actionAuto in actionsAuto)
		{
			if(actionAuto.CanLaunchActionAuto(false))
			{
				// A fresh interaction spot is built only to read its down flag from the first
				// launchable action.
				return actionAuto.actionAuto.GetNewInteractionSpot(playerMove).down;
			}
		}
		return false;
	}



	// ************************************************************
	// Gestion des Structures OverableInteractive et AbstractPadIntreractive

	public Vector3 GetCursorScreenPosition (Camera camera) {
		return camera.WorldToScreenPoint (this.GetCursorWorldPosition ());
	}

	public float GetInteractionOffset (Vector3 playerPosition, Vector3 playerDirection, out int priority, bool isPrevious, bool onCover) {
		// While the player is in a PortalSpot, or when there is no pad info, the portal reports
		// priority int.MaxValue and offset -1 so it is never selected.
		if (padInfos == null || GameController.GetInstance().GetPlayerController().GetHumanoid().GetCurrentSpot().GetType().Equals(typeof(PortalSpot))) {
			priority = int.MaxValue;
			return -1;
		}

		return padInfos.GetInteractionOffset (playerPosition, playerDirection, out priority, isPrevious, onCover, false, transform, GetExit(true));
	}

	public bool IsNear (Vector3 playerPosition, Vector3 playerDirection) {
		if (padInfos == null) {
			return false;
		}
		// Doit passer systemetiquement par un doShow, pour eviter d'avoir des portails fantomes
		int priority;
		// The same exclusion as GetInteractionOffset applies. An offset of 0 or more means near.
		return !GameController.GetInstance().GetPlayerController().GetHumanoid().GetCurrentSpot().GetType().Equals(typeof(PortalSpot)) &&
			padInfos.GetInteractionOffset(playerPosition, playerDirection, out priority, false, false, true, transform, GetExit(true)) >= 0;
	}

	public AbstractSpot GetNewSpot (HumanoidMove humanoid) {
		return new WalkSpot(GetExit(false), humanoid, false, false);
	}
	
	public bool CanBeUsedByPlayer () {
		// Ne peut jour si c'est une respawn où si la porte est bloqué
		return !this.respanwPortal && this.IsOpen();
	}

	public bool IsActivate () {
		// Ne peut jour si c'est une respawn où si la porte est bloqué
		return !this.respanwPortal && this.IsOpen();
	}

	public Transform GetLookTransform () {
		return transform;
	}

	public OverableUI TryEnterUI (bool onSelect) {
		return null;
	}

	public PNJ GetFollowable () {
		return null;
	}

	public InteractiveCursorType GetCursorType () {
		return InteractiveCursorType.PORTAL_OPEN;
	}

	public Vector3 GetCursorWorldPosition () {
		if (padInfos == null) {
			return transform.position;
		}

		return padInfos.GetCursorWorldPosition (transform);
	}

	public bool DisplayCursor () {
		return true;
	}

	public ItemReceiver GetItemReceiver () {
		return null;
	}

	public void OnOver () {
		GameController.GetInstance().PlayGlobalSound("Play_world_hover", true);
	}
	
	public int GetInstanceId () {
		return GetInstanceID();
	}
	public bool InRadar () {
		// True only when pad infos hold at least one distance entry.
		return padInfos.dists.Length != 0;
	}






	/**
	 * Récuperer le premier portail lié valide, sinon le portail lié par défaut
	 */
    public PortalLoader GetLinkedPortalLoader()
    {
        // Alternatives are tested in array order, and the first one whose conditions hold replaces
        // the default link.
        if (alternativeLinkedPortalLoaders != null)
        {
            foreach (ResetPortal portalloader in alternativeLinkedPortalLoaders)
                {
                	if(portalloader.IsValid())
                   		{
                        return portalloader.resetPortalLoader;
                    }
                }
        }
        return linkedPortalLoader;
    }

    /// <summary>
    /// Conditions are ignored here: every alternative is listed in array order, and the default
    /// link is always added last.
    /// </summary>
    public List<PortalLoader> GetAllLinkedPortalLoaders()
    {
        List<PortalLoader> portalLoaders = new List<PortalLoader>();

        if (alternativeLinkedPortalLoaders != null)
        {
            foreach (ResetPortal portalloader in alternativeLinkedPortalLoaders)
            {
                portalLoaders.Add(portalloader.resetPortalLoader);
            }
        }
        portalLoaders.Add(linkedPortalLoader);

        return portalLoaders;
    }



	public bool SkipSeenTest () {
		return false;
	}

	public bool IsRadarNew () {
		return false;
	}
}

/**
 * Permet de definir un sous element lié au portail pour supporter des besoins complexes
 */
[System.Serializable]
public class PortalLoader {

	/**
	 * Niveau du lieu
	 */
	public LevelType level;


	/**
	 * Lieu de depart
	 */
	public int placeId;


	/**
	 * Portail associé au lieu de depart
	 */
	public int portalId;

	/**
	 * Fonction permettant de récuperer le portail
	 */
	public Portal SearchPortal() {
		return this.SearchPortal (GameController.GetInstance ().GetPlaceController ());
	}

	/// <summary>
	/// Returns null when the place is not found for this level and placeId.
	/// </summary>
	public Portal SearchPortal(PlaceController placeController) {
		Place place = placeController.GetPlace (this.level, this.placeId);
		if (place == null) {
			return null;
		}

		return place.portals.Get (this.portalId);
	}
}
