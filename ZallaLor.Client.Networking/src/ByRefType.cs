/// <summary>
/// By-reference wrapper over an element type: category 3, IsByRef true, and the element's display
/// name plus a resource suffix.
/// </summary>
internal sealed class ByRefType : TypeWrapper
{
	public ByRefType(bc type) : base(type)
	{
	}

	public override int Category
	{
		get
		{
			return 3;
		}
	}

	public override bool IsByRef
	{
		get
		{
			return true;
		}
	}

	public override string DisplayName
	{
		get
		{
			return base.DisplayName + MessageResources.acr("", 58500);
		}
	}
}
