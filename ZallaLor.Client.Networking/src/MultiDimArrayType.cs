/*
 * Array wrapper with a fixed rank, whose display name is the element's name followed by a suffix
 * built from resource strings on first use and then cached.
 */
using System.Text;

internal sealed class MultiDimArrayType : TypeWrapper
{
	public MultiDimArrayType(bc elementType, int rank) : base(elementType)
	{
		this.rank = rank;
	}

	public int Rank
	{
		get
		{
			return this.rank;
		}
	}

	public override int Category
	{
		get
		{
			return 4;
		}
	}

	public override bool IsArray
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
			return base.DisplayName + this.GetRankSuffix();
		}
	}

	private string GetRankSuffix()
	{
		if (this.rankSuffix == null)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(MessageResources.acr("", 58602));
			// Adds rank minus one separators, one between each pair of dimensions: rank 3 gives
			// two, while rank 1 or 0 gives none.
			for (int i = 0; i < this.rank; i++)
			{
				if (i < this.rank - 1)
				{
					stringBuilder.Append(MessageResources.acr("", 62514));
				}
			}
			stringBuilder.Append(MessageResources.acr("", 58508));
			this.rankSuffix = stringBuilder.ToString();
		}
		return this.rankSuffix;
	}

	private string rankSuffix;

	private int rank;
}
