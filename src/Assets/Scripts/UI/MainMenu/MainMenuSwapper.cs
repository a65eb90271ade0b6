/*
 * Plays the animated transition between main-menu pages. Prev or Next shows this object, remembers
 * the target menu and starts the matching animation. Swap installs the target as the current menu,
 * and StopAnimation ends the transition.
 */
using UnityEngine;

public class MainMenuSwapper : MonoBehaviour
{
    public Animator animator;

    private bool onAnimation;
    private AbstractMainMenu nextMenu;

    public void Init()
    {
        Hide();
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
        this.onAnimation = false;
        this.nextMenu = null;
    }

    public void Prev(AbstractMainMenu newNextMenu)
    {
        this.gameObject.SetActive(true);
        this.nextMenu = newNextMenu;
        this.animator.SetTrigger("Prev");
        this.onAnimation = true;
    }

    public void Next(AbstractMainMenu newNextMenu)
    {
        this.gameObject.SetActive(true);
        this.nextMenu = newNextMenu;
        this.animator.SetTrigger("Next");
        this.onAnimation = true;
    }

    public bool IsOnAnimation()
    {
        return this.onAnimation;
    }

    public void StopAnimation()
    {
        // Read before Hide clears nextMenu; a transition with no target closes the whole main menu
        // when it ends.
        bool hide = this.nextMenu == null;

        Hide();

        if (hide)
        {
            GameController.GetInstance().GetUIController().mainMenu.Hide();
        }
    }

    public void Swap()
    {
        this.animator.SetTrigger("Swap");
        GameController.GetInstance().GetUIController().mainMenu.SetNewCurrentMenu(this.nextMenu);
    }
}
