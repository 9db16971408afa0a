// Stand-in for the Azure Mobile Services client and for the server behind it. No registry serves the
// client, so each table lives here as a JSON array in <TableName>.json, inside the folder that the
// MOBILE_SERVICE_TABLES environment variable names. With the variable unset or its folder missing
// every call fails, as the real client does when the server cannot be reached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
	public class MobileServiceClient
	{
		public const string TablesFolderVariable = "MOBILE_SERVICE_TABLES";

		// The service address names the real server; here the tables folder stands for it.
		public MobileServiceClient(string applicationUrl)
		{
		}

		public IMobileServiceTable<T> GetTable<T>()
		{
			return new MobileServiceTable<T>();
		}
	}

	public interface IMobileServiceTable<T>
	{
		MobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
		Task InsertAsync(T instance);
	}

	public class MobileServiceTableQuery<T>
	{
		readonly MobileServiceTable<T> table;
		readonly Func<T, bool> predicate;

		internal MobileServiceTableQuery(MobileServiceTable<T> table, Func<T, bool> predicate)
		{
			this.table = table;
			this.predicate = predicate;
		}

		public Task<IEnumerable<T>> ToEnumerableAsync()
		{
			IEnumerable<T> rows = table.ReadRows().Select(row => row.ToObject<T>()).Where(predicate).ToList();
			return Task.FromResult(rows);
		}
	}

	class MobileServiceTable<T> : IMobileServiceTable<T>
	{
		public MobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
		{
			return new MobileServiceTableQuery<T>(this, predicate.Compile());
		}

		// Stores the row; a row without an id gets a new unique one, written back into the instance.
		public Task InsertAsync(T instance)
		{
			JArray rows = ReadRows();
			JObject row = JObject.FromObject(instance);
			if (string.IsNullOrEmpty((string)row["id"])) {
				row["id"] = Guid.NewGuid().ToString();
				JsonConvert.PopulateObject(row.ToString(), instance);
			}
			rows.Add(row);
			File.WriteAllText(TablePath(), rows.ToString());
			return Task.CompletedTask;
		}

		internal JArray ReadRows()
		{
			string path = TablePath();
			return File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray();
		}

		static string TablePath()
		{
			string folder = Environment.GetEnvironmentVariable(MobileServiceClient.TablesFolderVariable);
			if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
				throw new HttpRequestException("The mobile service cannot be reached.");
			return Path.Combine(folder, typeof(T).Name + ".json");
		}
	}

	// Marks the property that holds the row's version; the server keeps it.
	[AttributeUsage(AttributeTargets.Property)]
	public class VersionAttribute : Attribute
	{
	}
}
