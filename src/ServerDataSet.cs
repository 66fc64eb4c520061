/*
 * Data set whose remote fetch goes through an API request handler and whose results a parser turns
 * into an item list before handing it to the base class.
 */
using IO.Swagger.Model;
using System.Collections.Generic;

public class ServerDataSet<T,U> : AbstractDataSet<T> where T : ServerObject, new() where U : APIResult
{
	protected BaseAPIRequestHandler<U> apiHandler;
	protected IListResultParser<T,U> resultParser;
	public ServerDataSet(BaseAPIRequestHandler<U> apiHandler, 
		IListResultParser<T,U> resultParser, string cacheKey =null, T defaultValue = null, 
		IDataSetItemDeletionHandler<T> deletionHandler = null, IDataSetItemPreloader<T> preloader = null) 
		: base(cacheKey, defaultValue, deletionHandler, preloader )
	{
		this.apiHandler = apiHandler;
		// Registers the response callback at construction, so every later Fetch reports back
		// through ServerDataReceived.
		this.apiHandler.SetResponseHandler(this.ServerDataReceived);
		this.resultParser = resultParser;
	}




	protected override void FetchRemoteData()
	{
		apiHandler.Fetch();
	}
	
	protected virtual void ServerDataReceived(bool success, IAPIRequestHandler<U> handler)
	{
		// On failure the list stays null, and RemoteDataReceived is still called with it.
		List<T> parsedResults = null;
		if (success)
		{
			parsedResults = resultParser.GetDataList(handler.Result);
		}
		RemoteDataReceived(parsedResults);
	}


}
