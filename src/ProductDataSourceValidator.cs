/*
 * Checks that repeated requests with the same product criteria return the same page. The first
 * page seen for a criteria combination is recorded as a string of product ids. Later pages for
 * that combination are compared against it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;

public class ProductDataSourceValidator
{
    protected Dictionary<string, string> criteriaToPageZeroHashes = new Dictionary<string, string>();

    public ProductDataSourceValidator()
    {
    }

    public bool ValidateReturningPage(PageableProductCriteria criteria, List<Product> page)
    {
        // Generate our expected hash
        string hashKey = "C:";
        List<string> category = criteria.Criteria.ContainsKey("category") ? criteria.Criteria["category"] : null;
        List<string> brand = criteria.Criteria.ContainsKey("brand") ? criteria.Criteria["brand"] : null;
        List<string> substance = criteria.Criteria.ContainsKey("finish") ? criteria.Criteria["finish"] : null;
        List<string> color = criteria.Criteria.ContainsKey("color") ? criteria.Criteria["color"] : null;
        List<string> suitability = criteria.Criteria.ContainsKey("suitability") ? criteria.Criteria["suitability"] : null;

        // Key parts follow a fixed order. For example, categories [b, a] with nothing else give
        // "C:-a-b". A missing list and an empty one both add nothing.
        hashKey += ListToOrderedString(category);
        hashKey += ListToOrderedString(brand);
        hashKey += ListToOrderedString(substance);
        hashKey += ListToOrderedString(color);
        hashKey += ListToOrderedString(suitability);

        string resultPage = "ST:";

        foreach (Product product in page)
        {
            // Ids are appended with no separator, so the comparison is on the exact joined
            // sequence.
            resultPage += product.Id;
        }

        if (criteriaToPageZeroHashes.ContainsKey(hashKey))
        {
            string expectedResult = criteriaToPageZeroHashes[hashKey];
            if (expectedResult.Equals(resultPage))
            {
                Debug.Log("Page OK");
            }
            else
            {
                Debug.LogError("Page failed to match! Criteria of: " +hashKey+" Returned difference results!");
                return false;
            }
        }
        else
        {
            // The first page seen for a key is stored and passes.
            criteriaToPageZeroHashes.Add(hashKey, resultPage);
        }
        return true;
    }

    private string ListToOrderedString(List<string> source)
    {
        if (source == null)
        {
            return string.Empty;
        }
        // List.Sort works in place, so the criteria's own list is left sorted.
        source.Sort();

        string result = string.Empty;
        foreach (string str in source)
        {
            result += '-' + str;
        }
        return result;
    }
}
