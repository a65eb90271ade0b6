/*
 * Learns how the active Windows keyboard layout maps physical keys to characters, and stores the
 * result in a KeyboardConfigDef. Start picks the definition that matches the current input
 * language. For "ja" and "zh" it fills the keys directly from built-in character rows, adding
 * Cangjie and pinyin lookups for "zh". For any other config it lists the key codes to probe.
 * Update then alternates frames: one frame injects key presses into the focused input field
 * through keybd_event, and the next reads what arrived, stores it in keysDef and erases it. A
 * single-key pass runs first, then an optional pass over key pairs, and finally the collected keys
 * are published.
 */
using Microsoft.International.Converters.PinYinConverter;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public class KeyboardConfig : MonoBehaviour
{
    /// <summary>
    /// Receives the injected keystrokes. Probing only advances while this field has focus, and its
    /// text is read back and then erased with backspaces.
    /// </summary>
    public InputField inputField;
    public GameController gameController;
    /// <summary>
    /// The candidates, searched in array order by Start.
    /// </summary>
    public KeyboardConfigDef[] keyboardDefs;
    /// <summary>
    /// Each line's first space-separated token is a letter code and its last token a single
    /// character, as parsed by GetCangjieDictionnary.
    /// </summary>
    public TextAsset canjieTable;
    /// <summary>
    /// GetSimplifiedChars reads the first tab-separated column of this table, and
    /// GetTraditionalChars reads the same column of the next one.
    /// </summary>
    public TextAsset sTConvertTable;
    public TextAsset tSConvertTable;

    /// <summary>
    /// Win32 call used by PressKey to put key-down and key-up events into the system input queue,
    /// from which they reach the focused input field.
    /// </summary>
    [DllImport("user32", EntryPoint = "keybd_event")]
    public static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, uint dwExtraInfo);

    /// <summary>
    /// Flag bits for keybd_event. PressKey ORs KEYEVENTF_KEYUP with KEYEVENTF_EXTENDEDKEY to send
    /// releases.
    /// </summary>
    private const int KEYEVENTF_EXTENDEDKEY = 1;
    private const int KEYEVENTF_KEYUP = 2;

    /// <summary>
    /// The definition being filled. While it is null Update does nothing, which is how a failed
    /// lookup and the ja and zh branches end up with no probing.
    /// </summary>
    KeyboardConfigDef keyboardDef;
    /// <summary>
    /// Probe results keyed by virtual key code, holding one entry per code. Start adds the entries
    /// for ja and zh, and Update creates any missing ones.
    /// </summary>
    Dictionary<byte, KeyboardConfigDef.KeyDef> keysDef;
    // Use this for initialization
    void Start()
    {
        // Filled only in the generic branch. For ja and zh it stays empty, so keyCodes ends up
        // empty.
        List<byte> keyCodesList = new List<byte>();

        string layoutName = InputLanguage.CurrentInputLanguage.LayoutName.ToLower();
        inputField.text = "";
        keysDef = new Dictionary<byte, KeyboardConfigDef.KeyDef>();
        string cultureName;
        // Culture can throw. The fallback uses the lowercased layout name, so a config name can
        // then match a layout name instead.
        try { cultureName = InputLanguage.CurrentInputLanguage.Culture.TwoLetterISOLanguageName.ToLower(); }
        catch (Exception) { cultureName = InputLanguage.CurrentInputLanguage.LayoutName.ToLower(); }
        // A def with a layoutName matches only an exact layout name, and ends the search when it
        // does. A def without one matches when its configName equals the culture, but the search
        // continues, so a later culture match replaces it and a later layout match overrides it.
        foreach (KeyboardConfigDef def in keyboardDefs)
        {
            if (!def.layoutName.Equals(""))
            {
                if (!def.layoutName.ToLower().Equals(layoutName)) continue;
                keyboardDef = def;
                break;
            }
            if (def.configName.ToLower().Equals(cultureName)) keyboardDef = def;
        }
        if (keyboardDef == null)
        {
            Debug.LogError(cultureName + " not found");
        }
        else
        {
            Debug.Log(cultureName + " - " + layoutName + " - " + keyboardDef.name);

            if (keyboardDef.configName.Equals("ja"))
            {
                Dictionary<byte, KeyboardConfigDef.KeyDef> keysDef2 = new Dictionary<byte, KeyboardConfigDef.KeyDef>();
                // The probe counters i and j double as loop indices here. The end of Start resets
                // them.
                for (i = 0; i < gameController.uiController.annotationUI.keys.Length; i++)
                {
                    JournalAnnotationKeyLineUI keyLine = gameController.uiController.annotationUI.keys[i];
                    for (j = 0; j < keyLine.keys.Length; j++)
                    {
                        JournalAnnotationKeyUI key = keyLine.keys[j];
                        if (key != null)
                        {
                            KeyboardConfigDef.KeyDef keyDef = new KeyboardConfigDef.KeyDef();
                            KeyboardConfigDef.KeyDef keyDef2 = new KeyboardConfigDef.KeyDef();
                            keyDef.code = key.keyCodeAZERTY;
                            keyDef2.code = keyDef.code;

                            // The first key seen with a given code wins. keysDef2 only gets an
                            // entry alongside keysDef, so both dictionaries hold the same codes.
                            if (!keysDef.ContainsKey(keyDef.code))
                            {
                                List<KeyboardConfigDef.KeyDef.KeyCombinedDef> combinedList = new List<KeyboardConfigDef.KeyDef.KeyCombinedDef>();
                                List<KeyboardConfigDef.KeyDef.KeyCombinedDef> combinedList2 = new List<KeyboardConfigDef.KeyDef.KeyCombinedDef>();

                                // In rows 1 and 2, every key after the first reads the table
                                // column one to its left. For example, row 1 key 3 reads column 2,
                                // and keys 0 and 1 both read column 0.
                                int but2 = j;
                                if (i == 1 || i == 2)
                                {
                                    if (j > 0) but2--;
                                }
                                keyDef.canCombine = new bool[3];
                                keyDef2.canCombine = new bool[3];

                                keysDef.Add(keyDef.code, keyDef);
                                keysDef2.Add(keyDef2.code, keyDef2);
                                // Positions beyond a table row get an empty value. Where the
                                // accent row differs from the base row, typing the base kana
                                // followed by "゛" yields the accented one. For example, row 0
                                // column 2 gives "ふ゛" → "ぶ", and canCombine[0] marks the unshifted
                                // state as combinable.
                                if (i < this.hiraganaLines.Length && but2 < this.hiraganaLines[i].Length)
                                {
                                    string value = hiraganaAccentLines[i].ToCharArray()[but2].ToString();
                                    keyDef.value = hiraganaLines[i].ToCharArray()[but2].ToString();
                                    if (!value.Equals(keyDef.value))
                                    {
                                        combinedList.Add(new KeyboardConfigDef.KeyDef.KeyCombinedDef(keyDef.value + "゛", value));
                                        keyDef.canCombine[0] = true;
                                    }
                                }
                                else keyDef.value = "";

                                // This is the same rule for the shifted rows, recorded in
                                // canCombine[1].
                                if (i < this.hiraganaShiftLines.Length && but2 < this.hiraganaShiftLines[i].Length)
                                {
                                    string value = this.hiraganaShiftAccentLines[i].ToCharArray()[but2].ToString();
                                    keyDef.valueShift = hiraganaShiftLines[i].ToCharArray()[but2].ToString();
                                    if (!value.Equals(keyDef.valueShift))
                                    {
                                        combinedList.Add(new KeyboardConfigDef.KeyDef.KeyCombinedDef(keyDef.valueShift + "゛", value));
                                        keyDef.canCombine[1] = true;
                                    }
                                }
                                else keyDef.valueShift = "";

                                // The katakana rows fill keyDef2, which goes to the alternate
                                // definition, using the same bounds and accent rules.
                                if (i < this.katakanaLines.Length && but2 < this.katakanaLines[i].Length)
                                {
                                    string value = katakanaAccentLines[i].ToCharArray()[but2].ToString();
                                    keyDef2.value = katakanaLines[i].ToCharArray()[but2].ToString();
                                    if (!value.Equals(keyDef2.value))
                                    {
                                        combinedList2.Add(new KeyboardConfigDef.KeyDef.KeyCombinedDef(keyDef2.value + "゛", value));
                                        keyDef2.canCombine[0] = true;
                                    }
                                }
                                else keyDef2.value = "";

                                if (i < this.katakanaShiftLines.Length && but2 < this.katakanaShiftLines[i].Length)
                                {
                                    string value = this.katakanaShiftAccentLines[i].ToCharArray()[but2].ToString();
                                    keyDef2.valueShift = katakanaShiftLines[i].ToCharArray()[but2].ToString();
                                    if (!value.Equals(keyDef2.valueShift))
                                    {
                                        combinedList2.Add(new KeyboardConfigDef.KeyDef.KeyCombinedDef(keyDef2.valueShift + "゛", value));
                                        keyDef2.canCombine[1] = true;
                                    }
                                }
                                else keyDef2.valueShift = "";

                                keyDef.combinedValues = combinedList.ToArray();
                                keyDef2.combinedValues = combinedList2.ToArray();
                            }
                        }
                    }
                }
                // Hiragana keys go to the main definition and katakana to altKeyboardDef[0].
                // Pinyin lookups are cleared, and nulling keyboardDef stops Update from probing.
                keyboardDef.keys = new List<KeyboardConfigDef.KeyDef>(keysDef.Values).ToArray();
                keyboardDef.altKeyboardDef[0].keys = new List<KeyboardConfigDef.KeyDef>(keysDef2.Values).ToArray();

                keyboardDef.pinyins = null;
                keyboardDef.altKeyboardDef[0].pinyins = null;
                Debug.Log(keyboardDef.name + " translated in " + InputLanguage.CurrentInputLanguage.Culture.TwoLetterISOLanguageName.ToLower());
                keyboardDef = null;
            }
            else if (keyboardDef.configName.Equals("zh"))
            {
                Dictionary<byte, KeyboardConfigDef.KeyDef> keysDef2 = new Dictionary<byte, KeyboardConfigDef.KeyDef>();
                // The alternate definition receives the pinyin-letter keys and the pinyin lookup,
                // while the main one gets Cangjie radicals.
                KeyboardConfigDef keyboardDefSimple = keyboardDef.altKeyboardDef[0];
                for (i = 0; i < gameController.uiController.annotationUI.keys.Length; i++)
                {
                    JournalAnnotationKeyLineUI keyLine = gameController.uiController.annotationUI.keys[i];
                    for (j = 0; j < keyLine.keys.Length; j++)
                    {
                        JournalAnnotationKeyUI key = keyLine.keys[j];
                        if (key != null)
                        {
                            KeyboardConfigDef.KeyDef keyDef = new KeyboardConfigDef.KeyDef();
                            KeyboardConfigDef.KeyDef keyDef2 = new KeyboardConfigDef.KeyDef();
                            keyDef.code = key.keyCodeAZERTY;
                            keyDef2.code = keyDef.code;

                            if (!keysDef.ContainsKey(keyDef.code))
                            {
                                int but2 = j;
                                if (i == 1 || i == 2)
                                {
                                    if (j > 0) but2--;
                                }
                                keyDef.canCombine = new bool[3];
                                keyDef2.canCombine = new bool[3];

                                keysDef.Add(keyDef.code, keyDef);
                                keysDef2.Add(keyDef2.code, keyDef2);
                                // The unshifted value comes from the Cangjie row for the main def
                                // and from the pinyin row for the alternate one. Both share the
                                // same shifted symbols.
                                if (i < this.cangjieChineseLines.Length && but2 < this.cangjieChineseLines[i].Length)
                                {
                                    keyDef.value = cangjieChineseLines[i].ToCharArray()[but2].ToString();
                                }
                                else keyDef.value = "";

                                if (i < this.pinyinChineseLines.Length && but2 < this.pinyinChineseLines[i].Length)
                                {
                                    keyDef2.value = pinyinChineseLines[i].ToCharArray()[but2].ToString();
                                }
                                else keyDef2.value = "";

                                if (i < this.chineseShiftLines.Length && but2 < this.chineseShiftLines[i].Length)
                                {
                                    keyDef.valueShift = chineseShiftLines[i].ToCharArray()[but2].ToString();
                                    keyDef2.valueShift = chineseShiftLines[i].ToCharArray()[but2].ToString();
                                }
                                else
                                {
                                    keyDef.valueShift = "";
                                    keyDef2.valueShift = "";
                                }
                            }
                        }
                    }
                }

                // With no layoutName, traditional characters are preferred and simplified ones
                // dropped, and otherwise the reverse. FilterChineseCharMap only drops characters
                // that sit in the second set and not in the first.
                HashSet<char> sChars, tChars;
                if (keyboardDef.layoutName.Equals(""))
                {
                    sChars = GetTraditionalChars(); tChars = GetSimplifiedChars();
                }
                else
                {
                    sChars = GetSimplifiedChars(); tChars = GetTraditionalChars();
                }
                // The main def gets a Cangjie radical-code → characters lookup, and the alternate
                // a pinyin → characters lookup.
                keyboardDef.ComputePinyin(GetCangjieDictionnary(sChars, tChars));
                keyboardDefSimple.ComputePinyin(GetPinyinDictionnary(sChars, tChars));

                keyboardDef.keys = new List<KeyboardConfigDef.KeyDef>(keysDef.Values).ToArray();
                keyboardDefSimple.keys = new List<KeyboardConfigDef.KeyDef>(keysDef2.Values).ToArray();

                Debug.Log(keyboardDef.name + " translated in " + InputLanguage.CurrentInputLanguage.Culture.TwoLetterISOLanguageName.ToLower());
                keyboardDef = null;
            }
            else
            {
                // Takes one code per annotation key from the column matching keyboardType, falling
                // back to the QWERTY column. Duplicate codes are kept and probed again, and the
                // later read overwrites the stored values through SetValue.
                foreach (JournalAnnotationKeyLineUI keyLine in gameController.uiController.annotationUI.keys)
                    foreach (JournalAnnotationKeyUI key in keyLine.keys)
                    {
                        if (key != null)
                        {
                            switch (keyboardDef.keyboardType)
                            {
                                case KeyboardType.QWERTY_US:
                                    keyCodesList.Add(key.keyCodeQWERTY_US);
                                    break;
                                case KeyboardType.AZERTY:
                                    keyCodesList.Add(key.keyCodeAZERTY);
                                    break;
                                case KeyboardType.QWERTS:
                                    keyCodesList.Add(key.keyCodeQWERTS);
                                    break;
                                default:
                                    keyCodesList.Add(key.keyCodeQWERTY);
                                    break;
                            }
                        }
                    }
                keyboardDef.pinyins = null;
            }
        }
        // Probing starts at the first code with no modifier, on a press frame, in the single-key
        // pass (waitCombined true).
        i = 0;
        type = 0;
        keyCodes = keyCodesList.ToArray();
        read = false;
        waitCombined = true;
        j = 0;
    }

    /// <summary>
    /// Scans every UTF-16 code unit below 0xFFFF with ChineseChar, collecting each distinct pinyin
    /// spelling in upper case. It then maps each spelling to the characters ChineseChar.GetChars
    /// returns, dropping spellings with none. The SortedSet removes duplicates, so dic.Add never
    /// sees a repeated key.
    /// </summary>
    Dictionary<string, char[]> GetPinyinDictionnary(HashSet<char> goodChars, HashSet<char> wrongChars)
    {
        Dictionary<string, char[]> dic = new Dictionary<string, char[]>();

        SortedSet<string> ls = new SortedSet<string>();
        // The bound stops at 65534. Because c is a char, a test of c <= 65535 would always hold,
        // since c++ wraps to 0.
        for (char c = (char)0; c < 65535; c++)
        {
            if (ChineseChar.IsValidChar(c))
            {
                ChineseChar charPinyin = new ChineseChar(c);
                foreach (string py in charPinyin.Pinyins)
                {
                    if (py != null) ls.Add(py.ToUpper());
                }
            }
        }
        foreach (string py in ls)
        {
            if (py != null && py.Length > 0)
            {
                char[] ls2 = ChineseChar.GetChars(py);
                if (ls2 != null && ls2.Length > 0)
                {
                    dic.Add(py, ls2);
                }
            }
        }

        return FilterChineseCharMap(dic, goodChars, wrongChars);
    }

    /// <summary>
    /// Parses canjieTable into radical-code → characters. Letter codes are rewritten as radicals so
    /// they match the values cangjieChineseLines puts on the keys, and characters sharing a code
    /// are merged into one entry.
    /// </summary>
    Dictionary<string, char[]> GetCangjieDictionnary(HashSet<char> goodChars, HashSet<char> wrongChars)
    {
        Dictionary<string, char[]> dic = new Dictionary<string, char[]>();

        // Moves any characters already stored under key into ls and removes the entry, so the
        // following dic.Add succeeds. The caller relies on ls being filled.
        char[] GetCharArray(string key, List<char> ls)
        {
            char[] ls2;
            if (dic.TryGetValue(key, out ls2))
            {
                ls.AddRange(ls2);
                dic.Remove(key);
            }
            return ls.ToArray();
        }

        foreach (string line in canjieTable.text.Split("\n"))
        {
            string[] arr = line.Trim().Split(" ");
            // Lines with fewer than two tokens, or whose last token is not exactly one character,
            // are skipped. Middle tokens are ignored.
            if (arr.Length >= 2)
            {
                string code = arr[arr.Length - 1].Trim();
                if (code.Length == 1)
                {
                    string key = arr[0].Trim().ToLower();
                    List<char> ls = new List<char>();
                    char c = code.ToCharArray()[0];
                    // None of the replacement characters is an ASCII letter, so later Replace
                    // calls cannot alter earlier results. For example, "ab" becomes "日月".
                    key = key
                        .Replace("a", "日")
                        .Replace("b", "月")
                        .Replace("c", "金")
                        .Replace("d", "木")
                        .Replace("e", "水")
                        .Replace("f", "火")
                        .Replace("g", "土")
                        .Replace("h", "竹")
                        .Replace("i", "戈")
                        .Replace("j", "十")
                        .Replace("k", "大")
                        .Replace("l", "中")
                        .Replace("m", "一")
                        .Replace("n", "弓")
                        .Replace("o", "人")
                        .Replace("p", "心")
                        .Replace("q", "手")
                        .Replace("r", "口")
                        .Replace("s", "尸")
                        .Replace("t", "廿")
                        .Replace("u", "山")
                        .Replace("v", "女")
                        .Replace("w", "田")
                        .Replace("x", "難")
                        .Replace("y", "卜")
                        .Replace("z", "重");
                    // Repeated codes accumulate in file order. Lines "a X" and then "a Y" leave
                    // dic["日"] = [X, Y].
                    GetCharArray(key, ls);
                    ls.Add(c);
                    dic.Add(key, ls.ToArray());
                }
            }
        }

        return FilterChineseCharMap(dic, goodChars, wrongChars);
    }

    /// <summary>
    /// Keeps a character if it is in goodChars or absent from wrongChars, preserving order, and
    /// drops keys left with no characters. For example, with good {A} and wrong {A, B}, [A, B, C]
    /// becomes [A, C].
    /// </summary>
    Dictionary<string, char[]> FilterChineseCharMap(Dictionary<string, char[]> map, HashSet<char> goodChars, HashSet<char> wrongChars)
    {
        Dictionary<string, char[]> dic = new Dictionary<string, char[]>();

        foreach (KeyValuePair<string, char[]> kv in map)
        {
            List<char> ls = new List<char>();
            foreach (char c in kv.Value)
            {
                if (goodChars.Contains(c)) ls.Add(c);
                else if (!wrongChars.Contains(c)) ls.Add(c);
            }

            if (ls.Count > 0) dic.Add(kv.Key, ls.ToArray());
        }

        return dic;
    }

    /// <summary>
    /// Collects the first tab-separated column of each sTConvertTable line when it is exactly one
    /// character. Blank lines and multi-character entries are skipped.
    /// </summary>
    HashSet<char> GetSimplifiedChars()
    {
        HashSet<char> ls = new HashSet<char>();

        foreach (string line in sTConvertTable.text.Split("\n"))
        {
            string[] arr = line.Trim().Split("\t");
            if (arr.Length > 0)
            {
                char[] ls2 = arr[0].Trim().ToCharArray();
                if (ls2.Length == 1)
                {
                    ls.Add(ls2[0]);
                }
            }
        }
        Debug.Log(ls.Count.ToString() + " simplified chars loaded");

        return ls;
    }

    /// <summary>
    /// Applies the same column rule to tSConvertTable, without logging a count.
    /// </summary>
    HashSet<char> GetTraditionalChars()
    {
        HashSet<char> ls = new HashSet<char>();

        foreach (string line in tSConvertTable.text.Split("\n"))
        {
            string[] arr = line.Trim().Split("\t");
            if (arr.Length > 0)
            {
                char[] ls2 = arr[0].Trim().ToCharArray();
                if (ls2.Length == 1)
                {
                    ls.Add(ls2[0]);
                }
            }
        }

        return ls;
    }

    /// <summary>
    /// Kana rows indexed as [row][column] by Start, where row i pairs with annotation key row i and
    /// the column comes from but2.
    /// </summary>
    string[] hiraganaLines = new string[]
    {
        "ろぬふあうえおやゆよわほへ",
        "たていすかんなにらせ゛゜",
        "ちとしはきくまのりれけむ",
        "むつさそひこみもねるめ"
    };
    /// <summary>
    /// The same positions holding the voiced form. Where a character equals the one in
    /// hiraganaLines, no combination is recorded.
    /// </summary>
    string[] hiraganaAccentLines = new string[]
    {
        "ろぬぶあヴえおやゆよわぼべ",
        "だでいずがんなにらぜ゛゜",
        "ぢどじばぎぐまのりれげむ",
        "むづざぞびごみもねるめ"
    };
    /// <summary>
    /// The shifted kana rows, compared against hiraganaShiftAccentLines in the same way.
    /// </summary>
    string[] hiraganaShiftLines = new string[]
    {
        "ろぬふぁぅぇぉゃゅょをーへ",
        "たてぃすかんなにらせ「」",
        "ちとしはきくまのりれけむ",
        "むっさそひこみも、。・"
    };
    string[] hiraganaShiftAccentLines = new string[]
    {
        "ろぬぶぁぅぇぉゃゅょをーべ",
        "だでぃずがんなにらぜ「」",
        "ぢどじばぎぐまのりれげむ",
        "むっざぞびごみも、。・"
    };
    /// <summary>
    /// Katakana counterparts of the four hiragana tables, used for the alternate definition.
    /// </summary>
    string[] katakanaLines = new string[]
    {
        "ロヌフアウエオヤユヨワホヘ",
        "タテイスカンナニラセ゛゜",
        "チトシハキクマノリレケム",
        "ムツサソヒコミモネルメ"
    };
    string[] katakanaAccentLines = new string[]
    {
        "ロヌブアヴエオヤユヨワボベ",
        "ダデイズガンナニラゼ゛゜",
        "ヂドジバギグマノリレゲム",
        "ムヅザゾビゴミモネルメ"
    };
    string[] katakanaShiftLines = new string[]
    {
        "ロヌファゥェォャュョヲーヘ",
        "タティスカンナニラセ「」",
        "チトシハキクマノリレケム",
        "ムッサソヒコミモ、。・"
    };
    string[] katakanaShiftAccentLines = new string[]
    {
        "ロヌブァゥェォャュョヲーベ",
        "ダディズガンナニラゼ「」",
        "ヂドジバギグマノリレゲム",
        "ムッザゾビゴミモ、。・"
    };

    /// <summary>
    /// Unshifted key values for the pinyin definition.
    /// </summary>
    string[] pinyinChineseLines = new string[]
    {
        "·1234567890-=",
        "qwertyuiop【】",
        "asdfghjkl；‘、",
        "\\zxcvbnm，。、"
    };
    /// <summary>
    /// The letter keys carry the same radicals that GetCangjieDictionnary substitutes for letters;
    /// for example, q gives 手 and a gives 日. This lets the key values line up with the dictionary
    /// keys.
    /// </summary>
    string[] cangjieChineseLines = new string[]
    {
        "·1234567890-=",
        "手田水口廿卜山戈人心【】",
        "日尸木火土竹十大中；‘、",
        "\\重難金女月弓一，。、"
    };
    /// <summary>
    /// Shifted values, shared by both Chinese definitions.
    /// </summary>
    string[] chineseShiftLines = new string[]
    {
        "~！@#￥%…&*（）—+",
        "QWERTYUIOP{}",
        "ASDFGHJKL：“|",
        "|ZXCVBNM《》？"
    };

    /// <summary>
    /// The order in which keys are probed.
    /// </summary>
    byte[] keyCodes;
    /// <summary>
    /// When false, the next focused frame sends key presses; when true, it reads the field. The
    /// flag flips after every focused frame.
    /// </summary>
    bool read;
    /// <summary>
    /// Modifier state for key i: 0 for none, 1 for Shift, 2 for Ctrl+Alt, as sent by PressKey.
    /// </summary>
    int type;
    /// <summary>
    /// Modifier state for key j in the pair pass.
    /// </summary>
    int type2;
    /// <summary>
    /// True during the single-key pass. Update clears it to start the pair pass.
    /// </summary>
    bool waitCombined;
    int i, j;

    // Update is called once per frame
    void Update()
    {
        // Takes one step per frame and only while the field is focused, so losing focus pauses
        // probing without losing any state.
        if (keyboardDef != null)
        {
            if (i < keyCodes.Length)
            {
                if (inputField.isFocused)
                {
                    if (waitCombined)
                    {
                        // Keeps the definition's keys empty during probing, so nothing sees a
                        // partial layout until the rebuild below.
                        keyboardDef.keys = null;
                        if (!read)
                        {
                            // The key's output only appears in the field on a later frame, hence
                            // the separate read frame.
                            PressKey(keyCodes[i], type);
                        }
                        else
                        {
                            KeyboardConfigDef.KeyDef keyDef;
                            // A code seen for the first time gets a fresh entry with three
                            // canCombine slots.
                            if (!keysDef.TryGetValue(keyCodes[i], out keyDef))
                            {
                                keyDef = new KeyboardConfigDef.KeyDef();
                                keyDef.code = keyCodes[i];
                                keyDef.canCombine = new bool[3];

                                keysDef.Add(keyCodes[i], keyDef);
                            }
                            // An empty field means the key produced nothing visible, so this state
                            // is marked combinable. A space is sent and read reset to false, and
                            // the flip below turns it back to true, so the next frame reads what
                            // key plus space produced.
                            if (inputField.text.Equals(""))
                            {
                                keyDef.canCombine[type] = true;
                                PressKey(32, 0);
                                read = false;
                            }
                            else
                            {
                                // Whitespace-only text clears the combinable mark. The space key
                                // stores " " itself because its trimmed text is empty.
                                if (inputField.text.Trim().Equals(""))
                                {
                                    keyDef.canCombine[type] = false;
                                }
                                if (keyCodes[i] == 32)
                                {
                                    keyDef.SetValue(type, " ");
                                }
                                else
                                {
                                    keyDef.SetValue(type, inputField.text.Trim());
                                }

                                // After erasing, the modifier steps 0 → 1 → 2 and then moves to
                                // the next key. Each key therefore needs at least six frames.
                                Clear();
                                type++;
                                if (type > 2)
                                {
                                    type = 0;
                                    i++;
                                }
                            }
                        }
                    }
                    else
                    {
                        // In the pair pass, key i (with type), key j (with type2) and then a space
                        // are all sent in one frame.
                        if (!read)
                        {
                            PressKey(keyCodes[i], type);
                            PressKey(keyCodes[j], type2);
                            PressKey(32, 0);
                        }
                        else
                        {
                            KeyboardConfigDef.KeyDef keyDef;
                            // A pair is stored only when the field differs from the two single
                            // values joined together; for example, "^" + "e" showing "ê" stores
                            // "^e" → "ê".
                            if (keysDef.TryGetValue(keyCodes[i], out keyDef))
                            {
                                if (keyDef.canCombine[type])
                                {
                                    KeyboardConfigDef.KeyDef keyDef2;
                                    if (keysDef.TryGetValue(keyCodes[j], out keyDef2))
                                    {
                                        string charCombined = keyDef.GetValue(type) + keyDef2.GetValue(type2);
                                        if (!charCombined.Trim().Equals(inputField.text.Trim()))
                                        {
                                            List<KeyboardConfigDef.KeyDef.KeyCombinedDef> combinedDefs = new List<KeyboardConfigDef.KeyDef.KeyCombinedDef>();
                                            if (keyDef.combinedValues != null) combinedDefs.AddRange(keyDef.combinedValues);

                                            combinedDefs.Add(new KeyboardConfigDef.KeyDef.KeyCombinedDef(charCombined.Trim(), inputField.text.Trim()));
                                            keyDef.combinedValues = combinedDefs.ToArray();
                                        }
                                    }
                                }
                                else
                                {
                                    // When this state of key i cannot combine, the steps below
                                    // skip straight to its next type: type2 becomes 4, j becomes
                                    // Length + 1, then j resets to 0 and type increments.
                                    type2 = 3;
                                    j = keyCodes.Length;
                                }
                            }
                            Clear();
                            // Advances type2, then j, then type, then i. With N codes that is
                            // N·3·N·3 pairs at two frames each; for example, 40 codes give 14400
                            // pairs, or 28800 frames, minus any skipped states.
                            type2++;
                            if (type2 > 2)
                            {
                                j++;
                                type2 = 0;
                                if (j >= keyCodes.Length)
                                {
                                    j = 0;
                                    type++;
                                    if (type > 2)
                                    {
                                        type = 0;
                                        // keyDef is null when keyCodes[i] has no entry in keysDef.
                                        if (keyDef != null)
                                            Debug.Log("End combine for " + keyDef.value);
                                        i++;

                                    }
                                }
                            }
                        }
                    }
                    // Alternates press frames and read frames.
                    read = !read;
                }
            }
            else
            {
                // After the single-key pass, the pair pass restarts from the first key unless
                // skipCombinaisons is set. After that, the null check means the keys are published
                // only once.
                if (waitCombined && !keyboardDef.skipCombinaisons)
                {
                    waitCombined = false;
                    i = 0;
                    j = 0;
                }
                else
                {
                    if (keyboardDef.keys == null)
                    {
                        keyboardDef.keys = new List<KeyboardConfigDef.KeyDef>(keysDef.Values).ToArray();
                        Debug.Log((keyboardDef.name + " " + keyboardDef.layoutName).Trim() + " translated");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends a full keystroke for keyCode with modifiers held around it. Type 1 holds virtual key
    /// 0x10 (Shift), and type 2 holds 0x11 and 0x12 (Ctrl and Alt), released in reverse order. Any
    /// other type sends the key alone.
    /// </summary>
    void PressKey(byte keyCode, int keyType)
    {
        if (keyType == 1)
        {
            keybd_event(0x10, 0x45, KEYEVENTF_EXTENDEDKEY, 0);
        }
        else if (keyType == 2)
        {
            keybd_event(0x11, 0x45, KEYEVENTF_EXTENDEDKEY, 0);
            keybd_event(0x12, 0x45, KEYEVENTF_EXTENDEDKEY, 0);
        }
        keybd_event(keyCode, 0x45, KEYEVENTF_EXTENDEDKEY, 0);
        keybd_event(keyCode, 0x45, KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
        if (keyType == 1)
        {
            keybd_event(0x10, 0x45, KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
        }
        else if (keyType == 2)
        {
            keybd_event(0x12, 0x45, KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
            keybd_event(0x11, 0x45, KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
        }
    }

    /// <summary>
    /// Sends one Backspace (0x08) per character in the field. These are queued ahead of keys
    /// pressed on later frames, so the field is empty before the next read.
    /// </summary>
    void Clear()
    {
        int length = inputField.text.Length;
        for (int k = 0; k < length; k++)
        {
            PressKey(0x08, 0);
        }
    }
}
