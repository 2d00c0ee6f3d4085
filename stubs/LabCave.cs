// Stand-in for the LabCave rewarded-ad bridge: no ad network behind it. No ad is ready unless a
// caller adds its tag to ready; showing a ready ad records its tag in shown and uses it up.
using System.Collections.Generic;

namespace LabCave
{
	public static class Bridge
	{
		public static readonly List<string> ready = new List<string>();
		public static readonly List<string> shown = new List<string>();

		public static bool isAvailableHZIncentivizedAd(string tag)
		{
			return ready.Contains(tag);
		}

		public static void showHZIncentivizedAd(string tag)
		{
			if (ready.Remove(tag))
				shown.Add(tag);
		}
	}
}
