/*
 * Builds and shows end credits from a list of typed definitions. LoadText parses a semicolon text
 * asset into creditsDefs, replacing any list set in the inspector, so it must run before
 * StartCredits for that text to be used. StartCredits runs once: it clones one template per
 * definition, stacks the clones downward starting from the root's height and places the legal
 * mentions after the last one. Loop then turns each line on or off by its vertical position and
 * ticks the stopper.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/**
 * UI de gestion des crédits de fin
 */ 
public class CreditsUI : MonoBehaviour
{

    public CreditsDef[] creditsDefs;
    public RectTransform root;
    public CreditsLineUI h1Template;
    public CreditsLineUI h2Template;
    public CreditsLineUI col1Template;
    public CreditsLineUI col1MajTemplate;
    public CreditsLineUI col2Template;
    public CreditsLineUI spaceTemplate;
    public RectTransform legalMentions;
    public CreditsStopper creditsStopper;
    /// <summary>
    /// Null until StartCredits; Loop reads it only after isStarted is set.
    /// </summary>
    private System.Collections.Generic.List<CreditsLineUI> creditsLines;
    /// <summary>
    /// Makes StartCredits a one-shot; Init sets it back to false.
    /// </summary>
    private bool isStarted;

    /**
     * Initialise les crédits
     */
    public void Init()
    {
        isStarted = false;
        creditsStopper.gameObject.SetActive(false);
    }

	/**
	 * Démmare les crédits, les mentions légales
	 */
	public void StartCredits()
    {
        if (isStarted)
        {
            return;
        }
        float currentPosition = root.position.y;
        float upScreenRate = Screen.height / 2160.0f;
        creditsLines = new System.Collections.Generic.List<CreditsLineUI>();
        // Templates are enabled before cloning so every clone starts active; they are disabled
        // again after the loop so the templates themselves never show.
        h1Template.gameObject.SetActive(true);
        h2Template.gameObject.SetActive(true);
        col1Template.gameObject.SetActive(true);
        col1MajTemplate.gameObject.SetActive(true);
        col2Template.gameObject.SetActive(true);
        spaceTemplate.gameObject.SetActive(true);
        foreach (CreditsDef creditsDef in creditsDefs)
        {
            // Stays null for a type not handled by the switch, and such a definition is then
            // skipped.
            CreditsLineUI line = null;
            switch (creditsDef.creditsType)
            {
                case CreditsType.H1:
                    line = Instantiate(h1Template, transform);
                    line.text[0].text = creditsDef.valueA;
                    break;
                case CreditsType.H2:
                    line = Instantiate(h2Template, transform);
                    line.text[0].text = creditsDef.valueA;
                    break;
                case CreditsType.COL_1:
                    line = Instantiate(col1Template, transform);
                    line.text[0].text = creditsDef.valueA;
                    break;
                case CreditsType.COL_1_MAJ:
                    line = Instantiate(col1MajTemplate, transform);
                    line.text[0].text = creditsDef.valueA;
                    break;
                case CreditsType.COL_2:
                    line = Instantiate(col2Template, transform);
                    line.text[0].text = creditsDef.valueA;
                    line.text[1].text = creditsDef.valueB;
                    break;
                case CreditsType.SPACE:
                    line = Instantiate(spaceTemplate, transform);
                    break;
            }
            if (line != null)
            {
                // Each line is placed at the negated running offset, below everything before it.
                // For example, with root y 0 and heights 100 then 50 on a 1080 screen, lines land
                // at y 0, -50 and -75.
                line.rect.position = new Vector3(line.rect.position.x, -currentPosition, line.rect.position.z);
                currentPosition += (line.rect.sizeDelta.y * upScreenRate);
                creditsLines.Add(line);
            }
        }
        // Legal mentions go right after the last line, at the final running offset.
        legalMentions.position = new Vector3(legalMentions.position.x, -currentPosition, legalMentions.position.z);
        legalMentions.gameObject.SetActive(true);
        h1Template.gameObject.SetActive(false);
        h2Template.gameObject.SetActive(false);
        col1Template.gameObject.SetActive(false);
        col1MajTemplate.gameObject.SetActive(false);
        col2Template.gameObject.SetActive(false);
        spaceTemplate.gameObject.SetActive(false);
        // The stopper starts hidden; its own Loop shows it only while a click is held.
        creditsStopper.gameObject.SetActive(false);
        GameController.GetInstance().GetUIController().inGameCanevas.pixelPerfect = false;
        isStarted = true;
    }

