/// <summary>
/// Holds per-member data in public fields and packs six boolean switches into single bits of flags,
/// each property touching only its own bit.
/// </summary>
internal sealed class FlaggedMember : FlaggedType
{
	/// <summary>
	/// Bits 16 through 512 back the properties below; any other bits stay as written directly.
	/// </summary>
	public int flags;
	public TypeSignature[] arguments;
	public ParseState[] parameters;
	public int initialSize;
	public long timestamp;
	public object state;
	public object tag;
	public string label;
	public bool isEnabled;
	internal ILStreamReader context;
	internal System.Reflection.MethodBase method;

	public bool Flag32
	{
		// For flags 48, 48 & 32 gives 32, so this returns true.
		get { return (flags & 32) == 32; }
		set
		{
			// Setting ORs the bit in; clearing ANDs with the complement, so flags 48 becomes 16.
			if (value)
				flags |= 32;
			else
				flags &= ~32;
		}
	}

	public bool Flag64
	{
		get { return (flags & 64) == 64; }
		set
		{
			if (value)
				flags |= 64;
			else
				flags &= ~64;
		}
	}

	public bool Flag16
	{
		get { return (flags & 16) == 16; }
		set
		{
			if (value)
				flags |= 16;
			else
				flags &= ~16;
		}
	}

	public bool Flag256
	{
		get { return (flags & 256) == 256; }
		set
		{
			if (value)
				flags |= 256;
			else
				flags &= ~256;
		}
	}

	public bool Flag512
	{
		get { return (flags & 512) == 512; }
		set
		{
			if (value)
				flags |= 512;
			else
				flags &= ~512;
		}
	}

	public bool Flag128
	{
		get { return (flags & 128) == 128; }
		set
		{
			if (value)
				flags |= 128;
			else
				flags &= ~128;
		}
	}

	public FlaggedMember(string name) : base(name)
	{
		// Every instance starts with initialSize 8, after the base constructor receives the name.
		initialSize = 8;
	}
}
