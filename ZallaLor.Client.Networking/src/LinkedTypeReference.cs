/*
 * Type reference that carries only a settable integer index in place of a name or element, and
 * reports itself as linked.
 */
using System.Diagnostics;

internal sealed class LinkedTypeReference : bc
{
	public int LinkedIndex
	{
		get
		{
			return this.linkedIndex;
		}
		set
		{
			this.linkedIndex = value;
		}
	}

	public LinkedTypeReference(int linkedIndex)
	{
		this.LinkedIndex = linkedIndex;
	}

	public override bool IsLinked
	{
		get
		{
			return true;
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int linkedIndex;
}
