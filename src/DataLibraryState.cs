// The loading state of the GenieDataLibrary.
public enum DataLibraryState
{
	Uninitialized,
	Initializing,
	Loading,
	Loaded,
	Stale
}
