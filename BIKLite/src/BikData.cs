/*
 * Declares the platform hook that reports the app version, and the levels of the catalog node
 * hierarchy.
 */
using System.Net.Http;

using Newtonsoft.Json.Linq;

namespace BIKLite
{
    public interface IPlatformBIKAppHelper
    {
        string GetAppVersion();
    }

    public enum BikNodeType
    {
        CatalogRoot = 0,
        Section = 1,
        SubSection = 2,
        WorkItem = 3,
        WorkItemComponent = 4
    }
}
