/*
 * Named type parameter node that holds a free-form Tag object and integer Flags, both settable at
 * will, and reports category 1 with IsTypeParameter true.
 */
using System.Diagnostics;

internal sealed class TypeParameterType : bc
{
	public object Tag
	{
		get
		{
			return this.tag;
		}
		set
		{
			this.tag = value;
		}
	}

	public int Flags
	{
		get
		{
			return this.flags;
		}
		set
		{
			this.flags = value;
		}
	}

	public override int Category
	{
		get
		{
			return 1;
		}
	}

	public override bool IsTypeParameter
	{
		get
		{
			return true;
		}
	}

	public TypeParameterType(string name) : base(name)
	{
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private object tag;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int flags;
}
