using System.Collections.Generic;

// Picks the server objects that match some criteria.
public interface IServerObjectFilter<T>
{
	void FilterDictionary(Dictionary<string, T> inputDictionary, ref List<T> outputList);
}
