/*
 * Tests design inspirations against optional brand and usage criteria, and appends the matches
 * from a list or a dictionary to a list the caller supplies.
 */
using System.Collections.Generic;
using IO.Swagger.Model;

public class DesignInspirationFilter : IServerObjectFilter<DesignInspiration> {

	protected List<string> usages;
	protected List<Brand> brands;

	public DesignInspirationFilter (List<string> usages = null, List<Brand> brands = null) {
		this.brands = brands;
		this.usages = usages;
	}

	public List<string> Usages {
		get { return usages; }
		set { usages = value; }
	}

	public List<Brand> Brands {
		get { return brands; }
		set { brands = value; }
	}

	public bool Matches (DesignInspiration item) {

		// A null or empty brand list lets any brand pass; otherwise the item's BrandId must equal
		// some brand's Id.
		if (brands != null && brands.Count > 0) {

			bool foundBrand = false;
			
			foreach (var brand in brands) {

				if (item.BrandId.Equals (brand.Id)) {
					foundBrand = true;
					break;
				}
				
			}

			if (!foundBrand) {
				return false;
			}
				
		}
			  
		
		// Only the item's usage is lowercased, so a list entry such as "Floor" can never match.
		if (usages != null && usages.Count > 0 && !usages.Contains(item.Usage.ToLower()) ) {
			return false;
		}

		return true;
	}



	/// <summary>
	/// Matches are appended after whatever outputList already holds.
	/// </summary>
	public void FilterList (List<DesignInspiration> inputList, ref List<DesignInspiration> outputList) {


		foreach (var item in inputList) {
			if(Matches(item)){
				outputList.Add(item);
			}
		}
		
	}

	public void FilterDictionary (Dictionary<string, DesignInspiration> inputDictionary, ref List<DesignInspiration> outputList) {


		foreach (var item in inputDictionary) {
			
			if(Matches(item.Value)){
				outputList.Add(item.Value);
			}
		}

	}


}
