using Xamarin.Forms;

namespace BIKLite
{
	//
	//	BIKWorkItemPage shows the costs of one BIK work item: labour, material and overhead,
	//	each as count × price, and their total.
	//
	public partial class BIKWorkItemPage : ContentPage
	{
		public BikWI WorkItem { get; set; }

		public BIKWorkItemPage(BikWI wi)
		{
			WorkItem = wi;
			InitializeComponent();

			this.Title = WorkItem.FullKey;
			WorkItemTitleLabel.Text = WorkItem.title;
			UnitOfMeasureLabel.Text = "Mērvienība: " + WorkItem.unitOfMeasure;
			LabourLabel.Text = componentText("Darbs", WorkItem.labour);
			MaterialLabel.Text = componentText("Materiāli", WorkItem.material);
			OverheadLabel.Text = componentText("Virsizdevumi", WorkItem.overhead);
			TotalCostLabel.Text = "Kopā: " + WorkItem.getTotalCost().ToString("0.00");
		}

		static string componentText(string name, BIKWIComponent component)
		{
			return name + ": daudzums " + component.count + ", cena " + component.price.ToString("0.00") +
				", izmaksas " + component.getCost().ToString("0.00");
		}
	}
}
