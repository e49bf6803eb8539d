using System;
using System.Windows;
using Brimerel.Exactive.Licensing.Ui;

namespace Example
{
	/// <summary>
	/// Hosts one LicenseSelection in a window, limits and presets it, and shows each choice in the title.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			var selection = new LicenseSelection();
			var window = new Window { Title = "Licence selection", Content = selection, SizeToContent = SizeToContent.WidthAndHeight };
			// AutoExpand and the Selections getter read IsVisible, which stays false until the control is shown.
			window.Loaded += (sender, e) =>
			{
				// Custom has no box of its own, so it fills a reserved box.
				selection.PossibleSelections = new[] { "Support", "Api", "ProteinMode", "Custom" };
				selection.Selections = new[] { "Service", "Api" };
			};
			selection.SelectionChanged += (sender, e) =>
			{
				window.Title = string.Join(", ", selection.Selections);
			};
			new Application().Run(window);
		}
	}
}
