// Stand-in for Saraff.Twain's capability enums (TWAIN constants): the members the client names.
namespace Saraff.Twain
{
    public enum TwCap : ushort
    {
        XResolution = 0x1118,
        YResolution = 0x1119,
        IPixelType = 0x0101,
        Orientation = 0x1110,
        SupportedSizes = 0x1122,
        ImageFileFormat = 0x110C,
        Duplex = 0x1012,
        DuplexEnabled = 0x1013,
        FeederEnabled = 0x1002,
        FeederLoaded = 0x1003
    }

    public enum TwSS : ushort
    {
        None = 0,
        A4 = 1,
        USLetter = 3,
        USLegal = 4,
        A5 = 5
    }

    public enum TwOR : ushort
    {
        Rot0 = 0,
        Rot90 = 1,
        Rot180 = 2,
        Rot270 = 3
    }

    public enum TwDX : ushort
    {
        None = 0,
        OnePassDuplex = 1,
        TwoPassDuplex = 2
    }

    public enum TwPixelType : ushort
    {
        BW = 0,
        Gray = 1,
        RGB = 2
    }

    /// <summary>
    /// TWAIN also defines file formats at the skipped values (1, 3, 5, 8 and 9), which this enum
    /// leaves out.
    /// </summary>
    public enum TwFF : ushort
    {
        Tiff = 0,
        Bmp = 2,
        Jfif = 4,
        TiffMulti = 6,
        Png = 7,
        Pdf = 10
    }
}
