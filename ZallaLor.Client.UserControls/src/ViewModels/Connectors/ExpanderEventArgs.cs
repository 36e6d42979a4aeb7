/*
 * Tells a listener which expander, conditions or settings, was expanded or collapsed; both values
 * are fixed by the constructor and never change afterwards.
 */
using System;

namespace ZallaLor.Client.UserControls.ViewModels.Connectors
{
	public class ExpanderEventArgs : EventArgs
	{
		public enum Action
		{
			Expand,
			Collapse
		}

		public enum ExpanderType
		{
			Conditions,
			Settings
		}

		public ExpanderEventArgs.ExpanderType Type { get; private set; }

		public ExpanderEventArgs.Action ExpanderAction { get; private set; }

		public ExpanderEventArgs(ExpanderEventArgs.ExpanderType type, ExpanderEventArgs.Action expanderAction)
		{
			Type = (type);
			ExpanderAction = (expanderAction);
		}
	}
}
