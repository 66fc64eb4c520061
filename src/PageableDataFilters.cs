/*
 * Describes the filter choices offered for a pageable list. Each definition pairs a display name
 * and an optional icon with the criteria values it stands for. PageableDataFilters groups
 * definitions under criteria keys such as brand or usage. Definitions count as equal when their
 * friendly names match, and this drives ContainsFilter, RemoveFilter and hashed lookups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;


public class PageableDataFilterDefinition{
    public string FriendlyName;
    public FileItem Icon;

    protected List<string> filterValues;
    public List<string> FilterValues{
        get{ 
            if( filterValues == null ){
                filterValues = new List<string>();
            }
            return filterValues;
        }
    }
    public void AddValue( string additionalValue ){
        if( !FilterValues.Contains(additionalValue)){
            FilterValues.Add(additionalValue);
        }
    }

    public bool HasValue( string value ){
        return FilterValues.Contains(value);
    }

    public PageableDataFilterDefinition( string friendlyName, List<string> filterValues, FileItem icon = null ){
        FriendlyName = friendlyName;
        // Keeps the caller's list itself, not a copy, so AddValue also changes that list. A null
        // list is replaced lazily by FilterValues.
        this.filterValues = filterValues;
        Icon = icon;
    }

    // Required for being played in a Hash Table
    public override bool Equals(object obj)
    {
        PageableDataFilterDefinition test = obj as PageableDataFilterDefinition;
        if (test == null)
        {
            return false;
        }

        // Only the friendly name is compared, so two definitions with the same name but different
        // values are equal. GetHashCode hashes the same field so the two stay consistent.
        if (test.FriendlyName.Equals(FriendlyName)){
            return true;
        }

        return false;
    }

    public override int GetHashCode()
    {
        return FriendlyName.GetHashCode();
    }
}

public class PageableDataFilters
{
    protected Dictionary<string, List<PageableDataFilterDefinition>> filters;
    public Dictionary<string, List<PageableDataFilterDefinition>> Filters{
        get{
            if( filters == null ){
                filters = new Dictionary<string, List<PageableDataFilterDefinition>>();
            }
            return filters;
        }
    }

    /// <summary>
    /// If you set filters, this will ONLY look for the supplied criteria
    /// </summary>
    public void SetFiltersForKey(string key, List<PageableDataFilterDefinition> filters){
        if (Filters.ContainsKey(key)){
            // Replaces the whole list for the key rather than merging into it.
            Filters[key] = filters;
        } else {
            Filters.Add(key, filters);
        }
    }

    public void ClearFilters(){
        filters = null;
    }

    public PageableDataFilterDefinition FilterForValue( string value){
        // Returns the first definition holding the value under any key. If several do, which one
        // is returned depends on dictionary enumeration order.
        foreach( KeyValuePair<string, List<PageableDataFilterDefinition>> entry in Filters ){
            foreach( PageableDataFilterDefinition filter in entry.Value ){
                if( filter.HasValue(value)){
                    return filter;
                }
            }
        }
        return null;
    }

    #region Setting variations

    public void AddFilter(string filterKey, PageableDataFilterDefinition filter){
        if (Filters.ContainsKey(filterKey)){
            // There is no duplicate check: adding an equal definition twice leaves two entries.
            Filters[filterKey].Add(filter);
        } else {
            List<PageableDataFilterDefinition> definitions = new List<PageableDataFilterDefinition>();
            Filters.Add(filterKey, definitions);
            Filters[filterKey].Add(filter);
        }
    }
    public void RemoveFilter(string filterKey, PageableDataFilterDefinition filter){
        if (Filters.ContainsKey(filterKey)){
            // List.Remove uses the name-based Equals, so this removes the first definition with
            // the same friendly name.
            Filters[filterKey].Remove(filter);
        } else {
            Debug.LogError("No filter key "+filterKey+ " found in PageableDataFilters");
        }
    }

    public bool ContainsFilter( PageableDataFilterDefinition filter ){
        foreach( KeyValuePair<string, List<PageableDataFilterDefinition>> entry in Filters ){
            foreach( PageableDataFilterDefinition existingFilter in entry.Value ){
                if( existingFilter.Equals(filter) ){
                    return true;
                }
            }
        }
        return false;
    }

    #endregion

}
