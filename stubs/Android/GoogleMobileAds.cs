// Stand-in for Google Mobile Ads (Android.Gms.Ads). It serves no ad: a loaded AdView shows as a
// banner placeholder that names its size and ad unit.
using Android.Content;

namespace Android.Gms.Ads
{
	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);

		public AdSize(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; }
		public int Height { get; }
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdView : Android.Views.View
	{
		AdRequest loadedRequest;

		public AdView(Context context)
		{
		}

		public AdSize AdSize { get; set; }
		public string AdUnitId { get; set; }

		public void LoadAd(AdRequest request)
		{
			loadedRequest = request;
		}

		public override string ToString()
		{
			if (loadedRequest == null)
				return "";
			return "[Reklāma " + AdSize.Width + "x" + AdSize.Height + ": " + AdUnitId + "]";
		}
	}
}
