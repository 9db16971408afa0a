/*
 * Defines the row models for the usage, version-action and device tables, plus a static lookup of
 * the app version. Each model maps its properties to service column names through JsonProperty and
 * carries a Version property marked with the service's Version attribute. BikAppHelper forwards to
 * whatever platform helper is assigned to bikHelper, so that property must be set before a version
 * can be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;

namespace BIKLite
{
	//
	//	This class represents a usage entry sent to the BIKLite service.
	//
	//	This is the data model for use from Azure
	public class BIKLiteUsageEntry  
	{
		string id;
		string deviceId;
		string bikNodeId;

		public BIKLiteUsageEntry() 
		{

		}

		[JsonProperty(PropertyName = "id")]
		public string Id
		{
			get { return id;}
			set { id = value; }
		}

		[JsonProperty(PropertyName="BIKNodeId")]
		public string BikNodeId
		{
			get {return bikNodeId;}
			set {bikNodeId = value;}
		}

		//This item is stored in the String Dictionary

		[JsonProperty(PropertyName="BIKDeviceId")]
		public string BIKDeviceId
		{
			get {return deviceId;}
			set {deviceId = value;}
		}

		[Version]
		public string Version { get; set; }
	}


	//
	//	This class represents the data associated with an app version
	//

	public class BIKLiteVersionAction
	{
		string id;
		int action;
		string message;
		string eulaVersion;

		public BIKLiteVersionAction()
		{

		}

		/// <summary>
		/// getVersionAction compares this id against the app version string to find the matching
		/// row.
		/// </summary>
		[JsonProperty(PropertyName = "id")]
		public string Id 
		{
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// getVersionAction returns this value, or 2 when no row matches or the query fails.
		/// </summary>
		[JsonProperty(PropertyName="action")]
		public int Action
		{
			get {return action;}
			set {action = value;}
		}

		[JsonProperty(PropertyName="message")]
		public string Message
		{
			get {return message;}
			set {message = value;}
		}

		[JsonProperty(PropertyName="eulaVersion")]
		public string EULAVersion
		{
			get {return eulaVersion;}
			set {eulaVersion = value;}
		}

		[Version]
		public string Version { get; set; }

	}

	public static class BikAppHelper
	{
		/// <summary>
		/// Stays null until platform code assigns it; GetAppVersion then returns null, and
		/// getVersionAction returns its default.
		/// </summary>
		public static IPlatformBIKAppHelper bikHelper { get; set; }

		public static string GetAppVersion(){
			if (bikHelper == null)
				return null;
			return bikHelper.GetAppVersion ();
		}
	}

	public class BIKDevice 
	{
		string id;
		string type;

		public BIKDevice()
		{

		}

		/// <summary>
		/// getBIKDeviceId reads this after InsertAsync and saves it as the local device key.
		/// </summary>
		[JsonProperty(PropertyName = "id")]
		public string Id 
		{
			get { return id; }
			set { id = value; }
		}

		[JsonProperty(PropertyName = "type")]
		public string Type 
		{
			get { return type; }
			set { type = value; }
		}

		[Version]
		public string Version { get; set; }
	}
}
