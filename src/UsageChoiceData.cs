/*
 * Serializable data for one usage choice: its icon, label, required project view mode and list of
 * product categories. Two choices compare equal when their category lists match as sets.
 */
using UnityEngine;
using System.Collections.Generic;
using IO.Swagger.Model;
using System.Linq;

[System.Serializable]
public class UsageChoiceData 
{
	public Texture2D Icon;
	public string Label;
	public ProjectView.ProjectViewMode RequiresMode;

	public bool Equals(UsageChoiceData obj)
	{
	    // A missing category list on either side is never equal, even to another missing one.
	    if (Usages == null || obj.Usages == null)
	        return false;
		return EqualsUsages(obj.Usages);
	}

	public bool EqualsUsages(List<ProductCategory.Category> usages)
    {
		// Example: {Wallart, Tile} against {Tile, Wallart} intersects to 2 items, equal to both
		// counts, so true; {Wallart} against {Wallart, Tile} gives 1 versus 2, so false.
		IEnumerable<ProductCategory.Category> intersection = Usages.Intersect(usages);

        return intersection.Count() == Usages.Count &&
			intersection.Count() == usages.Count();
    }

	public List<ProductCategory.Category> Usages;

   
	public List<string> UsagesAsStrings()
	{
		List<string> list = new List<string> (); 
		// Keeps the order of Usages.
		foreach (var item in Usages)
			list.Add (ProductCategory.StringForEnum(item));
		
		return list;
	}
}
