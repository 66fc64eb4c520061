using System;
using System.Collections.Generic;
using IO.Swagger.Model;

// A client side set of server objects, filled from a local cache and the server.
public interface IDataSet
{
	void Fetch(Action<IDataSet> onSetAvailable, bool forceRefresh = false);

	bool IsAvailable();

	bool IsReloading();

	void CacheIfRequired();

	List<E> List<E>() where E : ServerObject;

	bool Get<E>(string id, ref E val) where E : ServerObject;
}
