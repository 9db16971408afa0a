// Stand-in for the Android device: launches the app through its MainLauncher activity, shows the
// current page as text and reads commands from standard input, one a line:
//   a row number  taps that row of the page's list
//   ok            presses the visible OK button
//   back          goes back a page
//   quit          ends (so does the end of input)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

class Program
{
	static void Main()
	{
		Launcher.Launch(Assembly.Load("BIKLiteDroid"));
		var navigation = (NavigationPage)Xamarin.Forms.Application.Current.MainPage;
		Show(navigation.CurrentPage);

		string command;
		while ((command = Console.ReadLine()?.Trim()) != null && command != "quit") {
			Page page = navigation.CurrentPage;
			ListView list = Visible(page).OfType<ListView>().FirstOrDefault();
			Button ok = Visible(page).OfType<Button>().FirstOrDefault(b => b.Text == "OK");
			if (int.TryParse(command, out int row)) {
				if (list == null || !list.IsEnabled)
					Console.WriteLine("(saraksts nav pieejams)");
				else if (row < 1 || row > list.ItemsSource.Cast<object>().Count())
					Console.WriteLine("(nav tādas rindas)");
				else
					list.NotifyRowTapped(row - 1, null);
			} else if (command == "ok" && ok != null) {
				((IButtonController)ok).SendClicked();
			} else if (command == "back") {
				navigation.PopAsync();
			} else {
				Console.WriteLine("(komandas: rindas numurs, ok, back, quit)");
			}
			Show(navigation.CurrentPage);
		}
	}

	static void Show(Page page)
	{
		Console.WriteLine();
		Console.WriteLine("== " + page.Title + " ==");
		foreach (Element element in Visible(page)) {
			if (element is Label label)
				Console.WriteLine(TextOf(label));
			else if (element is Button button)
				Console.WriteLine("[ " + button.Text + " ]");
			else if (element is ActivityIndicator indicator && indicator.IsRunning)
				Console.WriteLine("(...)");
			else if (element is ListView list) {
				int row = 1;
				foreach (object item in list.ItemsSource) {
					var cell = (ViewCell)list.ItemTemplate.CreateContent();
					cell.BindingContext = item;
					foreach (Label rowLabel in Visible(cell.View).OfType<Label>())
						Console.WriteLine(row + ". " + TextOf(rowLabel));
					row++;
				}
			} else if (element is VisualElement visual && Platform.GetRenderer(visual)?.View is Android.Views.View view)
				Console.WriteLine(view);
		}
		Console.Write("> ");
	}

	static string TextOf(Label label) => label.FormattedText?.ToString() ?? label.Text;

	// The element and those below it, leaving out hidden ones and all that they hold.
	static IEnumerable<Element> Visible(Element element)
	{
		if (element is VisualElement visual && !visual.IsVisible)
			yield break;
		yield return element;
		foreach (Element child in ((IElementController)element).LogicalChildren)
			foreach (Element descendant in Visible(child))
				yield return descendant;
	}
}
