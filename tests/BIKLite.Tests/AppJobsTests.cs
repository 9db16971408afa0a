/*
 * Drives the Android app end to end: each test launches MainActivity through the stub launcher,
 * taps list rows by index, and inspects the pages, the alert overlay, the banner renderer and the
 * JSON table files. Each test instance gets its own temporary tables and device-data folders,
 * which it names to the stubs through environment variables and deletes on Dispose. Parallel runs
 * are off for the assembly because those variables, Application.Current and the static loader
 * slots are process-wide. The version row set up front lets the work-item check pass, and single
 * tests rewrite or break the backend to reach its other outcomes.
 */
using System;
using System.IO;
using System.Linq;

using Android.App;
using Android.Gms.Ads;
using BIKLite;
using BIKLite.Droid;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BIKLite.Tests
{
	// Starts the app as the device does: MainActivity on the Android stand-in, the shipped catalog,
	// the backend stand-in on a folder of the test's own and the device data in another.
	public class AppJobsTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so every test starts with empty folders.
		/// </summary>
		readonly string tables = Directory.CreateTempSubdirectory().FullName;
		readonly string deviceData = Directory.CreateTempSubdirectory().FullName;

		public AppJobsTests()
		{
			Environment.SetEnvironmentVariable("MOBILE_SERVICE_TABLES", tables);
			Environment.SetEnvironmentVariable("ANDROID_DEVICE_DATA", deviceData);
			// One version row with id 1.0 and action 0; with it, tapping a work item opens that
			// item with no alert, which OpeningAWorkItemShowsItsCosts relies on.
			SetVersionRow("1.0", 0);
		}

		public void Dispose()
		{
			Directory.Delete(tables, true);
			Directory.Delete(deviceData, true);
		}

		void SetVersionRow(string id, int action)
		{
			// Rewrites the whole table, so the file holds exactly this one row.
			File.WriteAllText(Path.Combine(tables, "BIKLiteVersionAction.json"),
				new JArray(new JObject { ["id"] = id, ["action"] = action, ["message"] = "Versija novecojusi" }).ToString());
		}

		JArray Rows(string table) => JArray.Parse(File.ReadAllText(Path.Combine(tables, table + ".json")));

		/// <summary>
		/// Each call builds a fresh activity and App, and Application.Current then refers to the
		/// newest one.
		/// </summary>
		static App Launch()
		{
			Launcher.Launch(typeof(MainActivity).Assembly);
			return (App)Xamarin.Forms.Application.Current;
		}

		static Page Current(App app) => ((NavigationPage)app.MainPage).CurrentPage;

		static ListView List(Page page) => page.FindByName<ListView>("lv");

		/// <summary>
		/// The row is zero-based; the page returned is whatever is on top after the tap, which is
		/// the same page when the app refused to navigate.
		/// </summary>
		static Page Tap(App app, int row)
		{
			List(Current(app)).NotifyRowTapped(row, null);
			return Current(app);
		}

		static BikAlertOverlayView Alert(Page page) => page.FindByName<BikAlertOverlayView>("alertView");

		[Fact]
		public void StartListsSectionsOfTheFixedCatalog()
		{
			App app = Launch();

			Assert.IsType<BIKLitePage>(Current(app));
			Assert.Equal(new[] { "01", "02" }, List(Current(app)).ItemsSource.Cast<BikNode>().Select(n => n.FullKey));
			var wi = (BikWI)app.Catalog.children[1].children[0].children[0];
			Assert.Equal("02", wi.section);
			Assert.Equal("01001", wi.key);
			// The labour price must equal 2.98 scaled by the two factors that CatalogRulesTests
			// calls euroVat, compared to 9 decimal places.
			Assert.Equal(2.98 * 1.4228718106328364 * 1.21, wi.labour.price, 9);
		}

		[Fact]
		public void OpeningASectionPushesItsPageAndLogsTheUse()
		{
			App app = Launch();

			var page = (BikSectionPage)Tap(app, 0);

			Assert.Equal("01", page.Title);
			Assert.Equal("Zemes darbi", page.FindByName<Label>("SectionTitle").Text);
			Assert.Equal(2, List(page).ItemsSource.Cast<BikSubSection>().Count());
			JToken usage = Rows("BIKLiteUsageEntry").Single();
			Assert.Equal("01", (string)usage["BIKNodeId"]);
			// The usage row carries the device id that the app keeps in Application.Properties.
			Assert.Equal(app.Properties["BIKLiteDeviceID"], (string)usage["BIKDeviceId"]);
		}

		[Fact]
		public void OpeningASubsectionListsWorkItemsAndLoadsTheBanner()
		{
			App app = Launch();
			Tap(app, 0);

			var page = (BikSubSectionPage)Tap(app, 0);

			Assert.Equal("01-01000", page.Title);
			Assert.Equal(new[] { "01-01001", "01-01002" }, List(page).ItemsSource.Cast<BikWI>().Select(n => n.FullKey));
			// The banner has a renderer because LoadApplication hooks NavigationPage.Pushed and
			// creates renderers for each pushed page.
			var banner = ((Grid)page.Content).Children.OfType<AdMobControl>().Single();
			var renderer = Assert.IsType<AdMobRenderer>(Platform.GetRenderer(banner));
			Assert.Same(AdSize.Banner, renderer.Control.AdSize);
			Assert.StartsWith("ca-app-pub-", renderer.Control.AdUnitId);
			// The stub AdView names its ad unit in ToString only after LoadAd, so this proves that
			// the renderer loaded an ad.
			Assert.Contains(renderer.Control.AdUnitId, renderer.Control.ToString());
		}

		[Fact]
		public void OpeningAWorkItemShowsItsCosts()
		{
			App app = Launch();
			Tap(app, 1);
			Page subsection = Tap(app, 0);

			var page = (BIKWorkItemPage)Tap(app, 0);

			// There are four pages: the section list, section 02, its first subsection and the
			// work item.
			Assert.Equal(4, page.Navigation.NavigationStack.Count);
			Assert.False(Alert(subsection).IsVisible);
			Assert.True(List(subsection).IsEnabled);

			double euroVat = 1.4228718106328364 * 1.21;
			// Worked numbers: labour is 0.5 × 2.98 × euroVat ≈ 2.57, material is 3.38 with its two
			// extra factors ≈ 6.69, and overhead is 0.03 × 1.49 × euroVat ≈ 0.08, so the label
			// reads Kopā: 9.33.
			double total = 0.5 * 2.98 * euroVat + 3.38 * euroVat * 1.0256880733944953 * 1.12 + 0.03 * 1.49 * euroVat;
			Assert.Equal("02-01001", page.Title);
			Assert.Equal("Mērvienība: m2", page.FindByName<Label>("UnitOfMeasureLabel").Text);
			Assert.EndsWith("izmaksas " + (0.5 * 2.98 * euroVat).ToString("0.00"), page.FindByName<Label>("LabourLabel").Text);
			Assert.Equal("Kopā: " + total.ToString("0.00"), page.FindByName<Label>("TotalCostLabel").Text);
		}

		[Theory]
		[InlineData("action 1", "Lūdzu atjauniniet lietotni!", true)]
		[InlineData("action 2", "Nepieciešama lietotnes atjaunošana vai zudis pieslēgums Internet!", false)]
		[InlineData("no row", "Nepieciešama lietotnes atjaunošana vai zudis pieslēgums Internet!", false)]
		[InlineData("offline", "Nepieciešama lietotnes atjaunošana vai zudis pieslēgums Internet!", false)]
		[InlineData("usage refused", "Neizdevās pārbaudīt datus no servera", false)]
		public void TheCheckWarnsOrStopsAWorkItem(string backend, string title, bool okOpens)
		{
			App app = Launch();
			Tap(app, 0);
			Page page = Tap(app, 0);
			// The backend is changed only after the subsection page is open, so the work-item tap
			// is what meets it; a version row with another id behaves like action 2.
			if (backend == "action 1") SetVersionRow("1.0", 1);
			if (backend == "action 2") SetVersionRow("1.0", 2);
			if (backend == "no row") SetVersionRow("0.9", 0);
			// With the variable unset, every stub table call throws HttpRequestException.
			if (backend == "offline") Environment.SetEnvironmentVariable("MOBILE_SERVICE_TABLES", null);
			if (backend == "usage refused") {
				// A folder takes the table file's name: File.Exists is false for it, so reads see
				// an empty table, but writing the usage row there throws, so only that insert
				// fails.
				File.Delete(Path.Combine(tables, "BIKLiteUsageEntry.json"));
				Directory.CreateDirectory(Path.Combine(tables, "BIKLiteUsageEntry.json"));
			}

			// In every case the tap stays on the subsection page, shows the alert and disables the
			// list.
			Assert.Same(page, Tap(app, 0));
			BikAlertOverlayView alert = Alert(page);
			Assert.True(alert.IsVisible);
			Assert.False(List(page).IsEnabled);
			Assert.Equal(title, alert.FindByName<Label>("activityTitle").Text);
			if (okOpens)
				Assert.Equal("Versija novecojusi", alert.FindByName<Label>("activityMessage").Text);

			((IButtonController)alert.FindByName<Button>("activityOKButton")).SendClicked();

			// Only action 1 lets OK go on to the work item; in every case OK hides the alert and
			// re-enables the list.
			Assert.Equal(okOpens, Current(app) is BIKWorkItemPage);
			Assert.False(alert.IsVisible);
			Assert.True(List(page).IsEnabled);
		}

		[Fact]
		public void TheDeviceIdIsMadeOnceAndKept()
		{
			App first = Launch();
			Tap(first, 0);
			var id = (string)first.Properties["BIKLiteDeviceID"];

			// The second launch reads the id back from the device data folder, so no new device
			// row is written and both usage rows carry the same id.
			App second = Launch();
			Tap(second, 0);

			Assert.Equal(id, (string)Rows("BIKDevice").Single()["id"]);
			Assert.All(Rows("BIKLiteUsageEntry"), usage => Assert.Equal(id, (string)usage["BIKDeviceId"]));
			Assert.Equal(2, Rows("BIKLiteUsageEntry").Count);
		}
	}
}
