/// <summary>
/// Two integer fields; the inflater stores each symbol's code length in Value.
/// </summary>
internal struct HuffmanCode
{
    public int Bits;
    
    public int Value;
}
