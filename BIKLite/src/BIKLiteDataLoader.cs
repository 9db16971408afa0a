/*
 * Reads the catalog tree from an XML data file supplied by a platform stream loader and
 * deserializes it into a BikCatalog. streamLoader must be set before loadBikLite is called. If it
 * is not set, or reading or parsing fails, the exception goes to DumpException and null is
 * returned.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace BIKLite
{
	public static class BIKLiteDataLoader
	{
		const string xmlFileName = "biklite.xml";
		public static IPlatformStreamLoader streamLoader { get; set; }

		public static BikCatalog loadBikLite() {
			Stream fileStream = openDataFileStream();
			StreamReader sr;
			try {
				// Create an instance of StreamReader to read from a file.
				using (sr = new StreamReader (fileStream)) {
					XmlSerializer serializer = new XmlSerializer(typeof(BikCatalog));
					return (BikCatalog)serializer.Deserialize(sr);
				}
			} catch (Exception e) {
				DumpException (e);
				return null;
			}
		}

		/// <summary>
		/// Returns null when no loader is set. The StreamReader constructor then throws inside
		/// loadBikLite's try.
		/// </summary>
		static Stream openDataFileStream() {
			if (streamLoader == null)
				return null;
			return streamLoader.GetStreamForFile (xmlFileName);
		}


		public static void DumpException(Exception ex) {
			WriteExceptionInfo (ex);

			ex = ex.InnerException;
			if (ex != null) {
				WriteExceptionInfo (ex.InnerException);
				ex = ex.InnerException;
			}
		}

		public static void WriteExceptionInfo(Exception ex) {
		}
	}
}
