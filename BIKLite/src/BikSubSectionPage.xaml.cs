using System;

using Xamarin.Forms;

namespace BIKLite
{
	//
	//	BikSubSectionPage shows work items related to a specific BiK subsection
	//
	//	In BIK, compliance guideance is provided at the subsection level. For example,
	// in section 4 (Waste, Effluents and Emissions), there subsection 4.3 Sewage Disposal.
	// where there are several guidance items that address sewage and when its correctly
	// disposed of.
	//
	// Since the compliance guidance is provided at the section level, but the alert
	// is at the work item level, the lastComplianceResult is kept in a field
	// so that when the user taps on a work item list view:
	//
	//		1. the list is disabled and the compliance alert view is shown,
	//		2. the result of the compliance check is stored,
	//		3. depending on the result, the work item page is pushed.
	//
	// Variables:
	//
	//		public BikSubSection SubSection { get; set; } the bik specific hierchical information
	//		private int lastComplianceResult
	//				0 = Compliant
	//				1 = Caution
	//				2 = Not Compliant
	//
	// Algorithm:
	//
	//  		User Taps on a work item:
	//			a. Present the alert view,
	//				stop accepting user input for the list
	//			b. await the CheckCompliance method of the alert view
	//					Does not block the UI thread
	//			c. lastComplianceResult is stored
	//			d. On 0 the alert view is hidden, the list is enabled again and the
	//				work item page is pushed; otherwise the alert view waits for its OK

	public partial class BikSubSectionPage : ContentPage
	{
		public BikSubSection SubSection { get; set; }

		private int lastComplianceResult;

		async void OnListItemTapped (object sender, EventArgs e)
		{
			// The cast throws if the selected item is not a BikWI, and workItem is null when
			// nothing is selected, which makes the FullKey access below throw.
			var workItem = (BikWI)lv.SelectedItem;

			//UI: Change Views.
			lv.IsEnabled = false;
			alertView.IsVisible = true;

			//1. Call the alert view
			//2. Wait until is completes
			lastComplianceResult = await alertView.CheckCompliance (workItem.FullKey, workItem.title);

			// Only 0 navigates at once; any nonzero result leaves the alert up for the user,
			// and its OK decides.
			if (lastComplianceResult == 0) {
				// User is Compliant. Unblock the UI and allow them to view the content.
				alertView.IsVisible = false;
				lv.IsEnabled = true;
				if (lv.SelectedItem != null) {
					// The selection is read again after the await, because it can change or clear
					// while the check runs; a null selection skips navigation.
					await Navigation.PushAsync (new BIKWorkItemPage ((BikWI)lv.SelectedItem));
				}
			}
		}

		/// <summary>
		/// Handles the alert's OK. Only a stored result below 2 navigates; every path hides
		/// the alert and re-enables the list before any push.
		/// </summary>
		async void OnAlertOKEvent (object sender, EventArgs e)
		{
			//recheck that this method should actually fire. Only if the user has made a selection.
			if (lastComplianceResult < 2) {
				// User is Compliant or Caution. Allow them to view the content.
				alertView.IsVisible = false;
				lv.IsEnabled = true;
				if (lv.SelectedItem != null) {
					await Navigation.PushAsync (new BIKWorkItemPage ((BikWI)lv.SelectedItem));
				}
			} else {
				//NOT Compliant, do nothing, hide the view and unblock the UI
				alertView.IsVisible = false;
				lv.IsEnabled = true;
			}
		}


		/// <summary>
		/// SubSection is assigned before InitializeComponent and must not be null, because its
		/// FullKey, children and title are read right after.
		/// </summary>
		public BikSubSectionPage(BikSubSection sec)
		{
			SubSection = sec;
			InitializeComponent();

			//
			// Initialize Components
			//
			this.Title = SubSection.FullKey;
			// Each child is cast to BikWI when tapped, so children must hold BikWI items.
			lv.ItemsSource = SubSection.children;
			SubSectionTitleLabel.Text = SubSection.title;
		}
	}

	public class AdMobControl : ContentView 
	{
		public AdMobControl() {}
	}
}
