/*
 * Loads the catalog once in the constructor and shows it in a navigation stack rooted at
 * BIKLitePage. Xamarin.Forms calls OnStart after construction, so Catalog is already set when
 * fixAfterDeserialize runs on it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BIKLite
{
    public partial class App : Application
	{
        public App()
        {
            InitializeComponent();
            Catalog = BIKLiteDataLoader.loadBikLite();

            MainPage = new NavigationPage(new BIKLitePage(Catalog));
        }

        public BikCatalog Catalog { get; set; }

        /// <summary>
        /// These selected nodes are app-wide state, and nothing in this class sets them.
        /// </summary>
        public BikNode selectedSection { get; set; }

        public BikNode selectedSubSection { get; set; }

        public BikNode selectedWorkItem { get; set; }

        protected override void OnStart()
        {
            Catalog.fixAfterDeserialize();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
