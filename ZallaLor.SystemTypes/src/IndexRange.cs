/// <summary>
/// Holds a start and an end index as two plain integer fields.
/// </summary>
internal struct IndexRange
{
    public int Start;
    
    public int End;
}
