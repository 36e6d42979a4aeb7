/// <summary>
/// Pairs an integer tag with a value of any object type.
/// </summary>
internal struct TaggedValue
{
    public int Tag;
    
    public object Value;
}