    /**
     * Boucle, défile les crédits
     */
    public void Loop()
    {
        if (!isStarted)
        {
            return;
        }
        float upScreenRate = Screen.height / 2160.0f;
        foreach (CreditsLineUI line in creditsLines)
        {
            // Position is scaled by the same screen rate, so the visible window below is in
            // reference-height units. For example, y 1000 on a 1080 screen gives 500, which is
            // inside the window.
            float linePosY = line.rect.position.y * upScreenRate;
            line.gameObject.SetActive(linePosY > -100.0f && linePosY < 2400.0f);
        }
        // The stopper is only ticked once credits have started.
        creditsStopper.Loop();
    }

    /**
     * Charge les textes depuis le fichier de crédits.
     * Pasage à la ligne = nouvel enregistrement;
     * Id;Valeur A;Valeur B
     */
    public void LoadText(TextAsset creditsText)
    {
        System.Collections.Generic.List<CreditsDef> newDefs = new System.Collections.Generic.List<CreditsDef>();
        // Splitting on '\n' leaves a trailing '\r' on CRLF files; the Trim calls below remove it,
        // and blank lines are skipped.
        foreach (string line in creditsText.text.Split('\n'))
        {
            if (line.Trim().Equals(""))
            {
                continue;
            }
            string[] lineSplit = line.Trim().Split(';');
            // Ids are matched case-insensitively after trimming. Each id needs its value fields: a
            // 1COL line with no ';' or a 2COL line with only one value throws an index exception.
            switch (lineSplit[0].Trim().ToUpper())
            {
                case "H1":
                    // Header text is uppercased. 1COL keeps its case, and 2COL keeps the first
                    // column's case and uppercases the second.
                    newDefs.Add(new CreditsDef(CreditsType.H1, lineSplit[1].Trim().ToUpper(), ""));
                    break;
                case "H2":
                    newDefs.Add(new CreditsDef(CreditsType.H2, lineSplit[1].Trim().ToUpper(), ""));
                    break;
                case "1COL":
                    newDefs.Add(new CreditsDef(CreditsType.COL_1, lineSplit[1].Trim(), ""));
                    break;
                case "1COLMAJ":
                    newDefs.Add(new CreditsDef(CreditsType.COL_1_MAJ, lineSplit[1].Trim().ToUpper(), ""));
                    break;
                case "2COL":
                    newDefs.Add(new CreditsDef(CreditsType.COL_2, lineSplit[1].Trim(), lineSplit[2].Trim().ToUpper()));
                    break;
                case "SPACE":
                    newDefs.Add(new CreditsDef(CreditsType.SPACE, "", ""));
                    break;
                default:
                    // Unknown ids are logged and skipped, and parsing continues with the next
                    // line.
                    Debug.LogError("Invalid Line Id " + lineSplit[0].ToUpper());
                    break;
            }
        }
        // Replaces the whole definition array, including any entries set in the inspector.
        creditsDefs = newDefs.ToArray();
        Debug.Log("Credits built");
    }

    /**
     * Défintion du texte utilisée lors du défillement des crédits
     */
    [Serializable]
    public class CreditsDef
    {
        /// <summary>
        /// Marked Serializable so that arrays of it can be stored on the component by Unity.
        /// </summary>
        public CreditsType creditsType;
        public string valueA;
        public string valueB;

        public CreditsDef(CreditsType newCreditsType, string newValueA, string newValueB)
        {
            creditsType = newCreditsType;
            valueA = newValueA;
            valueB = newValueB;
        }
    }

    public enum CreditsType
    {
        H1,
        H2,
        COL_1,
        COL_1_MAJ,
        COL_2,
        SPACE
    }

}
