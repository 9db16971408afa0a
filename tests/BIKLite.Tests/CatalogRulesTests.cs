/*
 * Checks catalog model rules without launching the app. It covers how node titles are cut for
 * display, how FullKey and ToString join trimmed parts, how fixAfterDeserialize scales each price,
 * and what the sample catalog stores as overhead. It also checks that loadBikLite returns null
 * when it has no loader or gets broken XML.
 */
using System.IO;
using System.Linq;
using System.Text;

using Xunit;

namespace BIKLite.Tests
{
	public class CatalogRulesTests
	{
		// Spans, and so FormattedFullTitle, want the platform that the app runs on.
		public CatalogRulesTests()
		{
			Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
		}

		/// <summary>
		/// The second span always starts with a space; a long title ends at a whole word with any
		/// trailing comma dropped, as the last case shows, and then gets the three dots.
		/// </summary>
		[Theory]
		[InlineData("Zemes darbi", " Zemes darbi")]
		[InlineData("Koka veidņu izgatavošana, uzstādīšana un izjaukšana", " Koka veidņu izgatavošana, uzstādīšana un...")]
		[InlineData("Grunts rakšana ar ekskavatoru un iekraušana transportā - ar roku", " Grunts rakšana ar ekskavatoru un iekraušana...")]
		[InlineData("Grunts rakšana ar ekskavatoru un tās iekraušanu, transportā", " Grunts rakšana ar ekskavatoru un tās iekraušanu...")]
		public void FormattedFullTitleCutsLongTitles(string title, string shown)
		{
			var node = new BikSubSection { section = "01", key = "01000", title = title };

			var spans = node.FormattedFullTitle.Spans;

			Assert.Equal("01-01000", spans[0].Text);
			Assert.Equal(shown, spans[1].Text);
		}

		[Fact]
		public void FullKeyAndToStringJoinTrimmedParts()
		{
			Assert.Equal("01-01000", new BikSubSection { section = "01 ", key = " 01000" }.FullKey);
			Assert.Equal("01", new BikSection { section = "01" }.FullKey);
			// Without a section, FullKey is null rather than just the key.
			Assert.Null(new BikWI { key = "01001" }.FullKey);
			Assert.Equal("01-01001 Darbs", new BikWI { section = "01", key = "01001", title = "Darbs " }.ToString());
			// A catalog's ToString is fixed, whatever its section.
			Assert.Equal("BIK 2017", new BikCatalog { section = "01" }.ToString());
		}

		[Fact]
		public void WorkItemPricesAreConvertedEachByItsRates()
		{
			// The parent supplies the section that fixAfterDeserialize copies into the work item.
			var wi = new BikWI { parent = new BikSubSection { section = "01" } };
			// Setting every price to 1.0 makes each one come out as its own conversion factor.
			wi.labour.price = wi.material.price = wi.overhead.price = 1.0;

			wi.fixAfterDeserialize();

			double euroVat = 1.4228718106328364 * 1.21;
			Assert.Equal(euroVat, wi.labour.price, 12);
			Assert.Equal(euroVat * 1.0256880733944953 * 1.12, wi.material.price, 12);
			Assert.Equal(euroVat, wi.overhead.price, 12);
			Assert.Equal("01", wi.section);
		}

		[Fact]
		public void CatalogSampleSerializesWithLabourCostAsOverheadPrice()
		{
			var wi = (BikWI)new BikCatalogSample().catalog.children[0].children[0].children.Single();

			// The sample's only work item has an overhead price equal to labour count times price,
			// 0.5 × 2.98.
			Assert.Equal(0.5 * 2.98, wi.overhead.price, 12);
		}

		class XmlText : IPlatformStreamLoader
		{
			/// <summary>
			/// The elements are never closed, so parsing fails.
			/// </summary>
			public Stream GetStreamForFile(string filename) => new MemoryStream(Encoding.UTF8.GetBytes("<BIK><children>"));
		}

		[Fact]
		public void LoadBikLiteGivesNullWithoutLoaderOrOnBrokenXml()
		{
			// This static slot is shared with AppJobsTests; parallel runs are off for the
			// assembly, and each app launch sets the slot again.
			BIKLiteDataLoader.streamLoader = null;
			Assert.Null(BIKLiteDataLoader.loadBikLite());

			BIKLiteDataLoader.streamLoader = new XmlText();
			Assert.Null(BIKLiteDataLoader.loadBikLite());
		}
	}
}
