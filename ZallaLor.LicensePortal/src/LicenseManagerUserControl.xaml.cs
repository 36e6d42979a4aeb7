/*
 * Loads a WPF user control from its XAML resource, shows it busy, and binds it to a view model
 * built for the owner window. Loading the markup calls Connect, which stores the busy indicator.
 */
using System;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Markup;

using Telerik.Windows.Controls;

namespace ZallaLor.LicensePortal
{
	public class LicenseManagerUserControl : global::System.Windows.Controls.UserControl, IComponentConnector
	{

		[global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal global::Telerik.Windows.Controls.RadBusyIndicator BusyIndicator;

		/// <summary>
		/// Set on first load so later InitializeComponent calls return early.
		/// </summary>
		private bool _contentLoaded;

		public LicenseManagerUserControl(global::System.Windows.Window owner)
		{
			this.InitializeComponent();
			// Must follow InitializeComponent, since BusyIndicator is null until Connect assigns
			// it.
			this.BusyIndicator.IsBusy = true;
			this.DataContext = new LicenseManagerUserControlViewModel(owner);
		}

		[global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this._contentLoaded)
			{
				return;
			}
			this._contentLoaded = true;
			global::System.Uri uri = new global::System.Uri("/ZallaLor.LicensePortal;component/architecture/licensemanageruserco" +
									"ntrol.xaml", UriKind.Relative);
			global::System.Windows.Application.LoadComponent(this, uri);
		}

		[global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			if (connectionId == 1)
			{
				this.BusyIndicator = (global::Telerik.Windows.Controls.RadBusyIndicator)target;
				return;
			}
			// Any other connection id marks the content as loaded.
			this._contentLoaded = true;
		}
	}
}
