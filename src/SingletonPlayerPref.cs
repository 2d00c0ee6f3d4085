/// <summary>
/// A single shared instance holds one flag, ShouldFadeIn, which starts true.
/// </summary>
public class SingletonPlayerPref
{
	public static readonly SingletonPlayerPref Instance = new SingletonPlayerPref();
	
	public bool ShouldFadeIn = true;
}
