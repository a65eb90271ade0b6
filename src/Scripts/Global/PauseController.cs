using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Gestionnaire de l'état de pause
/// </summary>
public class PauseController
{
    /// <summary>
    /// La liste des système de particules à reprendre
    /// </summary>
    private List<ParticleSystem> particleToResume;
    /// <summary>
    /// La liste des animator à reprendre et leur ancienne vitesse de parcours
    /// </summary>
    private Dictionary<Animator, float> animatorToResume;
    /// <summary>
    /// La liste des agents de navigation avec la vélocité a leur sauvegarder
    /// </summary>
    private Dictionary<NavMeshAgent, Vector3> navMeshAgentToResume;

    /// <summary>
    /// Est ce que le jeu est en pause
    /// </summary>
    private bool inPause;


    /// <summary>
    /// Active le son de pause
    /// </summary>
    private bool soundInPause;

    /// <summary>
    /// Initialisation du gestionnaire de pause
    /// </summary>
    public void Init()
    {
        // Init must run before any other method, because the collections are only created here.
        particleToResume = new List<ParticleSystem>();
        animatorToResume = new Dictionary<Animator, float>();
        navMeshAgentToResume = new Dictionary<NavMeshAgent, Vector3>();
        inPause = false;
        soundInPause = false;
    }

    /// <summary>
    /// Clear saved reference
    /// </summary>
    public void Clear()
    {
        particleToResume.Clear();
        animatorToResume.Clear();
        navMeshAgentToResume.Clear();
        inPause = false;
        soundInPause = false;
    }

    /// <summary>
    /// Entre en pause
    /// </summary>
    /// <param name="journal">Si c'est une pause vers le journal est true</param>
    /// <param name="inventory">Si c'est une pause vers l'inventaire est true</param>
    /// <param name="pauseSound">Si le gestionnaire doit jouer le son de pause est true</param>
    public void EnterPause(bool journal, bool inventory, bool pauseSound)
    {
        GameController gameController = GameController.GetInstance();
        UIController uiController = gameController.GetUIController();

        // The flag is kept so that ExitPause plays the resume sound only when the pause sound was
        // played.
        soundInPause = pauseSound;

        if (soundInPause)
        {
            gameController.PlayGlobalSound("Global_pause");
            gameController.GetPlaceController().TryPauseMusic();
        }

        // Only particles playing at pause time are recorded, so ExitPause does not start systems
        // that were already stopped.
        foreach (ParticleSystem particle in GameObject.FindObjectsOfType<ParticleSystem>())
        {
            if (particle.isPlaying)
            {
                particleToResume.Add(particle);
                particle.Pause();
            }
        }
        
        // Every animator's speed is recorded, even one already at 0, so ExitPause restores the
        // exact speed. Add throws if EnterPause runs twice without ExitPause or Clear, because the
        // key already exists.
        foreach (Animator animator in GameObject.FindObjectsOfType<Animator>())
        {
            animatorToResume.Add(animator, animator.speed);
            animator.speed = 0;
        }

        // A journal or inventory pause keeps the tooltip animating. Its speed is restored and it
        // is dropped from the map, so PhysicLoop does not freeze it again and ExitPause leaves it
        // alone.
        if (journal || inventory)
        {
            Animator toolTipAnimator = uiController.toolTipUI.GetAnimator();
            float toolTipSpeed;
            if (animatorToResume.TryGetValue(toolTipAnimator, out toolTipSpeed))
            {
                toolTipAnimator.speed = toolTipSpeed;
            }
            animatorToResume.Remove(toolTipAnimator);
        }

        // Velocities are only recorded here; PhysicLoop zeroes them.
        foreach (NavMeshAgent navMeshAgent in GameObject.FindObjectsOfType<NavMeshAgent>())
        {
            navMeshAgentToResume.Add(navMeshAgent, navMeshAgent.velocity);
        }

        inPause = true;
    }

    /// <summary>
    /// Quitte la pause
    /// </summary>
    public void ExitPause()
    {
        GameController gameController = GameController.GetInstance();

        foreach (ParticleSystem particle in particleToResume)
        {
            particle.Play();
        }
        particleToResume.Clear();

        foreach (KeyValuePair<Animator, float> pair in animatorToResume)
        {
            pair.Key.speed = pair.Value;
        }
        animatorToResume.Clear();

        foreach (KeyValuePair<NavMeshAgent, Vector3> pair in navMeshAgentToResume)
        {
            pair.Key.velocity = pair.Value;
        }
        navMeshAgentToResume.Clear();

        if (soundInPause)
        {
            soundInPause = false;
            gameController.PlayGlobalSound("Global_resume");
        }

        // This runs even when no pause sound was played, although the music is only paused in that
        // case.
        gameController.GetPlaceController().TryResumeMusic();
        inPause = false;
    }

    /// <summary>
    /// Logique de pause
    /// </summary>
    public void Loop()
    {
        PhysicLoop();
    }

    /// <summary>
    /// Logique de pause pour la physique
    /// </summary>
    public void PhysicLoop()
    {
        // Speeds and velocities are forced back to zero on every loop, so any change made
        // elsewhere during the pause is overridden.
        if (inPause)
        {
            foreach (Animator animator in animatorToResume.Keys)
            {
                animator.speed = 0;
            }

            foreach (NavMeshAgent navMeshAgent in navMeshAgentToResume.Keys)
            {
                navMeshAgent.velocity = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Donne vrai si le jeu est en pause
    /// </summary>
    /// <returns>true si le jeu est en pause</returns>
    public bool InPause()
    {
        return inPause;
    }
}
