using System;
using IO.Swagger.Model;

// Provides the app client record from the server or its local cache.
public interface IAppClientProvider
{
	/// <summary>
	/// The client is handed to the callback, so it may not be available yet when this call returns.
	/// </summary>
	void GetAppClient(Action<AppClient> onClientAvailable, bool force = false);

	bool HaveClient();
}
