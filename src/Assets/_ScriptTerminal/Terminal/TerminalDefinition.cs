/*
 * Holds the data of one terminal conversation between language A and language B. It keeps an
 * ordered array of speeches, each with rune ids for both sides, trigger names, a speaking side and
 * a translation entry, plus final triggers. Progress is read from the states of two loaders.
 */
using UnityEngine;

public class TerminalDefinition : ScriptableObject
{
    [System.Serializable]
    public class TerminalSpeech
    {
        public int[] runesA;
        public string triggerA;
        public int[] runesB;
        public string triggerB;
        public I18nEntry i18n;
        public bool rightSpeaking;
        public bool invertSpeakingOrder;
        public bool showObject;

        /// <summary>
        /// New speeches start with empty rune arrays and a fresh translation entry rather than null
        /// fields.
        /// </summary>
        public TerminalSpeech()
        {
            runesA = new int[0] ;
            runesB = new int[0];
            i18n = new I18nEntry();
        }
    }

    public PortalLoader portal;
    public string linkTriggerName;
    public float solveLinkTime;

    public AbstractInteractiveLoader terminalLoader;
    public AbstractInteractiveLoader endStateLoader;
    public LanguageType languageA;
    public LanguageType languageB;

    public TerminalSpeech[] speechs;
    
    public string finalTriggerA;
    public string finalTriggerB;
    public bool finalRightSpeaking;

    public bool IsFound()
    {
        // The terminal counts as found once its loader's state is positive.
        return terminalLoader.GetState() > 0;
    }

    public bool IsEnd()
    {
        // The conversation ends when the end loader's state exceeds the speech count. For example,
        // with 4 speeches it ends at state 5 or more.
        return endStateLoader.GetState() > speechs.Length;
    }

    /// <summary>
    /// Each line uses its speaking side: a right speaker gives language B and runesB, a left
    /// speaker language A and runesA. The rune array is assigned by reference, not copied.
    /// </summary>
    public SpeechLine[] GetSpeechLines()
    {
        SpeechLine[] speechLines = new SpeechLine[speechs.Length];
        for (int cpt = 0; cpt < speechs.Length; cpt++)
        {
            TerminalSpeech terminalSpeech = speechs[cpt];
            SpeechLine speechLine = new SpeechLine();
            if (terminalSpeech.rightSpeaking)
            {
                speechLine.language = languageB;
                speechLine.runes = terminalSpeech.runesB;
            }
            else
            {
                speechLine.language = languageA;
                speechLine.runes = terminalSpeech.runesA;
            }
            speechLine.i18n = terminalSpeech.i18n;
            speechLines[cpt] = speechLine;
        }
        return speechLines;
    }
}
