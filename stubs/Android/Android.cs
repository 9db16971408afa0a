// Stand-in for the Android platform classes (Mono.Android) that the app uses: the activity and its
// launch, the application context with the app's assets, Bundle and View. The assets are the
// Assets/ folder that the app project copies beside its assembly.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

using Android.Content;
using Android.OS;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
	}

	public class Activity : Context
	{
		protected internal virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected internal virtual void OnStart()
		{
		}
	}

	public class Application : Context
	{
		public static Context Context { get; } = new Application();
	}

	// What Android does when the app's icon is tapped: makes the activity that carries
	// MainLauncher = true, runs its OnCreate with no saved state, then its OnStart.
	public static class Launcher
	{
		public static Activity Launch(Assembly app)
		{
			Type main = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			var activity = (Activity)Activator.CreateInstance(main);
			activity.OnCreate(null);
			activity.OnStart();
			return activity;
		}
	}
}

namespace Android.Content
{
	public class Context
	{
		public AssetManager Assets { get; } = new AssetManager();
	}

	public class AssetManager
	{
		public Stream Open(string fileName)
		{
			return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
		}
	}
}

namespace Android.OS
{
	public class Bundle
	{
	}
}

namespace Android.Views
{
	public class View
	{
	}
}

// Types the app names only through its usings; they keep those usings compiling.
namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.All)]
	public class PreserveAttribute : Attribute
	{
	}
}

namespace Android.Widget
{
	public class FrameLayout : Android.Views.View
	{
	}
}
