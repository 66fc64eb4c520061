using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores filter selections as a key mapped to a list of option strings.
/// </summary>
public class BasePageableDataCriteria
{
    public BasePageableDataCriteria()
    {
    }

    public const string CRITERIA_BRAND_KEY = "brand";
    public const string API_PARAM_BRANDS = "brands";

    protected Dictionary<string, List<string>> criteria;
    public Dictionary<string, List<string>> Criteria
    {
        get
        {
            // Created on first read, so Criteria never returns null, even after ClearCriteria.
            if (criteria == null)
            {
                criteria = new Dictionary<string, List<string>>();
            }
            return criteria;
        }
        set
        {
            criteria = value;
        }
    }

    /// <summary>
    /// If you set a category, this will ONLY look for the supplied category
    /// </summary>
    public void SetCriteria(string key, List<string> options)
    {
        // Replaces the whole list for the key rather than merging into it.
        if (Criteria.ContainsKey(key))
        {
            Criteria[key] = options;
        }
        else
        {
            Criteria.Add(key, options);
        }
    }

    public void ClearCriteria()
    {
        // The next read of Criteria creates a new empty dictionary.
        criteria = null;
    }

    /// <summary>
    /// Adds every value stored under the criteria key to the form as an array field.
    /// </summary>
    protected void AddToForm(string criteriaKey, string outputKey, ref WWWForm form)
    {
        if (Criteria.ContainsKey(criteriaKey))
        {
            // Special format for setting array queries
            string key = outputKey + "[]";
            // Each value becomes its own field under the same "name[]" key. A missing criteria key
            // adds nothing.
            List<string> values = Criteria[criteriaKey];
            foreach (string value in values)
            {
                form.AddField(key, value);
            }
        }
    }

    protected void AddCriteriaToString(string key, ref string content)
    {
        if (Criteria.ContainsKey(key))
        {
            // Produces text such as "brand(xy); ", with the values joined without a separator.
            content += key + "(";
            foreach (string categoryEnumStr in Criteria[key])
            {
                content += categoryEnumStr;
            }
            content += "); ";
        }
    }

}
