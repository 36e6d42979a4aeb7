/*
 * Rewrites Arabic text into presentation-form characters. Each letter found in MappedGlyphs
 * becomes its isolated, initial, medial or final form, picked by whether the nearest neighbours on
 * each side join to it. The combining marks in TransparentChars are skipped when looking for those
 * neighbours and are copied through unchanged. A lam followed by one of four alef letters becomes
 * a single ligature character. Characters not in the table pass through as they are.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

/// <summary>
/// One table entry holds the base code point and its four positional forms, where '\0' marks a form
/// the letter lacks. The converter tests those zeros to decide which forms it may use.
/// </summary>
[DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
public class ArabicGlyph
{
    public ArabicGlyph(char code,
                       char isolated,
                       char initial,
                       char medial,
                       char final)
    {
        this.Code = code;
        this.Isolated = isolated;
        this.Initial = initial;
        this.Medial = medial;
        this.Final = final;
    }

    public char Code { get; set; }
    public char Isolated { get; set; }
    public char Initial { get; set; }
    public char Medial { get; set; }
    public char Final { get; set; }

    /// <summary>
    /// Shows the code point in decimal and hex, so a value of 1576 appears as 1576/0x628.
    /// </summary>
    private string DebuggerDisplay
    {
        get { return string.Format("{0}/0x{1:X}", (ushort)this.Code, (ushort)this.Code); }
    }
}

/// <summary>
/// Carries a second code point in NextCode, besides the four forms.
/// </summary>
public class ArabicCombinedGlyph : ArabicGlyph
{
    public ArabicCombinedGlyph(char code,
                               char nextCode,
                               char isolated,
                               char initial,
                               char medial,
                               char final)
        : base(code, isolated, initial, medial, final)
    {
        this.NextCode = nextCode;
    }

    public char NextCode { get; set; }
}

/// <summary>
/// Both static tables are read-only lookups shared by every call, so a conversion keeps no state
/// between calls.
/// </summary>
public static class ArabicGlyphConverter
{
    /// <summary>
    /// Code points ranges:
    /// 0600─06FF Arabic(see also Arabic code page article)
    /// 0750–077F
    /// FB50–FDFF Arabic Presentation Forms - A(see also table)
    /// FE70–FEFF Arabic Presentation Forms - B
    /// </summary>
    private static readonly HashSet<char> TransparentChars = new HashSet<char>()
    {
        'ؐ', 'ؒ', 'ؓ', 'ؔ', 'ؕ', 'ً', 'ٌ', 'ٍ',
        'َ', 'ُ', 'ِ', 'ّ', 'ْ', 'ٓ', 'ٔ', 'ٕ', 'ٖ',
        'ٗ', '٘', 'ٰ', 'ۖ', 'ۗ', 'ۘ', 'ۙ', 'ۚ', 'ۛ',
        'ۜ', '۟', '۠', 'ۡ', 'ۢ', 'ۣ', 'ۤ', 'ۧ', 'ۨ', '۪',
        '۫', '۬', 'ۭ',
    };

    /// <summary>
    /// 0x0600–0x06FF  Arabic              (Arabic script, Arabic numbers, and punctuation)
    /// 0x0750–0x077F  Arabic Supplement   (Ghunna (for Sindhi), Hamza (for Kurdish), additional letters
    ///                                     used in the orthographies of several languages of Africa,
    ///                                     such as N'Ko, Fula and Wolof, and letters arising from
    ///                                     digraphic usage, for instance in Uyghur)
    /// 0x08A0–0x08FF  Arabic Extended-A   (Additional letters used in the orthographies of several
    ///                                     languages of Africa, including Fula and Wolof, extended
    ///                                     African reference and more recently added additional letters)
    /// 0xFB50–0xFDFF  Alphabetic Presentation Forms
    ///                Arabic Presentation Forms-A
    /// 0xFE70–0xFEFF  Arabic Presentation Forms-B
    /// @see http://www.unicode.org/charts/PDF/UFB50.pdf
    /// @see http://www.unicode.org/charts/PDF/UFE70.pdf
    /// </summary>
    private static readonly IDictionary<char, ArabicGlyph> MappedGlyphs = new Dictionary<char, ArabicGlyph>()
    {
        { 'ء', new ArabicGlyph('ء', 'ﺀ', '\0','\0','\0') },
        { 'آ', new ArabicGlyph('آ', 'ﺁ', '\0','\0','ﺂ') },
        { 'أ', new ArabicGlyph('أ', 'ﺃ', '\0','\0','ﺄ') },
        { 'ؤ', new ArabicGlyph('ؤ', 'ﺅ', '\0','\0','ﺆ') },
        { 'إ', new ArabicGlyph('إ', 'ﺇ', '\0','\0','ﺈ') },
        { 'ئ', new ArabicGlyph('ئ', 'ﺉ', 'ﺋ','ﺌ','ﺊ') },
        { 'ا', new ArabicGlyph('ا', 'ﺍ', '\0','\0','ﺎ') },
        { 'ب', new ArabicGlyph('ب', 'ﺏ', 'ﺑ','ﺒ','ﺐ') },
        { 'ة', new ArabicGlyph('ة', 'ﺓ', '\0','\0','ﺔ') },
        { 'ت', new ArabicGlyph('ت', 'ﺕ', 'ﺗ','ﺘ','ﺖ') },
        { 'ث', new ArabicGlyph('ث', 'ﺙ', 'ﺛ','ﺜ','ﺚ') },
        { 'ج', new ArabicGlyph('ج', 'ﺝ', 'ﺟ','ﺠ','ﺞ') },
        { 'ح', new ArabicGlyph('ح', 'ﺡ', 'ﺣ','ﺤ','ﺢ') },
        { 'خ', new ArabicGlyph('خ', 'ﺥ', 'ﺧ','ﺨ','ﺦ') },
        { 'د', new ArabicGlyph('د', 'ﺩ', '\0','\0','ﺪ') },
        { 'ذ', new ArabicGlyph('ذ', 'ﺫ', '\0','\0','ﺬ') },
        { 'ر', new ArabicGlyph('ر', 'ﺭ', '\0','\0','ﺮ') },
        { 'ز', new ArabicGlyph('ز', 'ﺯ', '\0','\0','ﺰ') },
        { 'س', new ArabicGlyph('س', 'ﺱ', 'ﺳ','ﺴ','ﺲ') },
        { 'ش', new ArabicGlyph('ش', 'ﺵ', 'ﺷ','ﺸ','ﺶ') },
        { 'ص', new ArabicGlyph('ص', 'ﺹ', 'ﺻ','ﺼ','ﺺ') },
        { 'ض', new ArabicGlyph('ض', 'ﺽ', 'ﺿ','ﻀ','ﺾ') },
        { 'ط', new ArabicGlyph('ط', 'ﻁ', 'ﻃ','ﻄ','ﻂ') },
        { 'ظ', new ArabicGlyph('ظ', 'ﻅ', 'ﻇ','ﻈ','ﻆ') },
        { 'ع', new ArabicGlyph('ع', 'ﻉ', 'ﻋ','ﻌ','ﻊ') },
        { 'غ', new ArabicGlyph('غ', 'ﻍ', 'ﻏ','ﻐ','ﻎ') },
        { 'ـ', new ArabicGlyph('ـ', 'ـ', '\0','\0','\0') },
        { 'ف', new ArabicGlyph('ف', 'ﻑ', 'ﻓ','ﻔ','ﻒ') },
        { 'ق', new ArabicGlyph('ق', 'ﻕ', 'ﻗ','ﻘ','ﻖ') },
        { 'ك', new ArabicGlyph('ك', 'ﻙ', 'ﻛ','ﻜ','ﻚ') },
        { 'ل', new ArabicGlyph('ل', 'ﻝ', 'ﻟ','ﻠ','ﻞ') },
        { 'م', new ArabicGlyph('م', 'ﻡ', 'ﻣ','ﻤ','ﻢ') },
        { 'ن', new ArabicGlyph('ن', 'ﻥ', 'ﻧ','ﻨ','ﻦ') },
        { 'ه', new ArabicGlyph('ه', 'ﻩ', 'ﻫ','ﻬ','ﻪ') },
        { 'و', new ArabicGlyph('و', 'ﻭ', '\0','\0','ﻮ') },
        { 'ى', new ArabicGlyph('ى', 'ﻯ', '\0','\0','ﻰ') },
        { 'ي', new ArabicGlyph('ي', 'ﻱ', 'ﻳ','ﻴ','ﻲ') },
    };

    /// <summary>
    /// Walks the text once, left to right, writing into a builder sized to the input either the
    /// input character or one chosen form for each position. The lam ligature case uses up two
    /// letters at once. A null argument throws ArgumentNullException.
    /// </summary>
    public static string ConvertToArabicGlyphs(string text)
    {
        if (text == null)
        {
            throw new ArgumentNullException(nameof(text));
        }

        // An empty input is returned as the same instance.
        if (text == string.Empty)
        {
            return text;
        }

        int length = text.Length;

        StringBuilder sb = new StringBuilder(length);

        for (int x = 0; x < length; x++)
        {
            char c = text[x];
            // Characters outside the table, including transparent marks, spaces and Latin letters,
            // are copied unchanged.
            if (!MappedGlyphs.TryGetValue(c, out ArabicGlyph glyph))
            {
                sb.Append(c);
            }
            else
            {
                // j and k start next to the current letter and are moved outward past transparent
                // marks to reach the neighbours that decide its form.
                int j = x - 1;
                int k = x + 1;

                for (; j >= 0; --j)
                {
                    if (!TransparentChars.Contains(text[j])) break;
                }

                char ch;

                // The previous letter counts as joining, so ch keeps it, only when it is in the
                // table and has an initial form, meaning it can connect to the letter after it. A
                // non-joining letter or the start of the text leaves ch as '\0'.
                if (j >= 0
                    && MappedGlyphs.TryGetValue(ch = text[j], out ArabicGlyph glyphPrev)
                    && glyphPrev.Initial != '\0'
                    && (glyphPrev.Initial != '\0' || glyph.Medial != '\0'))
                {
                    // NOP
                }
                else
                {
                    ch = '\0';
                }

                for (; k < length && TransparentChars.Contains(text[k]); ++k) ;

                char cn;

                // The next letter counts as joining, so cn keeps it, when it has a medial or final
                // form, meaning it can connect to the letter before it, or when it is the one key
                // tested by value. Otherwise cn is '\0'.
                if (k < length
                    && MappedGlyphs.TryGetValue(cn = text[k], out ArabicGlyph glyphNext)
                    && (glyphNext.Medial != '\0' || glyphNext.Final != '\0' || cn == 'ـ'))
                {
                    // NOP
                }
                else
                {
                    cn = '\0';
                }

                char result;

                // check for 'Lam'
                if (c == 'ل' && (cn == 'آ' || cn == 'أ' || cn == 'إ' || cn == 'ا'))
                {
                    switch (cn)
                    {
                        case 'ا':
                            result = 'ﻻ';
                            break;
                        case 'آ':
                            result = 'ﻵ';
                            break;
                        case 'أ':
                            result = 'ﻷ';
                            break;
                        case 'إ':
                            result = 'ﻹ';
                            break;
                        default:
                            result = glyph.Isolated;
                            break;
                    }
                    // The ligature already covers the alef, so it is skipped here rather than
                    // shaped again; any marks between the two follow the ligature.
                    sb.Append(result);
                    // Copies the k - x - 1 marks that sit between the lam and the alef after the
                    // ligature. For a plain lam then alef with x = 0 and k = 1 that is zero
                    // characters, and setting x to k lets the loop's increment move on to index 2.
                    sb.Append(text, x + 1, k - x - 1);
                    x = k;
                    continue;
                }
                // check for general glyphs
                else if (ch != '\0' && cn != '\0' && glyph.Medial != '\0')
                {
                    // Take two copies of the same joining letter in a row. At index 0 there is no
                    // previous letter and the next has a medial form, so the initial form is
                    // chosen. At index 1 the previous letter has an initial form and nothing
                    // follows, so the final form is chosen.
                    result = glyph.Medial;
                }
                else if (ch != '\0' && glyph.Final != '\0')
                {
                    // Reached when only the previous letter joins, or when both sides join but the
                    // letter has no medial form.
                    result = glyph.Final;
                }
                else if (cn != '\0' && glyph.Initial != '\0')
                {
                    // Reached when only the next letter joins, or when the previous one joins but
                    // the letter has no final form.
                    result = glyph.Initial;
                }
                else
                {
                    // Neither side joins usably. Entries that have only an isolated form always
                    // end up here.
                    result = glyph.Isolated;
                }

                sb.Append(result);
            }
        }

        return sb.ToString();
    }
}
