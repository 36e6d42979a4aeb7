/*
 * Languages available for text recognition, each with an explicit integer value and a display name
 * in its Description attribute. There is no None member, so zero, the default of an unset field,
 * selects English. The numbering is its own and does not match AutoCorrectLanguage: French is 3
 * here and 5 there. Any mapping between the two must therefore name members, not cast integers.
 * Members absent from AutoCorrectLanguage, such as Chinese, Japanese, Albanian, Finnish and Thai,
 * have no auto-correction match.
 */
using System.ComponentModel;

namespace Braravik.Engine.Standard.Models
{
    public enum OcrLanguage
    {
        /// <summary>
        /// English is 0, so a default-initialised OcrLanguage is English rather than "no language".
        /// </summary>
        [Description("English")]
        English = 0,
        [Description("Spanish")]
        Spanish = 1,
        [Description("Italian")]
        Italian = 2,
        [Description("French")]
        French = 3,
        [Description("Deutch")]
        German = 4,
        [Description("Polish")]
        Polish = 5,
        [Description("Afrikaans")]
        Afrikaans = 6,
        [Description("Czech")]
        Czech = 7,
        [Description("Turkish")]
        Turkish = 8,
        /// <summary>
        /// Chinese and Japanese appear only in this enum and not in AutoCorrectLanguage.
        /// </summary>
        [Description("Chinese")]
        Chinese = 9,
        [Description("Japanese")]
        Japanese = 10,
        [Description("Arabic")]
        Arabic = 11,
        [Description("Albanian")]
        Albanian = 12,
        [Description("Basque")]
        Basque = 13,
        [Description("Belarusian")]
        Belarusian = 14,
        [Description("Bulgarian")]
        Bulgarian = 15,
        [Description("Catalan")]
        Catalan = 16,
        [Description("Croatian")]
        Croatian = 17,
        [Description("Danish")]
        Danish = 18,
        [Description("Dutch")]
        Dutch = 19,
        [Description("Finnish")]
        Finnish = 20,
        [Description("Galician")]
        Galician = 21,
        [Description("Greek")]
        Greek = 22,
        [Description("Hungarian")]
        Hungarian = 23,
        [Description("Icelandi")]
        Icelandic = 24,
        [Description("Indonesian")]
        Indonesian = 25,
        [Description("Korean")]
        Korean = 26,
        [Description("Latvian")]
        Latvian = 27,
        [Description("Lithuanian")]
        Lithuanian = 28,
        [Description("Macedonian")]
        Macedonian = 29,
        [Description("Malay")]
        Malay = 30,
        [Description("Maltese")]
        Maltese = 31,
        [Description("Norwegian")]
        Norwegian = 32,
        [Description("Portuguese")]
        Portuguese = 33,
        [Description("Romanian")]
        Romanian = 34,
        [Description("Russian")]
        Russian = 35,
        /// <summary>
        /// One Serbian member here covers both scripts, which AutoCorrectLanguage splits into Latin
        /// and Cyrillic.
        /// </summary>
        [Description("Serbian")]
        Serbian = 36,
        [Description("Slovak")]
        Slovak = 37,
        [Description("Slovenian")]
        Slovenian = 38,
        [Description("Swedish")]
        Swedish = 39,
        [Description("Thai")]
        Thai = 40,
        [Description("Ukrainian")]
        Ukrainian = 41,
        /// <summary>
        /// Vietnamese, at 42, is the highest value.
        /// </summary>
        [Description("Vietnamese")]
        Vietnamese = 42,
    }
}
