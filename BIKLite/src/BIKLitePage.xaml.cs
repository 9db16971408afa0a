using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace BIKLite
{
	public partial class BIKLitePage : ContentPage
	{
		/// <summary>
		/// Result of the last compliance check; 0 means the overlay closed itself, below 2 lets the
		/// OK button open the next page.
		/// </summary>
		int lastComplianceResult = 0;

		public BIKLitePage(BikCatalog cat)
		{
			InitializeComponent();
			Catalog = cat;
			lv.ItemsSource = Catalog.children;
		}

		public BikNode Catalog { get; set; }

		async Task showNextLevelPage() {

			await Navigation.PushAsync(new BikSectionPage((BikSection)lv.SelectedItem));

		}

		/// <summary>
		/// The list stays disabled until the check returns, so a second tap cannot start a parallel
		/// check.
		/// </summary>
		async void OnListItemTapped(object sender, EventArgs e)
		{
			BikSection section = (BikSection)lv.SelectedItem;

			// disable interaction with the list
			lv.IsEnabled = false;

			// show alert
			alertView.IsVisible = true;

			// start the check
			lastComplianceResult = await alertView.CheckCompliance(section.FullKey,section.title);

			// check separately the case when overlay is cancelled,
			//  This is the only case when the overlay should stay open
			if(lastComplianceResult == 0) {
				alertView.IsVisible = false;

				// reenable interaction with the list
				lv.IsEnabled = true;

				// show next page
				if (section != null)
					await showNextLevelPage();
			}

		}

		/// <summary>
		/// For results 0 and 1 the overlay closes and the selected section opens; 2 or more only
		/// closes the overlay and re-enables the list.
		/// </summary>
		async void OnAlertOKEvent(object sender, EventArgs e)
		{
			if (lastComplianceResult < 2) {
				
				alertView.IsVisible = false;
				// reenable interaction with the list
				lv.IsEnabled = true;

				if (lv.SelectedItem != null)
					await showNextLevelPage();				
			} else {
				alertView.IsVisible = false;
				lv.IsEnabled = true;			
			}
		}
	}
}
