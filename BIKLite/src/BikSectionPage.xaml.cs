using System;
using System.Linq.Expressions;

using Xamarin.Forms;

namespace BIKLite
{	
	public partial class BikSectionPage : ContentPage
	{
		/// <summary>
		/// Set once in the constructor; its children feed the list.
		/// </summary>
		public BikSection Section;
		int lastComplianceResult = 0;

		public BikSectionPage(BikSection sec)
		{
			InitializeComponent ();

			Section = sec;
			Title = Section.FullKey;

			lv.ItemsSource = Section.children;

			SectionTitle.Text = Section.title;
		}

		/// <summary>
		/// The list stays disabled while the check runs, so a second tap cannot start another check
		/// on this page.
		/// </summary>
		async void OnListItemTapped(object sender, EventArgs e)
		{
			BikSubSection subsection = (BikSubSection)lv.SelectedItem;

			// disable interaction with the list
			lv.IsEnabled = false;

			// show alert
			alertView.IsVisible = true;

			// start the check
			lastComplianceResult = await alertView.CheckCompliance(subsection.FullKey,subsection.title);

			// check separately the case when overlay is cancelled,
			//  This is the only case when the overlay should stay open
			if(lastComplianceResult == 0) {
				alertView.IsVisible = false;

				// reenable interaction with the list
				lv.IsEnabled = true;

				// show next page
				if (lv.SelectedItem != null)
					await Navigation.PushAsync(new BikSubSectionPage((BikSubSection)lv.SelectedItem));
			}

		}

		/// <summary>
		/// For results 0 and 1 the overlay closes and the selected subsection opens; 2 or more only
		/// closes the overlay and re-enables the list.
		/// </summary>
		async void OnAlertOKEvent(object sender, EventArgs e)
		{
			if (lastComplianceResult < 2) {
				
				alertView.IsVisible = false;
				// reenable interaction with the list
				lv.IsEnabled = true;

				if (lv.SelectedItem != null)
					await Navigation.PushAsync(new BikSubSectionPage((BikSubSection)lv.SelectedItem));

			} else {
				alertView.IsVisible = false;
				lv.IsEnabled = true;
			}
		}
	}
}
