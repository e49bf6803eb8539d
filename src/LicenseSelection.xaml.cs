/*
 * Lets the user pick licenses: one role from a chain of radio buttons, plus option check boxes,
 * and an All choice that forces every shown option on. The constructor gathers the role and option
 * buttons into m_buttons once. PossibleSelections then decides which of them are shown, and
 * Selections reads or applies the checked set as tag strings. Both directions pass names through
 * AutoExpand, so a role also implies every shown role after it in the chain. User clicks reset or
 * lock the options and raise SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Brimerel.Exactive.Licensing.Ui
{
	/// <summary>
	/// Interaction logic for LicenseSelection.xaml
	/// </summary>
	public partial class LicenseSelection : UserControl
	{
		public LicenseSelection()
		{
			// InitializeComponent must run first, since it assigns the named controls that
			// FindButtons compares against and collects.
			InitializeComponent();
			FindButtons(this);
		}

		/// <summary>
		/// Filled once by the constructor and not changed afterwards. Every loop over roles and
		/// options walks this list, so visibility and selection only reach buttons collected here.
		/// </summary>
		private List<ToggleButton> m_buttons = new List<ToggleButton>();

		/// <summary>
		/// Collects every role and option button in the logical tree except All, whose visibility
		/// is set on its own. None is kept so that PossibleSelections can hide it. Recursion stops
		/// at buttons, so nested content inside a button is not searched.
		/// </summary>
		private void FindButtons(FrameworkElement fe)
		{
			foreach (var child in LogicalTreeHelper.GetChildren(fe))
			{
				var f = child as FrameworkElement;
				var rb = child as RadioButton;
				var cb = child as CheckBox;
				if (rb != null || cb != null)
				{
					// RadioButtonAll is compared by reference; a CheckBox leaves rb null, which
					// never equals the All button, so every check box is kept.
					if (rb != RadioButtonAll)
					{
						m_buttons.Add(child as ToggleButton);
					}
				}
				else if (f != null)
				{
					FindButtons(f);
				}
			}
		}


		/// <summary>
		/// Adds implied roles to names in place along the chain Developer, Factory, Support,
		/// Service, Leveraged. Each step fires only when the next button IsVisible, so a hidden
		/// link stops the chain. The steps run in this order so one call carries a name down the
		/// whole chain. Example: {Developer} with all shown gives all five tags; with Support
		/// hidden it gives Developer and Factory only.
		/// </summary>
		private void AutoExpand(HashSet<string> names)
		{
			if (names.Contains(RadioButtonDeveloper.Tag.ToString()) &&
				RadioButtonFactory.IsVisible)
			{
				names.Add(RadioButtonFactory.Tag.ToString());
			}
			if (names.Contains(RadioButtonFactory.Tag.ToString()) &&
				RadioButtonSupport.IsVisible)
			{
				names.Add(RadioButtonSupport.Tag.ToString());
			}
			if (names.Contains(RadioButtonSupport.Tag.ToString()) &&
				RadioButtonService.IsVisible)
			{
				names.Add(RadioButtonService.Tag.ToString());
			}
			if (names.Contains(RadioButtonService.Tag.ToString()) &&
				RadioButtonLeveraged.IsVisible)
			{
				names.Add(RadioButtonLeveraged.Tag.ToString());
			}
		}

		/// <summary>
		/// Shows every role radio button and hides the four reserved check boxes. RadioButtonAll is
		/// not in m_buttons, so its visibility is left as it was, and the other check boxes keep
		/// their current visibility.
		/// </summary>
		private void SetUnrestrictedSelections()
		{
			CheckBoxReserved1.Visibility = Visibility.Collapsed;
			CheckBoxReserved2.Visibility = Visibility.Collapsed;
			CheckBoxReserved3.Visibility = Visibility.Collapsed;
			CheckBoxReserved4.Visibility = Visibility.Collapsed;

			foreach (var p in m_buttons.Where(n => n is RadioButton))
			{
				p.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Write-only. Null means no restriction and relabels None. A single "All" means no
		/// restriction but hides the All choice. Any other array shows just the named buttons.
		/// </summary>
		public string[] PossibleSelections
		{
			set
			{
				if (value == null)
				{
					RadioButtonNone.Content = "No role license";
					RadioButtonNone.ToolTip = "No role license will be granted to the authority.";
					SetUnrestrictedSelections();
					return;
				}
				if (value.Length == 1 &&
					value[0] == "All")
				{
					RadioButtonAll.Visibility =
						Visibility.Collapsed;
					SetUnrestrictedSelections();
					return;
				}

				// Duplicates in the input collapse here, and AutoExpand adds the visible roles
				// after any allowed role in the chain.
				var names = new HashSet<string>(value);
				AutoExpand(names);

				var buttons = new List<ToggleButton>();
				var newNames = new List<string>();
				foreach (var name in names)
				{
					if (buttons.Exists(n => n.Tag.ToString() == name)) { continue; }
					// Names are matched to buttons by Tag text; a name with no button becomes a
					// new option for a reserved check box.
					var button = m_buttons.Find(n => n.Tag != null && n.Tag.ToString() == name);
					if (button != null)
						buttons.Add(button);
					else
						newNames.Add(name);
				}

				// Any allowed role also shows None so a role can be cleared. If only options are
				// allowed, None is collapsed by the loop below.
				if (buttons.Exists(n => n is RadioButton)) { buttons.Add(RadioButtonNone); }

				// Only four reserved check boxes exist, so unmatched names past the fourth are not
				// shown. Each reserved box takes the name as both Tag and label, so Selections
				// returns it unchanged.
				if (newNames.Count > 0)
				{
					CheckBoxReserved1.Tag = newNames[0];
					CheckBoxReserved1.Content = newNames[0];
					buttons.Add(CheckBoxReserved1);
				}
				if (newNames.Count > 1)
				{
					CheckBoxReserved2.Tag = newNames[1];
					CheckBoxReserved2.Content = newNames[1];
					buttons.Add(CheckBoxReserved2);
				}
				if (newNames.Count > 2)
				{
					CheckBoxReserved3.Tag = newNames[2];
					CheckBoxReserved3.Content = newNames[2];
					buttons.Add(CheckBoxReserved3);
				}
				if (newNames.Count > 3)
				{
					CheckBoxReserved4.Tag = newNames[3];
					CheckBoxReserved4.Content = newNames[3];
					buttons.Add(CheckBoxReserved4);
				}

				// Every collected button not picked above is collapsed, including unused reserved
				// boxes and buttons shown by an earlier call.
				foreach (var b in m_buttons)
				{
					if (buttons.Contains(b)) { b.Visibility = Visibility.Visible; }
					else { b.Visibility = Visibility.Collapsed; }
				}

				// All is hidden whenever a restricted list is given.
				RadioButtonAll.Visibility =
					Visibility.Collapsed;
			}
		}

		public string[] Selections
		{
			get
			{
				// A checked, visible All short-circuits to the single name "All", ignoring the
				// individual boxes.
				if (RadioButtonAll.IsVisible &&
					RadioButtonAll.IsChecked == true)
				{
					return new string[] { "All" };
				}
				// Only visible, checked buttons with a Tag count, so choices hidden by
				// PossibleSelections drop out even if still checked. The result is expanded like
				// the input to PossibleSelections. For example, a checked Factory also returns
				// Support, Service and Leveraged when they are visible. The array order follows
				// the set and is not fixed.
				var familyNames = new HashSet<string>();
				foreach (var child in m_buttons)
				{
					if (child.IsVisible &&
						child.IsChecked == true &&
						child.Tag != null)
					{
						familyNames.Add(child.Tag.ToString());
					}
				}

				AutoExpand(familyNames);

				return familyNames.ToArray();
			}
			set
			{
				// Null is treated as an empty selection, which ends with None checked if None is
				// visible.
				if (value == null) { value = new string[0]; }
				// "All" is honoured only while the All button is visible; otherwise it is handled
				// as an ordinary name. This path locks the options directly and raises no
				// SelectionChanged.
				if (RadioButtonAll.IsVisible &&
					value.Length == 1 &&
					value[0] == "All")
				{
					RadioButtonAll.IsChecked = true;
					RadioButtonAll_Click();
					return;
				}

				var familyNames = new HashSet<string>(value);
				AutoExpand(familyNames);
				// Null and empty names are dropped before matching against tags.
				familyNames.Remove(null);
				familyNames.Remove("");
				ToggleButton clicked = RadioButtonNone;
				// Roles are scanned from Leveraged back to Developer, so the last visible match,
				// the earliest role in the chain, wins. Example: {Service} expands to Service and
				// Leveraged; Leveraged matches first, then Service replaces it, so Service is
				// checked. Matched role names are removed, so the set afterwards holds only option
				// names.
				foreach (var button in new RadioButton[] {
					RadioButtonLeveraged,
					RadioButtonService,
					RadioButtonSupport,
					RadioButtonFactory,
					RadioButtonDeveloper})
				{
					if (button.Tag != null &&
						familyNames.Contains(button.Tag.ToString()))
					{
						familyNames.Remove(button.Tag.ToString());
						clicked = button.Visibility == Visibility.Visible ? button : clicked;
					}
				}
				// If no visible role matched, None is checked when it is visible. When None is
				// hidden too, no radio button is changed.
				if (clicked.Visibility == Visibility.Visible)
					clicked.IsChecked = true;


				// Clears and re-enables every visible option first, undoing any lock left by All,
				// so only the options named in value end up checked.
				FeatureEnable();

				//Options
				foreach (var check in m_buttons.Where(n => n is CheckBox))
				{
					// Reserved boxes take part here too, since they are check boxes in m_buttons
					// and carry the names given to PossibleSelections.
					if (check.Tag != null &&
						check.Visibility == Visibility.Visible &&
						familyNames.Contains(check.Tag.ToString()))
					{
						check.IsChecked = true;
					}
				}
			}
		}


		public event EventHandler SelectionChanged;

		/// <summary>
		/// Raises SelectionChanged with this control as sender; nothing happens when no handler is
		/// attached.
		/// </summary>
		protected virtual void OnSelectionChanged(EventArgs e)
		{
			if (SelectionChanged != null)
			{
				SelectionChanged(this, e);
			}
		}

		protected void OnSelectionChanged()
		{
			OnSelectionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Unchecks and enables every visible option check box; hidden ones keep their state.
		/// Called by each role click and by the Selections setter, so choosing a role always starts
		/// with no options.
		/// </summary>
		private void FeatureEnable()
		{
			if (CheckBoxApi.Visibility == Visibility.Visible)
			{
				CheckBoxApi.IsChecked = false; CheckBoxApi.IsEnabled = true;
			}
			if (CheckBoxEnhancedResolution.Visibility == Visibility.Visible)
			{
				CheckBoxEnhancedResolution.IsChecked = false; CheckBoxEnhancedResolution.IsEnabled = true;
			}
			if (CheckBoxProteinMode.Visibility == Visibility.Visible)
			{
				CheckBoxProteinMode.IsChecked = false; CheckBoxProteinMode.IsEnabled = true;
			}
			if (CheckBoxXmlMode.Visibility == Visibility.Visible)
			{
				CheckBoxXmlMode.IsChecked = false; CheckBoxXmlMode.IsEnabled = true;
			}
			if (CheckBoxVariableDia.Visibility == Visibility.Visible)
			{
				CheckBoxVariableDia.IsChecked = false; CheckBoxVariableDia.IsEnabled = true;
			}
			if (CheckBoxIncreasedResolution.Visibility == Visibility.Visible)
			{
				CheckBoxIncreasedResolution.IsChecked = false; CheckBoxIncreasedResolution.IsEnabled = true;
			}
			if (CheckBoxLongListSupport.Visibility == Visibility.Visible)
			{
				CheckBoxLongListSupport.IsChecked = false; CheckBoxLongListSupport.IsEnabled = true;
			}
			if (CheckBoxHighMassRange.Visibility == Visibility.Visible)
			{
				CheckBoxHighMassRange.IsChecked = false; CheckBoxHighMassRange.IsEnabled = true;
			}
			if (CheckBoxLabileCompounds.Visibility == Visibility.Visible)
			{
				CheckBoxLabileCompounds.IsChecked = false; CheckBoxLabileCompounds.IsEnabled = true;
			}
			if (CheckBoxLifdi.Visibility == Visibility.Visible)
			{
				CheckBoxLifdi.IsChecked = false; CheckBoxLifdi.IsEnabled = true;
			}
			if (CheckBoxOwlstone.Visibility == Visibility.Visible)
			{
				CheckBoxOwlstone.IsChecked = false; CheckBoxOwlstone.IsEnabled = true;
			}
			if (CheckBoxExcellims.Visibility == Visibility.Visible)
			{
				CheckBoxExcellims.IsChecked = false; CheckBoxExcellims.IsEnabled = true;
			}
			if (CheckBoxCustomPrivilege.Visibility == Visibility.Visible)
			{
				CheckBoxCustomPrivilege.IsChecked = false; CheckBoxCustomPrivilege.IsEnabled = true;
			}
			if (CheckBoxCustomResearch.Visibility == Visibility.Visible)
			{
				CheckBoxCustomResearch.IsChecked = false; CheckBoxCustomResearch.IsEnabled = true;
			}
			if (CheckBoxReserved1.Visibility == Visibility.Visible)
			{
				CheckBoxReserved1.IsChecked = false; CheckBoxReserved1.IsEnabled = true;
			}
			if (CheckBoxReserved2.Visibility == Visibility.Visible)
			{
				CheckBoxReserved2.IsChecked = false; CheckBoxReserved2.IsEnabled = true;
			}
			if (CheckBoxReserved3.Visibility == Visibility.Visible)
			{
				CheckBoxReserved3.IsChecked = false; CheckBoxReserved3.IsEnabled = true;
			}
			if (CheckBoxReserved4.Visibility == Visibility.Visible)
			{
				CheckBoxReserved4.IsChecked = false; CheckBoxReserved4.IsEnabled = true;
			}
		}

		/// <summary>
		/// Each role click handler here and below clears the options, then notifies listeners; they
		/// differ only by the button they serve.
		/// </summary>
		private void RadioButtonNone_Click(object sender, RoutedEventArgs e)
		{
			FeatureEnable();
			OnSelectionChanged();
		}

		private void RadioButtonLeveraged_Click(object sender, RoutedEventArgs e)
		{
			FeatureEnable();
			OnSelectionChanged();
		}

		private void RadioButtonService_Click(object sender, RoutedEventArgs e)
		{
			FeatureEnable();
			OnSelectionChanged();
		}

		private void RadioButtonSupport_Click(object sender, RoutedEventArgs e)
		{
			FeatureEnable();
			OnSelectionChanged();
		}

		private void RadioButtonFactory_Click(object sender, RoutedEventArgs e)
		{
			FeatureEnable();
			OnSelectionChanged();
		}

		private void RadioButtonDeveloper_Click(object sender, RoutedEventArgs e)
		{
			FeatureEnable();
			OnSelectionChanged();
		}

		/// <summary>
		/// Checks and disables every visible option so none can be turned off while All is chosen.
		/// A later role click undoes this through FeatureEnable.
		/// </summary>
		private void RadioButtonAll_Click()
		{
			if (CheckBoxApi.Visibility == Visibility.Visible)
			{
				CheckBoxApi.IsChecked = true; CheckBoxApi.IsEnabled = false;
			}
			if (CheckBoxEnhancedResolution.Visibility == Visibility.Visible)
			{
				CheckBoxEnhancedResolution.IsChecked = true; CheckBoxEnhancedResolution.IsEnabled = false;
			}
			if (CheckBoxProteinMode.Visibility == Visibility.Visible)
			{
				CheckBoxProteinMode.IsChecked = true; CheckBoxProteinMode.IsEnabled = false;
			}
			if (CheckBoxXmlMode.Visibility == Visibility.Visible)
			{
				CheckBoxXmlMode.IsChecked = true; CheckBoxXmlMode.IsEnabled = false;
			}
			if (CheckBoxVariableDia.Visibility == Visibility.Visible)
			{
				CheckBoxVariableDia.IsChecked = true; CheckBoxVariableDia.IsEnabled = false;
			}
			if (CheckBoxIncreasedResolution.Visibility == Visibility.Visible)
			{
				CheckBoxIncreasedResolution.IsChecked = true; CheckBoxIncreasedResolution.IsEnabled = false;
			}
			if (CheckBoxLongListSupport.Visibility == Visibility.Visible)
			{
				CheckBoxLongListSupport.IsChecked = true; CheckBoxLongListSupport.IsEnabled = false;
			}
			if (CheckBoxHighMassRange.Visibility == Visibility.Visible)
			{
				CheckBoxHighMassRange.IsChecked = true; CheckBoxHighMassRange.IsEnabled = false;
			}
			if (CheckBoxLabileCompounds.Visibility == Visibility.Visible)
			{
				CheckBoxLabileCompounds.IsChecked = true; CheckBoxLabileCompounds.IsEnabled = false;
			}
			if (CheckBoxLifdi.Visibility == Visibility.Visible)
			{
				CheckBoxLifdi.IsChecked = true; CheckBoxLifdi.IsEnabled = false;
			}
			if (CheckBoxOwlstone.Visibility == Visibility.Visible)
			{
				CheckBoxOwlstone.IsChecked = true; CheckBoxOwlstone.IsEnabled = false;
			}
			if (CheckBoxExcellims.Visibility == Visibility.Visible)
			{
				CheckBoxExcellims.IsChecked = true; CheckBoxExcellims.IsEnabled = false;
			}
			if (CheckBoxCustomPrivilege.Visibility == Visibility.Visible)
			{
				CheckBoxCustomPrivilege.IsChecked = true; CheckBoxCustomPrivilege.IsEnabled = false;
			}
			if (CheckBoxCustomResearch.Visibility == Visibility.Visible)
			{
				CheckBoxCustomResearch.IsChecked = true; CheckBoxCustomResearch.IsEnabled = false;
			}
			if (CheckBoxReserved1.Visibility == Visibility.Visible)
			{
				CheckBoxReserved1.IsChecked = true; CheckBoxReserved1.IsEnabled = false;
			}
			if (CheckBoxReserved2.Visibility == Visibility.Visible)
			{
				CheckBoxReserved2.IsChecked = true; CheckBoxReserved2.IsEnabled = false;
			}
			if (CheckBoxReserved3.Visibility == Visibility.Visible)
			{
				CheckBoxReserved3.IsChecked = true; CheckBoxReserved3.IsEnabled = false;
			}
			if (CheckBoxReserved4.Visibility == Visibility.Visible)
			{
				CheckBoxReserved4.IsChecked = true; CheckBoxReserved4.IsEnabled = false;
			}
		}

		/// <summary>
		/// A user click on All locks the options, then notifies listeners.
		/// </summary>
		private void RadioButtonAll_Click(object sender, RoutedEventArgs e)
		{
			RadioButtonAll_Click();
			OnSelectionChanged();
		}

		/// <summary>
		/// Option clicks only notify; reading Selections afterwards gives the new set.
		/// </summary>
		private void Checkbox_Click(object sender, RoutedEventArgs e)
		{
			OnSelectionChanged();
		}
	}
}
