/*
 * Shows this link marker on the status tab only once its terminal definition reports its end.
 */
using UnityEngine;

public class TerminalStatusLinkUI : MonoBehaviour
{
  public TerminalDefinition terminalDef;

  public void Init()
  {
    this.gameObject.SetActive(false);
  }

  public void Display()
  {
    this.gameObject.SetActive(terminalDef.IsEnd());
  }

  public void Hide()
  {
    this.gameObject.SetActive(false);
  }
}
