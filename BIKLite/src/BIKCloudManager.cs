using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.WindowsAzure.MobileServices;
using System.Net.Http;

namespace BIKLite
{
	/// <summary>
	/// All state is static, so every instance shares one client and one set of tables, and each new
	/// instance replaces them.
	/// </summary>
	public class BIKCloudManager
	{
		//Singleton: The only instance of this class.
		private static BIKCloudManager defaultInstance = new BIKCloudManager();

		//Azure mobile service client and tables.
		static MobileServiceClient client;
		static IMobileServiceTable<BIKLiteVersionAction> versionActionTable;
		static IMobileServiceTable<BIKDevice> devicesTable;
		static IMobileServiceTable<BIKLiteUsageEntry> usageTable;

		/// <summary>
		/// Holds the first matching row from the last successful lookup and is never cleared, so a
		/// later miss or failure leaves the older row in place.
		/// </summary>
		static BIKLiteVersionAction lastVersionAction;

		//
		//  Constructor
		//	Add any necssary code to initialize the Cloud interactions.
		//
		public BIKCloudManager()
		{
			//Basic MS constructor.
			client = new MobileServiceClient("http://mobile-backend.example/");
			// The device table is not set here; getBIKDeviceId fetches it before inserting.
			versionActionTable = client.GetTable<BIKLiteVersionAction>();
			usageTable = client.GetTable<BIKLiteUsageEntry>();
		}


		//
		// 	Singleton method.
		//
		public static BIKCloudManager DefaultManager {
			get {
				return defaultInstance;
			}
			private set {
				defaultInstance = value;
			}
		}

		//Returns the message from the last VersionAction query, if any.
		public string LastVersionActionMessage()
		{
			if (lastVersionAction == null) {
				return null;
			}
			return lastVersionAction.Message;
		}

		//
		//	  getVersionAction method
		//	  This method will query the version table in Azure for the results of the client's app's version.
		//	  This table can be modified to return things that range from "don't allow use" to
		// 	  "show this message" - based on the UP-Sert capabilities of Azure as a cloud service.
		//
		//	  It returns the action of the first matching BIKLiteVersionAction row.
		//
		//	  The response object itself is set to a static class variable so if any other messages need
		//	  to be displayed in this version later, they can be displayed.
		//
		public async Task<int> getVersionAction()
		{
			// The default of 2 is returned when there is no version, no matching row, or any
			// exception such as being offline.
			int returnvalue = 2;

			//If we can't figure out what this app's version is, then this call needs to return.
			if (BikAppHelper.GetAppVersion() == null) { 				return returnvalue; }
		
			try
			{
				//lookup the appversion string in the versionAction table.
				//Because of how LINQ, there's no "safe" behavior to deal with a possilby null currentAppVersion. 
				//http://stackoverflow.com/questions/5348682/how-to-ignore-a-null-variable-in-a-linq-query-expression

				//This should be all we need - since the Azure row ID will match exactly what this app's version string is,
				//but only when the App Version is not null.
				var currentAppVersion = BikAppHelper.GetAppVersion();

				// The row Id is matched directly against the version string, so a single row per
				// version is expected.
				IEnumerable<BIKLiteVersionAction> matchingActions = await versionActionTable.Where (
					                                   versionAction => versionAction.Id == currentAppVersion).ToEnumerableAsync();

				//  So me that should result in a collection that has a matching element (or not - at which point
				//	the default value is returned).

				// 	If it returns more than one, the first one is used.
				if (matchingActions.Count () > 0) {
					lastVersionAction = matchingActions.First ();
					returnvalue = lastVersionAction.Action;
				}
			}
			catch (Exception)
			{
				//Return the default action
				//This covers being offline or the service not responding to a query for any reason.
			}

			return returnvalue;
		}
		  

		//
		//  getBIKDeviceId method
		//  This method returns the BIK device ID (App-specific key) which will
		//  need to be stored locally in app properties.
		//
		//  If someone deletes the app the device key will have to be reset.
		//	https://forums.xamarin.com/discussion/6268/are-properties-restored-across-an-app-that-is-removed-and-reinstalled
		//
		//  currentAppProperties is a STRING-OBJECT pair dictionary containing all app properties
		//  saved to the device.
		public async Task<string> getBIKDeviceId()
		{
			// The ID is cached in application Properties, so a server insert happens only when no
			// string value is stored under this key.
			object currentAppProperty;
			var isKeyExists = Xamarin.Forms.Application.Current.Properties.TryGetValue ("BIKLiteDeviceID", out currentAppProperty);

			//If the key exits AND is a string type, then return that was the app device id.
			if (isKeyExists && currentAppProperty is string) {
				return (string)currentAppProperty;
			}

			//Otherwise, the Key does not exist in the App Store, so we have to insert it into the table.
			var bikdevice = new BIKDevice () { Type = "BIK Lite" };

			devicesTable = client.GetTable<BIKDevice>();
			// InsertAsync fills bikdevice.Id from the server, and that Id is what gets stored
			// below.
			await devicesTable.InsertAsync (bikdevice);

			//Add the value to the current client app store,
			//then save it.
			Xamarin.Forms.Application.Current.Properties["BIKLiteDeviceID"] = bikdevice.Id;
			await Xamarin.Forms.Application.Current.SavePropertiesAsync ();

			return bikdevice.Id; 
		}

		//
		// 	logUsage method
		//	This method creates an entry in the BIKLite usage table using the last selected Node Id
		// 	from the BIKLite tree. Returns false if the entry could not be posted.

		//	Posting an update to "usage" is idempotent if the inserting row has no ID at all.  Each post will insert a row.	
		public async Task<bool> logUsage(string nodeId)
		{
			bool returnValue = false;

			try
			{
				//Pass this node ID to the usage table.
				var newUsageEntry = new BIKLiteUsageEntry () {BikNodeId = nodeId};

				//Get the device ID to associate with this entry.
				var currentBIKDeviceId = await getBIKDeviceId ();
				// Obtaining the device ID can insert a device row, so a first log makes two server
				// calls.
				newUsageEntry.BIKDeviceId = currentBIKDeviceId;

				//Post this node ID to the usage.
				await usageTable.InsertAsync (newUsageEntry);

				returnValue = true;
			} 
			catch (Exception) 
			{
				returnValue = false;
			}

			return returnValue;
		}

	}
}
