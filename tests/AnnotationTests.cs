/*
 * Checks how a language's glyph annotations and states pass through LanguageData.Load and
 * GetSerializedData. Each test builds a definition and a journal template, loads a saved string,
 * reads the glyphs back and compares the string the data would write.
 */
using UnityEngine;
using Xunit;

/// <summary>Annotate a glyph, its formatting and its journal save.</summary>
public class AnnotationTests
{
    /// <summary>
    /// nbRunes is set before CheckLanguage runs, so the check sees the glyph count the test asks
    /// for.
    /// </summary>
    private static LanguageDefinition Definition(int nbRunes)
    {
        LanguageDefinition def = ScriptableObject.CreateInstance<LanguageDefinition>();
        def.nbRunes = nbRunes;
        def.CheckLanguage();
        return def;
    }

    /// <summary>The journal template of the bundle, with a devot tab of two pages.</summary>
    private static Journal JournalTemplate()
    {
        return StandInEngine.CreateAsset(() =>
        {
            Journal journal = new GameObject("Journal").AddComponent<Journal>();
            journal.devotLanguage = World.Add<JournalLanguageUI>(journal.gameObject);
            journal.devotLanguage.pages = new JournalLanguageUI.JournalPage[2];
            return journal;
        });
    }

    [Fact]
    public void SavedAnnotationsLoadUnprotectedAndSaveProtectedAgain()
    {
        StandInEngine.Reset();
        LanguageData data = new LanguageData(Definition(3), LanguageType.DEVOTS);
        // The marks between the letters of the saved note read back as @, a line break, #, ;, =
        // and $, as the first assertion expects. The protected reading gives the same text in
        // capitals.
        data.Load("2$a§b½c¾d¼e±f¶g;1$;0#-1;-1;-1#1;5#0;1", RuneStateData.UNKNOWN, JournalTemplate());
        Assert.Equal("a@b\nc#d;e=f$g", data.GetRuneData(0).GetAnnotation(false));
        Assert.Equal("A@B\nC#D;E=F$G", data.GetRuneData(0).GetAnnotation(true));
        Assert.False(data.GetRuneData(1).HasAnnotation());
        Assert.True(data.NeedSave());
        // The expected string differs from the loaded one: the third glyph gains a $ and the 1;5
        // part becomes 1. NeedSave accordingly reports that a save is due.
        Assert.Equal("2$a§b½c¾d¼e±f¶g;1$;0$#-1;-1;-1#1#0;1", data.GetSerializedData());
    }

    [Fact]
    public void UnreadableRuneStateFallsBackToTheDefaultState()
    {
        StandInEngine.Reset();
        LanguageData data = new LanguageData(Definition(2), LanguageType.DEVOTS);
        // x is no state, so glyph 0 takes the UNKNOWN default given to Load and keeps its note. 2
        // reads as ACTIVE, and the default is written back as 0.
        data.Load("x$note;2$#-1;-1##", RuneStateData.UNKNOWN, JournalTemplate());
        Assert.Equal(RuneStateData.UNKNOWN, data.GetRuneData(0).GetState());
        Assert.Equal("note", data.GetRuneData(0).GetAnnotation(false));
        Assert.Equal(RuneStateData.ACTIVE, data.GetRuneData(1).GetState());
        Assert.StartsWith("0$note;2$#", data.GetSerializedData());
    }
}
