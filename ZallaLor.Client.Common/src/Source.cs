/*
 * Describes one scanning source: a numeric id, descriptive strings, platform and TWAIN2 flags,
 * enabled and default markers, and an opaque capabilities object. The two flags choose the helper
 * executable for the source. Together with the id, they also decide equality.
 */
using System.Windows;
namespace ZallaLor.Client.Common
{
	public class Source
	{
		public readonly static DependencyProperty CurrentProperty;

		private object _capabilities;

		private int _id;

		private string _name;

		private string _productFamily;

		private string _manufacturer;

		private bool _isX64Platform;

		private bool _isTwain2;

		private bool _isDefault;

		public const string X86Aux = "Saraff.Twain.Aux_x86.exe";

		public const string MsilAux = "Saraff.Twain.Aux_MSIL.exe";

		public object Capabilities
		{
			get
			{
				return _capabilities;
			}
			set
			{
				_capabilities = value;
			}
		}

		public string Visual
		{
			get
			{
				return Name;
			}
		}

		public int Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		/// <summary>
		/// If either flag is set, the MSIL helper is used; only a source that is neither x64 nor
		/// TWAIN2 gets the x86 helper. For example, IsX64Platform false with IsTwain2 true gives
		/// MsilAux.
		/// </summary>
		public string ExecFileName
		{
			get
			{
				if (IsX64Platform || IsTwain2)
				{
					return MsilAux;
				}
				return X86Aux;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public string ProductFamily
		{
			get
			{
				return _productFamily;
			}
			set
			{
				_productFamily = value;
			}
		}

		public string Manufacturer
		{
			get
			{
				return _manufacturer;
			}
			set
			{
				_manufacturer = value;
			}
		}

		public bool IsX64Platform
		{
			get
			{
				return _isX64Platform;
			}
			set
			{
				_isX64Platform = value;
			}
		}

		public bool IsTwain2
		{
			get
			{
				return _isTwain2;
			}
			set
			{
				_isTwain2 = value;
			}
		}

		/// <summary>Whether the source is switched on for scanning; a listed source starts off.</summary>
		public bool IsSourceEnabled { get; set; }

		public bool IsDefault
		{
			get
			{
				return _isDefault;
			}
			set
			{
				_isDefault = value;
			}
		}

		static Source()
		{
			Source.CurrentProperty = DependencyProperty.Register("Current", typeof(Source), typeof(Source), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange));
		}

		/// <summary>
		/// Two sources are equal only when id, platform flag and TWAIN2 flag all match, so id 3 on
		/// x64 and id 3 on x86 are different sources.
		/// </summary>
		public override bool Equals(object obj)
		{
			Source source = obj as Source;
			if (source != null && source.IsX64Platform == IsX64Platform && source.IsTwain2 == IsTwain2)
			{
				return source._id == _id;
			}
			return false;
		}

		/// <summary>
		/// Hashing only the id stays consistent with Equals, because equal sources always share an
		/// id; sources that differ only in their flags simply collide.
		/// </summary>
		public override int GetHashCode()
		{
			return _id.GetHashCode();
		}

		public override string ToString()
		{
			return string.Concat(new string[] { "Сканер: ", (IsTwain2 ? "TWAIN2" : "TWAIN"), " ", (IsX64Platform ? "x64" : "x86"), " ", _productFamily });
		}
	}
}
