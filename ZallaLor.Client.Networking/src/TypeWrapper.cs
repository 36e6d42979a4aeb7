/*
 * Base for types that wrap an element type, reading the display name and scope through that
 * element. Both return null when ElementType is null.
 */
using System.Diagnostics;

internal abstract class TypeWrapper : bc
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bc elementType;

	public bc ElementType
	{
		get
		{
			return this.elementType;
		}
		set
		{
			this.elementType = value;
		}
	}

	public override string DisplayName
	{
		get
		{
			bc element = this.ElementType;
			return (element != null) ? element.DisplayName : null;
		}
	}

	public override bool IsWrapper
	{
		get
		{
			return true;
		}
	}

	public override string FullName
	{
		get
		{
			// Without a scope, the full name is just the display name; otherwise a resource
			// separator and the scope's bnt value follow it.
			return (this.Scope == null) ? this.DisplayName : (this.DisplayName + MessageResources.acr("", 58098) + this.Scope.bnt);
		}
	}

	public override bd Scope
	{
		get
		{
			bc element = this.ElementType;
			return (element != null) ? element.Scope : null;
		}
		set
		{
			this.ElementType.Scope = value;
		}
	}

	internal TypeWrapper(bc c)
	{
		this.ElementType = c;
	}
}
