/*
 * Decides whether a Product passes a set of optional criteria and copies the passing products from
 * a list or dictionary into an output list. Each criterion is a list: a null or empty list imposes
 * nothing, a list is satisfied when any of its entries equals the product's value, and a product
 * must satisfy every non-empty list. FilterList and FilterDictionary both defer to Matches for
 * each item.
 */
using System.Collections.Generic;
using System.Linq;
using IO.Swagger.Model;
using UnityEngine;

public class ProductFilter : IServerObjectFilter<Product>
{
    protected List<ProductCategory.Category> categories;

    protected List<string> brandIds; 
    protected List<string> colors;
    protected List<string> suitabilities;
    protected List<string> substanceConfigIds;

    /// <summary>
    /// Every argument defaults to null, which turns that criterion off; the lists are kept by
    /// reference, so later changes the caller makes to them affect matching.
    /// </summary>
    public ProductFilter(List<ProductCategory.Category> usages = null, List<string> brandIds = null, List<string> colors = null, List<string> suitabilities = null, List<string> substanceConfigIds = null)
    {
        this.brandIds = brandIds;
        this.categories = usages;
        this.colors = colors;
        this.suitabilities = suitabilities;
        this.substanceConfigIds = substanceConfigIds;
    }


    public List<ProductCategory.Category> Categories
    {
        get { return this.categories; }
        set { this.categories = value; }
    }

    public List<string> BrandIds
    {
        get { return this.brandIds; }
        set { this.brandIds = value; }
    }

    public List<string> Colors
    {
        get { return this.colors; }
        set { this.colors = value; }
    }

    public List<string> Suitabilities
    {
        get { return this.suitabilities; }
        set { this.suitabilities = value; }
    }

    public List<string> SubstanceConfigIds
    {
        get { return this.substanceConfigIds; }
        set { this.substanceConfigIds = value; }
    }



    /// <summary>
    /// Checks brand, category, color, suitability and substance configs in that order and returns
    /// false at the first one that fails. Example: with brandIds ["a","b"] and colors empty, a
    /// product whose brand Id is "b" passes the brand step and skips the color step entirely.
    /// </summary>
    public bool Matches(Product item)
    {
        if (brandIds != null)
        {
            if (brandIds.Count > 0)
            {
                bool foundBrand = false;
                foreach (var brandId in brandIds)
                {
                    if (item.GetBrand().Id.Equals(brandId))
                    {
                        foundBrand = true;
                        break;
                    }
                }
                if (!foundBrand)
                {
                    return false;
                }
            }
        }
        
        if (categories != null)
        {
            if (categories.Count > 0)
            {
                if (!categories.Contains(item.CategoryAsEnum()))
                {
                    return false;
                }
            }
        }
        if (colors != null && colors.Count > 0)
        {
                if (!colors.Contains(item.Color))
                {
                    return false;
                }
        }
        if (suitabilities != null && suitabilities.Count > 0)
        {
            if (!suitabilities.Contains(item.Suitability))
                {
                    return false;
                }
        }
        if (substanceConfigIds != null && substanceConfigIds.Count > 0)
        {
            // With a non-empty substanceConfigIds filter, a product whose own list is null fails
            // outright, and a non-null list must share at least one id with the filter.
            List<string> SCids = item.SubstanceConfigIds;
            if (SCids != null)
            {
                var intersection = SCids.Intersect(substanceConfigIds);
                if (intersection == null || intersection.Count() == 0)
                {
                    return false;
                }
                
            }
            //product with no substance configs
            else
            {
               return false; 
            }
        }    
        
        return true;
    }


    /// <summary>
    /// Appends matches to outputList without clearing it, so outputList must already exist and
    /// anything in it stays ahead of the new matches.
    /// </summary>
    public void FilterList(List<Product> inputList, ref List<Product> outputList)
    {
        foreach (var item in inputList)
        {
            if (Matches(item))
            {
                outputList.Add(item);
            }
        }
    }

    /// <summary>
    /// Same as FilterList but tests the dictionary's values; keys are ignored and output order
    /// follows the dictionary's enumeration.
    /// </summary>
    public void FilterDictionary(Dictionary<string, Product> inputDictionary, ref List<Product> outputList)
    {
        foreach (var pair in inputDictionary)
        {
            if (Matches(pair.Value))
            {
                outputList.Add(pair.Value);
            }
        }
    }
}
