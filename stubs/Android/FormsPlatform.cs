// Stand-in for the Xamarin.Forms Android platform (Xamarin.Forms.Platform.Android): Forms.Init, the
// application activity, renderer registration and the renderers' base class. It sets up what
// Xamarin.Forms needs to run, keeps Application.Properties in a file in the device's data folder
// (ANDROID_DEVICE_DATA, by default outside the checkout) and gives each element of a shown page
// the renderer exported for its type. It draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Android.Content;
using Android.OS;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static Context Context { get; private set; }

		public static void Init(Context activity, Bundle bundle)
		{
			Context = activity;
			Device.PlatformServices = new AndroidPlatformServices();
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
			DependencyService.Register<IDeserializer, PropertiesDeserializer>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
		}
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
		{
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class FormsApplicationActivity : global::Android.App.Activity
	{
		Application application;

		protected void LoadApplication(Application application)
		{
			this.application = application;
			if (application.MainPage is NavigationPage navigation)
				navigation.Pushed += (sender, e) => Platform.CreateRenderers(e.Page);
			Platform.CreateRenderers(application.MainPage);
		}

		protected internal override void OnStart()
		{
			base.OnStart();
			application.SendStart();
		}
	}

	public interface IVisualElementRenderer
	{
		VisualElement Element { get; }
		global::Android.Views.View View { get; }
		void SetElement(VisualElement element);
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	public abstract class ViewRenderer<TView, TNativeView> : IVisualElementRenderer
		where TView : View where TNativeView : global::Android.Views.View
	{
		public TView Element { get; private set; }
		public TNativeView Control { get; private set; }

		VisualElement IVisualElementRenderer.Element => Element;
		global::Android.Views.View IVisualElementRenderer.View => Control;

		public void SetElement(VisualElement element)
		{
			TView oldElement = Element;
			Element = (TView)element;
			OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
		{
		}

		protected void SetNativeControl(TNativeView control)
		{
			Control = control;
		}
	}

	public static class Platform
	{
		static readonly BindableProperty RendererProperty =
			BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

		public static IVisualElementRenderer GetRenderer(VisualElement element)
		{
			return (IVisualElementRenderer)element.GetValue(RendererProperty);
		}

		// Gives each element of the tree, once, the renderer registered for its type, if any.
		internal static void CreateRenderers(Element element)
		{
			if (element is VisualElement visual && GetRenderer(visual) == null) {
				Type rendererType = Registrar.Registered.GetHandlerTypeForObject(visual);
				if (rendererType != null && typeof(IVisualElementRenderer).IsAssignableFrom(rendererType)) {
					var renderer = (IVisualElementRenderer)Activator.CreateInstance(rendererType);
					visual.SetValue(RendererProperty, renderer);
					renderer.SetElement(visual);
				}
			}
			foreach (Element child in ((IElementController)element).LogicalChildren)
				CreateRenderers(child);
		}
	}

	class AndroidPlatformServices : IPlatformServices
	{
		/// <summary>
		/// Always false in this stub, whereas Xamarin.Forms on Android reports true when called off
		/// the UI thread.
		/// </summary>
		public bool IsInvokeRequired => false;
		public string RuntimePlatform => Device.Android;
		public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

		// There is one thread: what is meant for the main thread runs at once.
		public void BeginInvokeOnMainThread(Action action) => action();
		public System.Reflection.Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

		// Android's text sizes, in scaled pixels.
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size) {
				case NamedSize.Micro: return 10;
				case NamedSize.Small: case NamedSize.Caption: return 12;
				case NamedSize.Medium: case NamedSize.Default: return 14;
				case NamedSize.Body: case NamedSize.Subtitle: return 16;
				case NamedSize.Large: return 22;
				default: return 24;
			}
		}

		/// <summary>
		/// These members throw in this stub, whereas Xamarin.Forms on Android implements them; for
		/// example, StartTimer schedules the callback and OpenUriAction opens the address.
		/// </summary>
		public Ticker CreateTicker() => throw new NotSupportedException();
		public string GetHash(string input) => throw new NotSupportedException();
		public string GetMD5Hash(string input) => throw new NotSupportedException();
		public Color GetNamedColor(string name) => throw new NotSupportedException();
		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
		public void OpenUriAction(Uri uri) => throw new NotSupportedException();
		public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
		public void QuitApplication() => throw new NotSupportedException();
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
	}

	class SystemResourcesProvider : ISystemResourcesProvider
	{
		/// <summary>
		/// An empty dictionary in this stub, whereas the Android platform of Xamarin.Forms fills it
		/// with the Device.Styles entries such as TitleStyle and BodyStyle.
		/// </summary>
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}

	// Keeps Application.Properties in the device's data folder across launches.
	class PropertiesDeserializer : IDeserializer
	{
		public const string DataFolderVariable = "ANDROID_DEVICE_DATA";

		static string StorePath()
		{
			string folder = Environment.GetEnvironmentVariable(DataFolderVariable);
			if (string.IsNullOrEmpty(folder))
				folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AndroidDevice");
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, "PropertyStore.forms");
		}

		/// <summary>
		/// Json.NET reads stored whole numbers back as long and nested objects as JObject;
		/// Xamarin.Forms instead keeps PropertyStore.forms in isolated storage through
		/// DataContractSerializer.
		/// </summary>
		public Task<IDictionary<string, object>> DeserializePropertiesAsync()
		{
			string path = StorePath();
			IDictionary<string, object> properties = File.Exists(path)
				? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path))
				: new Dictionary<string, object>();
			return Task.FromResult(properties);
		}

		public Task SerializePropertiesAsync(IDictionary<string, object> properties)
		{
			File.WriteAllText(StorePath(), JsonConvert.SerializeObject(properties));
			return Task.CompletedTask;
		}
	}
}
