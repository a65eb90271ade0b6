/// <summary>
/// An OverableUI that also supplies its LookInteractive and reacts when it is entered.
/// </summary>
public interface LookElement : OverableUI
{
    LookInteractive GetLookInteractive();
    void OnEnter();
}
