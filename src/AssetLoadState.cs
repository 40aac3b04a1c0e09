/// <summary>
/// Asset lifecycle states; a default-initialised value reads as None.
/// </summary>
public enum AssetLoadState
{
	None,
	Loading,
	Loaded,
	Release
}
