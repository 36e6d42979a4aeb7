/*
 * Languages that can be chosen for auto-correction, each with a fixed integer value and a display
 * name held in its Description attribute. Values are given explicitly, so a stored number keeps
 * its meaning even if members are reordered. The set and numbering differ from OcrLanguage, so
 * converting between the two must go member by member, not by casting the integer: Spanish is 3
 * here but 1 there. Code that shows a name to users reads the Description text, which can differ
 * from the member name.
 */
using System.ComponentModel;

namespace Braravik.Engine.Standard.Models
{
    public enum AutoCorrectLanguage
    {
        /// <summary>
        /// None is 0, so an unset field of this type means no auto-correction language.
        /// </summary>
        [Description("None")]
        None = 0,
        /// <summary>
        /// English is split into UK and US variants here, which shifts every later value: Spanish,
        /// for example, is 3 rather than 1.
        /// </summary>
        [Description("English (UK)")]
        EnglishUK = 1,
        [Description("English (US)")]
        EnglishUS = 2,
        [Description("Spanish")]
        Spanish = 3,
        [Description("Italian")]
        Italian = 4,
        [Description("French")]
        French = 5,
        [Description("Deutch")]
        German = 6,
        [Description("Polish")]
        Polish = 7,
        [Description("Afrikaans")]
        Afrikaans = 8,
        [Description("Czech")]
        Czech = 9,
        [Description("Turkish")]
        Turkish = 10,
        [Description("Arabic")]
        Arabic = 11,
        [Description("Basque")]
        Basque = 12,
        [Description("Belarusian")]
        Belarusian = 13,
        [Description("Bulgarian")]
        Bulgarian = 14,
        [Description("Catalan")]
        Catalan = 15,
        [Description("Croatian")]
        Croatian = 16,
        [Description("Danish")]
        Danish = 17,
        [Description("Dutch")]
        Dutch = 18,
        [Description("Galician")]
        Galician = 19,
        [Description("Greek")]
        Greek = 20,
        [Description("Hungarian")]
        Hungarian = 21,
        [Description("Icelandi")]
        Icelandic = 22,
        [Description("Indonesian")]
        Indonesian = 23,
        [Description("Korean")]
        Korean = 24,
        [Description("Latvian")]
        Latvian = 25,
        [Description("Lithuanian")]
        Lithuanian = 26,
        [Description("Macedonian")]
        Macedonian = 27,
        [Description("Malay")]
        Malay = 28,
        [Description("Maltese")]
        Maltese = 29,
        [Description("Norwegian")]
        Norwegian = 30,
        [Description("Portuguese")]
        Portuguese = 31,
        [Description("Romanian")]
        Romanian = 32,
        [Description("Russian")]
        Russian = 33,
        /// <summary>
        /// Serbian has separate Latin and Cyrillic members here, while OcrLanguage has a single
        /// Serbian.
        /// </summary>
        [Description("Serbian Latin")]
        SerbianLatin = 34,
        [Description("Serbian Cyrillic")]
        SerbianCyrillic = 35,
        [Description("Slovak")]
        Slovak = 36,
        [Description("Slovenian")]
        Slovenian = 37,
        [Description("Swedish")]
        Swedish = 38,
        [Description("Ukrainian")]
        Ukrainian = 39,
        /// <summary>
        /// Vietnamese is the highest value, 40. The trailing comma is allowed by C# and adds no
        /// member.
        /// </summary>
        [Description("Vietnamese")]
        Vietnamese = 40,
    }
}
