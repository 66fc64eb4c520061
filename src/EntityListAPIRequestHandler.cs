/*
 * Fetches a list of entities by id by posting each requested id as a repeated form field named
 * after the list key.
 */
using System;
using System.Collections.Generic;
using IO.Swagger.Model;
using UnityEngine;

public class EntityListAPIRequestHandler<T> : BaseAPIRequestHandler<T> where T:APIResult {

	protected string listKeyName;

	protected List<string> requestedIds;

	public EntityListAPIRequestHandler (MonoBehaviour requestRunner, string apiPath, Action<bool, IAPIRequestHandler<T>> responseHandler, string listKeyName) : base (requestRunner, apiPath, null, responseHandler) {
		this.listKeyName = listKeyName;
	}

	public EntityListAPIRequestHandler (EntityListAPIRequestHandler<T> original) : base(original) {
		this.listKeyName = original.listKeyName;
	}

	public List<string> RequestedIds {
		get {
			if (requestedIds == null) {
				requestedIds = new List<string>();
			}
			return requestedIds;
		}
	}

	public void SetIds (List<string> ids) {

		// A copy is kept, so later changes to the caller's list do not change RequestedIds.
		requestedIds = new List<string>(ids);

		// With key "ids" and ids a and b, the form carries ids[]=a and ids[]=b.
		string arrayKeyName = listKeyName + "[]";

		WWWForm form = new WWWForm ();

		foreach (var id in ids) {
			form.AddField (arrayKeyName, id);
		}
		APIForm = form;
	}

}
