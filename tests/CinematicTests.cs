/*
 * Runs the end credits through: line templates are made by hand, and LaunchCredits builds one line
 * per credits entry under the credits object, placing later lines lower. Stopping the credits then
 * brings up the loading screen. The UI comes from the game that World.NewGame starts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The end credits.</summary>
public class CinematicTests
{
    /// <summary>
    /// Each template line has a 100 by 50 rect and one Text per column, so a two-column line holds
    /// a left and a right cell.
    /// </summary>
    private static CreditsLineUI Line(GameObject parent, int columns)
    {
        CreditsLineUI line = World.Add<CreditsLineUI>(parent);
        line.rect = line.gameObject.AddComponent<RectTransform>();
        line.rect.sizeDelta = new Vector2(100, 50);
        line.text = Enumerable.Range(0, columns).Select(i => World.Add<Text>(line.gameObject)).ToArray();
        return line;
    }

    [Fact]
    public void CreditsBuildTheirLinesAndTheStopperLoadsTheTitle()
    {
        GameController gameController = World.NewGame();
        UIController ui = gameController.GetUIController();
        CreditsUI credits = ui.creditsUI;
        GameObject templates = new GameObject("Templates");
        credits.root = templates.AddComponent<RectTransform>();
        // One single-column template serves every kind except COL_2, so only the two-column line
        // differs.
        credits.h1Template = credits.h2Template = credits.col1Template = credits.col1MajTemplate = credits.spaceTemplate = Line(templates, 1);
        credits.col2Template = Line(templates, 2);
        credits.legalMentions = World.Add<RectTransform>(templates);
        credits.creditsDefs = new[] { new CreditsUI.CreditsDef(CreditsUI.CreditsType.H1, "TITLE", ""), new CreditsUI.CreditsDef(CreditsUI.CreditsType.SPACE, "", ""), new CreditsUI.CreditsDef(CreditsUI.CreditsType.COL_2, "Code", "ME") };
        ui.LaunchCredits();
        // Only direct children of the credits object count, which leaves out the templates under
        // the separate Templates object.
        CreditsLineUI[] lines = credits.GetComponentsInChildren<CreditsLineUI>(true).Where(l => l.transform.parent == credits.transform).ToArray();
        Assert.Equal(3, lines.Length);
        Assert.Equal("TITLE", lines[0].text[0].text);
        Assert.Equal(new[] { "Code", "ME" }, lines[2].text.Select(t => t.text));
        // A greater y is higher, so the third entry's line must sit below the title's.
        Assert.True(lines[2].rect.position.y < lines[0].rect.position.y);
        Assert.True(ui.credits.gameObject.activeSelf);
        credits.Loop();
        credits.creditsStopper.StopCredits();
        Assert.True(ui.loadUI.gameObject.activeSelf);
        World.AssertNoException();
    }
}
