/// <summary>
/// Pointer wrapper over an element type: category 5, IsPointer true, and the element's display name
/// plus a resource suffix.
/// </summary>
internal sealed class PointerType : TypeWrapper
{
	public override int Category
	{
		get
		{
			return 5;
		}
	}

	public override bool IsPointer
	{
		get
		{
			return true;
		}
	}

	public PointerType(bc type) : base(type)
	{
	}

	public override string DisplayName
	{
		get
		{
			return base.DisplayName + MessageResources.acr("", 58611);
		}
	}
}
