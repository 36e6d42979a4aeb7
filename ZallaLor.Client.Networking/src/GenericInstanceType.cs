internal sealed partial class GenericInstanceType : TypeWrapper
{
	public override int Category
	{
		get
		{
			return 2;
		}
	}

	public override bool IsGeneric
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// False both when GenericArguments is null and when it is an empty array, so either case gives
	/// an empty suffix.
	/// </summary>
	public bool HasGenericArguments
	{
		get
		{
			return this.GenericArguments != null && this.GenericArguments.Length != 0;
		}
	}

	public GenericInstanceType(bc elementType) : base(elementType)
	{
	}

	public override string DisplayName
	{
		get
		{
			return base.DisplayName + this.GetArgumentsSuffix();
		}
	}

	private string GetArgumentsSuffix()
	{
		// The suffix is built once and cached, and an empty string also counts as built; changes
		// to GenericArguments after the first DisplayName read do not alter it.
		if (this.argumentsSuffix == null)
		{
			this.argumentsSuffix = this.HasGenericArguments ? aax(this.GenericArguments) : "";
		}
		return this.argumentsSuffix;
	}

	private string argumentsSuffix;

	public bc[] GenericArguments;
}
