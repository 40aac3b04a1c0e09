/// <summary>
/// Load states for bundle assets; a default-initialised value reads as LoadFailed.
/// </summary>
public enum ABAssetLoadState
{
	LoadFailed,
	Loading,
	Loaded
}
