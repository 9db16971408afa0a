/*
 * Models a cost catalog as a tree of BikNode objects (root, sections, subsections, work items)
 * that is read from and written to XML and JSON. Parent links are left out of both formats. After
 * loading, fixAfterDeserialize must be called once on the root to restore parents, copy section
 * codes downward, shorten keys and convert work-item prices. BikCatalogSample assembles a small
 * tree in code and serializes it.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Xamarin.Forms;
using System.Xml.Serialization;

namespace BIKLite
{
	/// <summary>
	/// A note attached to a node. Its parent is left out of both formats and is set again by the
	/// owning node's fixAfterDeserialize.
	/// </summary>
	public class BikComment
	{
		[Newtonsoft.Json.JsonIgnore]
		[System.Xml.Serialization.XmlIgnore]
		public BikNode parent { get; set; }
		public string details { get; set; }
		public int sequence { get; set; }

		public BikComment ()
		{
		}
		public BikComment (BikNode parent)
		{
			this.parent = parent;
		}
		public BikComment (BikNode parent, int sequence, string details)
		{
			this.parent = parent;
			this.sequence = sequence;
			this.details = details;
		}
	}

	/// <summary>
	/// The XmlInclude attributes let XmlSerializer write and read the derived node types held in
	/// children, which is typed as List&lt;BikNode&gt;.
	/// </summary>
	[XmlInclude(typeof(BikSection))]
	[XmlInclude(typeof(BikWI))]
	[XmlInclude(typeof(BikSubSection))]
	[XmlInclude(typeof(BikCatalog))]
	public class BikNode
	{
		public BikNodeType nodeType { get; set; }
		public string section { get; set; }
		public string key { get; set; }
		public string title { get; set; }
		public string details  { get; set; }

		[Newtonsoft.Json.JsonIgnore]
		[System.Xml.Serialization.XmlIgnore]
		public BikNode parent { get; set; }
		public List<BikNode> children  { get; set; }
		public List<BikComment> comments { get; set; }

		public BikNode() {
			children = new List<BikNode> ();
			comments = new List<BikComment> ();
		}

		/// <summary>
		/// Builds a bold FullKey followed by a space and the title; each part is skipped when null.
		/// </summary>
		public FormattedString FormattedFullTitle {
			get {
				FormattedString fs = new FormattedString ();
				// Titles longer than this are cut at the last space within the first 51 characters,
				// or after 50 characters when there is none, and end with "...".
				int maxTitleLength = 50;
				string shortTitle;

				if (FullKey != null) {
					Span spanFullKey = new Span { 
						Text = FullKey ,
						FontAttributes = FontAttributes.Bold 
					};
					fs.Spans.Add (spanFullKey);
				}
				if (title != null) {
					// trim long title
					if (title.Length > maxTitleLength) {
						// LastIndexOf searches backward from index 50, so the cut falls on the
						// last space at index 0 to 50, and a hyphen or comma just before that
						// space is dropped too. Example: a 70-character title whose last such
						// space is at 44 gives its first 44 characters plus "...".
						int lastSpaceIndex = title.LastIndexOf (" ", maxTitleLength, StringComparison.Ordinal);
						if (lastSpaceIndex < 0)
							lastSpaceIndex = maxTitleLength;
						int lastHypenIndex = title.LastIndexOf ("-", maxTitleLength, StringComparison.Ordinal);
						int lastCommaIndex = title.LastIndexOf (",", maxTitleLength, StringComparison.Ordinal);

						if (lastHypenIndex == lastSpaceIndex - 1 || lastCommaIndex == lastSpaceIndex - 1) {
							shortTitle = title.Substring (0, lastSpaceIndex - 1) + "...";
						} else {
							shortTitle = title.Substring (0, lastSpaceIndex) + "...";
						}
					} else {
						shortTitle = title;
					}

					Span spanTitle = new Span { Text = " " + shortTitle };
					fs.Spans.Add (spanTitle);
				}
				return fs;
			}
		}

		/// <summary>
		/// Section "01" with key "01000" gives "01-01000", and a section alone gives "01". A node
		/// without a section gives null whatever its key.
		/// </summary>
		public string FullKey { 
			get {
				if (section != null) {
					if (key == null)
						return section.Trim ();
					else
						return section.Trim () + "-" + key.Trim ();
				} else
					return null;
			}
		}

		/// <summary>
		/// Only a root with a title skips the section; every other node needs a non-null section,
		/// which is trimmed here.
		/// </summary>
		public override string ToString ()
		{
			if (nodeType == BikNodeType.CatalogRoot && title != null)
				return title.Trim ();
			else {
				string retVal = section.Trim ();
				if (key != null)
					retVal = retVal + "-" + key.Trim ();
				if (title != null)
					retVal = retVal + " " + title.Trim ();
				return retVal;
			}
		}

		/// <summary>
		/// Works top-down. Each child gets its parent link before its own call, and the parent's
		/// section is already set when the child copies it, so subsections and work items inherit
		/// the code of their section. It must run only once per tree, since BikWI multiplies its
		/// prices on every call.
		/// </summary>
		public virtual void fixAfterDeserialize() {
			if (nodeType != BikNodeType.CatalogRoot && nodeType != BikNodeType.Section) {
				section = parent.section;
			}

			// A key longer than five characters keeps the five starting at index 3, so it must
			// then be at least eight long; for example, "12301001" becomes "01001".
			if (key!=null && key.Length > 5) {
				key = key.Substring (3, 5);
			}
			foreach (BikNode n in children) {
				n.parent = this;
				n.fixAfterDeserialize ();
			}
			foreach (BikComment c in comments) {
				c.parent = this;
			}
		}
	}

	/// <summary>
	/// The XML root element is named BIK. A title read from the file replaces the default set in
	/// the constructor.
	/// </summary>
	[XmlRoot("BIK")]
	public class BikCatalog : BikNode {
		public BikCatalog() {
			nodeType = BikNodeType.CatalogRoot;
			title = "BIK 2017";
		}
	}

	public class BikSection : BikNode {
		public BikSection() {
			nodeType = BikNodeType.Section;
		}
	}

	public class BikSubSection : BikNode {
		public BikSubSection() {
			nodeType = BikNodeType.SubSection;
		}
	}

	/// <summary>
	/// Builds two sections, four subsections, one comment and one work item in code, then
	/// serializes the tree to XML and JSON.
	/// </summary>
	public class BikCatalogSample {
		public BikCatalog catalog { get; set; }

		public BikCatalogSample() {

			catalog = new BikCatalog {
				title = "BIK Sample",
			};
			BikSection s1 = new BikSection {
				title = "Section 1  The quick brown fox jumps over the lazy dog. The quick brown fox jumps over the lazy dog",
				section = "01",
				parent = catalog,
				details = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur. Excepteur sint occaecat cupidatat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum."
			};

			BikComment s1c1 = new BikComment {
				sequence = 1,
				details = "cooment details sample.",
				parent = s1
			};
			s1.comments.Add (s1c1);

			BikSection s2 = new BikSection {
				title = "Section 2 The quick brown fox jumps over the lazy dog. The quick brown fox jumps over the lazy dog",
				section = "02",
				parent = catalog,
				details = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex "
			};

			catalog.children.Add (s1);
			catalog.children.Add (s2);

			BikSubSection ss11 = new BikSubSection {
				title = "Koka veidņu izgatavošana, uzstādīšana un izjaukšana",
				parent = s1,
				key = "00000"
			};
			BikSubSection ss12 = new BikSubSection {
				title = "Inventārveidņu uzstādīšana un izjaukšana",
				parent = s1,
				key = "01000"
			};
			s1.children.Add (ss11);
			s1.children.Add (ss12);

			BikSubSection ss21 = new BikSubSection {
				title = "Koka veidņu izgatavošana, uzstādīšana un izjaukšana",
				parent = s2,
				key = "00000"
			};
			BikSubSection ss22 = new BikSubSection {
				title = "Inventārveidņu uzstādīšana un izjaukšana",
				parent = s2,
				key = "01000"
			};
			s2.children.Add (ss21);
			s2.children.Add (ss22);

			BikWI wi1ssAB = new BikWI {
				unitOfMeasure = "aaaaaa",
				key = "01001",
				title="Veidņus &quot;DOKA&quot; vai ekvivalentus uzstāda un izjauc, virsmu notīra un pārklāj ar emulsiju (ieskaitīta materiālu izmaksās) pamatus, pamatni un pamatu sijas, nepārsniedzot 250 mm augstumu, noma  - 7 dienas, nolietojums - 0,4 % no DA"
			};
			ss11.children.Add (wi1ssAB);
			wi1ssAB.labour.count = 0.5;
			wi1ssAB.labour.price = 2.98;

			wi1ssAB.material.count = 1.0;
			wi1ssAB.material.price = 3.38;

			wi1ssAB.overhead.count = 0.03;
			// Overhead is priced at the labour cost, 0.5 × 2.98 = 1.49, so the overhead cost is
			// 0.03 × 1.49 = 0.0447, and getTotalCost gives 1.49 + 3.38 + 0.0447 = 4.9147.
			wi1ssAB.overhead.price = wi1ssAB.labour.getCost ();

			XmlSerializer serializer = new XmlSerializer(typeof(BikCatalog));
			StringWriter sw = new StringWriter ();
			serializer.Serialize(sw, catalog);

			string json = Newtonsoft.Json.JsonConvert.SerializeObject(catalog, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings { ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore });
		}

	}

	public class BikWI : BikNode {
		/// <summary>
		/// These multipliers are applied by fixAfterDeserialize; the ones equal to 1.0 leave prices
		/// unchanged.
		/// </summary>
		static double euroRate = 1.4228718106328364;
		static double labourInflationRate = 1.0;
		static double materialInflationRate = 1.0256880733944953;
		static double materialConsumerRate = 1.12;
		static double vatRate = 1.21;
		static double builderOverheadRate = 1.0;
		static double builderProfitRate = 1.0;
		public BikWI() {
			nodeType = BikNodeType.WorkItem;
			labour = new BIKWIComponent ();
			material = new BIKWIComponent ();
			overhead = new BIKWIComponent ();
		}
		public string unitOfMeasure { get; set; }
		public BIKWIComponent labour { get; set; }
		public BIKWIComponent material { get; set; }
		public BIKWIComponent overhead { get; set; }
		public double getTotalCost() {
			return labour.getCost () + material.getCost () + overhead.getCost ();
		}
		/// <summary>
		/// Runs the base fix first, then scales each unit price. Labour and overhead are multiplied
		/// by euroRate and vatRate, and material also by its inflation and consumer rates. Example:
		/// a labour price of 2.98 becomes 2.98 × 1.42287 × 1.21 ≈ 5.13.
		/// </summary>
		public override void fixAfterDeserialize() {
			base.fixAfterDeserialize ();

			// convert prices
			labour.price = labour.price * 
				euroRate * labourInflationRate * 
				builderOverheadRate * builderProfitRate * vatRate;
			material.price = material.price * 
				euroRate *  materialInflationRate * materialConsumerRate * 
				builderOverheadRate * builderProfitRate * vatRate;
			overhead.price = overhead.price * 
				euroRate * 
				builderOverheadRate * builderProfitRate * vatRate;
		}
	}

	/// <summary>
	/// One cost line of a work item. getCost returns count × price, which is zero by default.
	/// </summary>
	public class BIKWIComponent {
		public BIKWIComponent() {
			count = 0.0;
			price = 0.0;
		}
		public double count { get; set; }
		public double price { get; set; }
		public double getCost() {
			return count * price;
		}
	}
}
