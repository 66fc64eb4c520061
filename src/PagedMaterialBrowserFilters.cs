/*
 * Drives a filter bar with one dropdown button per filter key, a tag grid listing the values of
 * the open key, and a highlighted strip of the values the user has chosen. SetupFilters rebuilds
 * the dropdowns from a PageableDataFilters. Opening a dropdown fills the tag grid, and toggling a
 * tag adds or removes that value in selectedFilters, creates or destroys its highlighted copy, and
 * raises OnFilterKeyChanged with that key's current selection. Clearing a highlighted button
 * unselects the matching tag and raises the same event. The tag panel slides in and out by
 * tweening the vertical layout's top padding.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PagedMaterialBrowserFilters : MonoBehaviour
{
    /// <summary>
    /// Raised after a tag or a highlighted button changes; the list is selectedFilters' current
    /// entry for that key, not every available value.
    /// </summary>
    public delegate void FilterKeyChanged(string filterName, List<PageableDataFilterDefinition> filters);
    public event FilterKeyChanged OnFilterKeyChanged;

    /// <summary>
    /// Raised only by ClearAllFilterTags; per-key events are not sent for the values it clears.
    /// </summary>
    public delegate void FiltersAllCleared();
    public event FiltersAllCleared OnFiltersAllCleared;

    public RectTransform FilterTagVerticalPanel;
    public RectTransform FilterTagPanelGrid;
    
    public UnityEngine.UI.VerticalLayoutGroup FilterTagVerticalLayout;

    public GameObject FilterDropdownGrid;
    public GameObject FilterDropdownButtonPrefab;
    public GameObject FilterOverlayPanel;

    public GameObject FilterTagPanel;
    public GameObject FilterTagDivider;
    public GameObject FilterTagGrid;
    public GameObject FilterTagButtonPrefab;

    public GameObject FilterTagHighlightedPanel;
    public GameObject FilterTagHighlightedGrid;
    public GameObject FilterTagHighlightedButtonPrefab;
    public ScrollRect FilterTagHighlightedScrollRect;

    PageableDataFilters pageableDataFilters;
    /// <summary>
    /// Empty means no dropdown is open; FilterDropdownSelected compares a pressed key against it to
    /// decide between closing and switching.
    /// </summary>
    string filterDropdownSelectedKey;//the key for the filter currently active
    Vector2 OnscreenFilterAnchoredPosition;
    Vector2 OffscreenFilterAnchoredPosition;
    Vector2 OffscreenFilterAnchoredPositionWithTags;
    /// <summary>
    /// The user's chosen values per key, kept apart from pageableDataFilters, which holds every
    /// value that can be chosen.
    /// </summary>
    PageableDataFilters selectedFilters = new PageableDataFilters();
    // Use this for initialization
    void OnEnable()
    {
        // Starts hidden; ShowFilterTagPanel(false) deactivates the tag panel only when its hide
        // tween completes.
        FilterTagDivider.SetActive(false);
        ShowFilterTagPanel(false);
        ShowDivider(false);
    }

    /// <summary>
    /// Resets both the selection state and every generated button but raises no event, unlike
    /// ClearAllFilterTags.
    /// </summary>
    public void ClearAllFilterDropdownsAndTags()
    {
        selectedFilters.ClearFilters();
        filterDropdownSelectedKey = string.Empty;
        DestroyAllDropdownFilterButtons();
        DestroyAllFilterTagButtons();
        DestroyAllFilterTagHighlightedButtons();
        ShowFilterTagPanel(false);

        FilterOverlayPanel.SetActive(false);
        FilterTagHighlightedPanel.SetActive(false);
        ShowDivider(false);
    }

    public void SetupFilters(PageableDataFilters _pageableDataFilters)
    {
        // Clearing first keeps dropdowns and selections from an earlier filter set from mixing
        // with the new one.
        ClearAllFilterDropdownsAndTags();

        pageableDataFilters = _pageableDataFilters;
        foreach (var filterValues in pageableDataFilters.Filters)
        {
            CreateFilterDropdownButton(filterValues.Key, FilterDropdownGrid, FilterDropdownButtonPrefab);
        }
    }

    void DestroyAllDropdownFilterButtons()
    {
        foreach (Transform child in FilterDropdownGrid.transform)
        {
            // Destroy takes effect at the end of the frame, so these children still count as
            // children until then.
            GameObject.Destroy(child.gameObject);
        }
    }

    void DestroyAllFilterTagButtons()
    {
        foreach (Transform child in FilterTagGrid.transform)
        {
            Destroy(child.gameObject);
        }
    }

    void AddAllFilterTagButtons(string filterKey)
    {
        var filterValues = pageableDataFilters.Filters[filterKey];

        //sort in alphabetical order
        var sortedFilterValues = filterValues.OrderBy(filter => filter.FriendlyName).ToList();
        if (filterValues.Count > 0)
        {
            foreach (var filter in sortedFilterValues)
            {
                bool selected = false;
                // Restores the selected look for values chosen earlier, so closing and reopening a
                // key keeps its tags marked.
                if (selectedFilters.ContainsFilter(filter))
                {
                    selected = true;
                }
                CreateFilterTagButton(filterKey, filter, FilterTagGrid, FilterTagButtonPrefab, selected);
            }
        }
        else
        {
            // An empty value list leaves the grid empty and only logs.
            Debug.LogError("no filterValues found for filterKey " + filterKey);
        }
    }

    void CreateFilterDropdownButton(string filterName, GameObject filterDropdownGrid, GameObject filterDropdownButtonPrefab)
    {
        GameObject filterButtonGameObject = GameObject.Instantiate(filterDropdownButtonPrefab) as GameObject;
        filterButtonGameObject.transform.SetParent(filterDropdownGrid.transform);

        // SetParent keeps the world transform by default, so scale, position and rotation are
        // reset to sit cleanly in the grid's layout.
        filterButtonGameObject.transform.localScale = Vector3.one;
        filterButtonGameObject.transform.localPosition = Vector3.zero;
        filterButtonGameObject.transform.localRotation = Quaternion.identity;
        FilterDropdownButton filterButton = filterButtonGameObject.GetComponent<FilterDropdownButton>() as FilterDropdownButton;
        filterButton.OnButtonPressed += FilterDropdownSelected;
        filterButton.SetName(filterName);
    }

    void FilterDropdownSelected(string filterKey, FilterDropdownButton filterDropdownButton)
    {
        // check if this filter is currently active
        if (filterDropdownSelectedKey == filterKey)
        {// if currently active then deselect
            filterDropdownSelectedKey = string.Empty;
            ShowFilterTagPanel(false);
            ShowDivider(false);
            FilterOverlayPanel.SetActive(false);
            filterDropdownButton.ShowUnselected();
        }
        else
        {
            filterDropdownSelectedKey = filterKey;
            // Every dropdown is reset before the pressed one is marked, so only one ever shows as
            // selected.
            FilterDropdownButton[] filterDropdownButtons = FilterDropdownGrid.GetComponentsInChildren<FilterDropdownButton>();
            foreach (FilterDropdownButton button in filterDropdownButtons)
            {
                button.ShowUnselected();
            }
            filterDropdownButton.ShowSelected();
            // Fills and lays out the grid before the slide-in reads FilterTagPanelGrid's height
            // for its starting offset.
            ChangeFilterMode(filterKey);
            ShowFilterTagPanel(true);
            FilterOverlayPanel.SetActive(true);
            // Runs after the tag panel is activated, so the divider can appear when the strip has
            // tags.
            UpdateDisplayFilterTagHighlightedPanel();
        }
    }

    void CreateFilterTagButton(string filterKey, PageableDataFilterDefinition filter, GameObject filterPanelGrid, GameObject filterButtonPrefab, bool selected = false)
    {
        GameObject filterButtonGameObject = GameObject.Instantiate(filterButtonPrefab) as GameObject;
        filterButtonGameObject.transform.SetParent(filterPanelGrid.transform);

        filterButtonGameObject.transform.localScale = Vector3.one;
        filterButtonGameObject.transform.localPosition = Vector3.zero;
        filterButtonGameObject.transform.localRotation = Quaternion.identity;
        FilterTagButton filterButton = filterButtonGameObject.GetComponent<FilterTagButton>() as FilterTagButton;
        // The tag button reports its key, its definition and its new selected state back through
        // FilterTagSelected.
        filterButton.OnButtonPressed += FilterTagSelected;
        filterButton.FilterKey = filterKey;

        filterButton.SetName(filter.FriendlyName);
        filterButton.PageableDataFilterDefinition = filter;
        filterButton.IsSelected = selected;
    }
    void SetFilterTagButton(PageableDataFilterDefinition filter, bool selected)
    {
        // Only tags in the currently shown grid are touched; a value from another key has no
        // button here and is restored from selectedFilters the next time AddAllFilterTagButtons
        // builds that key.
        FilterTagButton[] filterTagButtons = FilterTagGrid.transform.GetComponentsInChildren<FilterTagButton>();
        foreach (FilterTagButton filterTagButton in filterTagButtons)
        {
            if (filterTagButton.PageableDataFilterDefinition == filter)
            {
                filterTagButton.IsSelected = selected;
            }
        }
    }
    void AddOrRemoveFilterTag(string filterKey, PageableDataFilterDefinition pageableDataFilterDefinition, bool isSelected)
    {
        if (isSelected)
        {
            selectedFilters.AddFilter(filterKey, pageableDataFilterDefinition);
            CreateFilterTagHighlightedButton(filterKey, pageableDataFilterDefinition, FilterTagHighlightedGrid, FilterTagHighlightedButtonPrefab);
            // Waits 0.1 s before scrolling the strip to its right end (1), where the new
            // highlighted button was appended.
            LeanTween.delayedCall(0.1f, () => {
                FilterTagHighlightedScrollRect.horizontalNormalizedPosition = 1f;
            });
        }
        else
        {
            selectedFilters.RemoveFilter(filterKey, pageableDataFilterDefinition);
            DestroyFilterTagHighlightedButton(pageableDataFilterDefinition);
        }

        UpdateDisplayFilterTagHighlightedPanel();
    }

    /// <summary>
    /// The strip shows only while it holds at least one button, and the divider only while both the
    /// strip and the tag panel are active.
    /// </summary>
    void UpdateDisplayFilterTagHighlightedPanel()
    {
        //count the number of active filters
        FilterTagHighlightedButton[] uiTags = FilterTagHighlightedGrid.transform.GetComponentsInChildren<FilterTagHighlightedButton>();
        if (uiTags.Length > 0)
        {
            FilterTagHighlightedPanel.SetActive(true);
            ShowDivider(FilterTagPanel.activeSelf);
        }
        else
        {
            FilterTagHighlightedPanel.SetActive(false);
            ShowDivider(false);
        }
        // Rebuilds now so the vertical panel's height matches the strip's new visibility in this
        // frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(FilterTagVerticalPanel);
    }

    void FilterTagSelected(string filterKey, PageableDataFilterDefinition pageableDataFilterDefinition, bool isSelected)
    {
        // Updates selectedFilters before the event, so listeners receive the list that already
        // includes or excludes this value.
        AddOrRemoveFilterTag(filterKey, pageableDataFilterDefinition, isSelected);

        if (OnFilterKeyChanged != null)
        {
            var sFilters = selectedFilters.Filters[filterKey];
            OnFilterKeyChanged(filterKey, sFilters);
        }
    }

    /// <summary>
    /// Unselects everything but keeps the dropdowns and the tag grid in place.
    /// </summary>
    public void ClearAllFilterTags()
    {
        // Only the selection is cleared; the open dropdown key stays set.
        selectedFilters.ClearFilters();

        DestroyAllFilterTagHighlightedButtons();
        FilterTagHighlightedPanel.SetActive(false);
        FilterTagButton[] filterTagButtons = FilterTagGrid.transform.GetComponentsInChildren<FilterTagButton>();
        foreach (FilterTagButton filterTagButton in filterTagButtons)
        {
            // Buttons are kept and only unselected, so the grid for the open key stays visible.
            filterTagButton.IsSelected=false;
        }

        if (OnFiltersAllCleared != null)
        {
            OnFiltersAllCleared();
        }
    }

    void DestroyAllFilterTagHighlightedButtons()
    {
        foreach (Transform child in FilterTagHighlightedGrid.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
    }

    void CreateFilterTagHighlightedButton(string filterKey, PageableDataFilterDefinition filter, GameObject filterPanelGrid, GameObject filterButtonPrefab)
    {
        GameObject filterButtonGameObject = GameObject.Instantiate(filterButtonPrefab) as GameObject;
        filterButtonGameObject.transform.SetParent(filterPanelGrid.transform);

        filterButtonGameObject.transform.localScale = Vector3.one;
        filterButtonGameObject.transform.localPosition = Vector3.zero;
        filterButtonGameObject.transform.localRotation = Quaternion.identity;
        FilterTagHighlightedButton filterButton = filterButtonGameObject.GetComponent<FilterTagHighlightedButton>() as FilterTagHighlightedButton;
        // Clearing this button from the strip goes through OnFilterTagHighlightedButtonCleared,
        // not FilterTagSelected.
        filterButton.OnFilterTagCleared += OnFilterTagHighlightedButtonCleared;
        filterButton.FilterKey = filterKey;
        filterButton.SetName(filter.FriendlyName);
        filterButton.PageableDataFilterDefinition = filter;
    }
    void DestroyFilterTagHighlightedButton(PageableDataFilterDefinition filter)
    {
        FilterTagHighlightedButton[] filterTagHighlightedButtons = FilterTagHighlightedGrid.transform.GetComponentsInChildren<FilterTagHighlightedButton>();
        foreach (FilterTagHighlightedButton filterTagHighlightedButton in filterTagHighlightedButtons)
        {
            if (filterTagHighlightedButton.PageableDataFilterDefinition == filter)
            {
                // Detaching first matters because Destroy waits until the frame ends;
                // UpdateDisplayFilterTagHighlightedPanel, run right after, would otherwise still
                // count this button.
                filterTagHighlightedButton.transform.parent = null;
                GameObject.Destroy(filterTagHighlightedButton.gameObject);
                // Stops at the first match, as each selection creates one highlighted button.
                break;
            }
        }
    }

    void ChangeFilterMode(string filterKey)
    {
        DestroyAllFilterTagButtons();
        AddAllFilterTagButtons(filterKey);

        LayoutRebuilder.ForceRebuildLayoutImmediate(FilterTagVerticalPanel);
    }

    /// <summary>
    /// Mirrors unselecting a tag from the strip side: removes the highlighted copy, unmarks the tag
    /// if its key is open, updates selectedFilters and notifies listeners.
    /// </summary>
    void OnFilterTagHighlightedButtonCleared(string filterKey, PageableDataFilterDefinition filter)
    {
        DestroyFilterTagHighlightedButton(filter);
        SetFilterTagButton(filter, false);

        selectedFilters.RemoveFilter(filterKey, filter);

        if (OnFilterKeyChanged != null)
        {
            OnFilterKeyChanged(filterKey, selectedFilters.Filters[filterKey]);
        }
        UpdateDisplayFilterTagHighlightedPanel();
    }

    /// <summary>
    /// Closes the open dropdown but keeps every selection and the highlighted strip.
    /// </summary>
    public void HideUnnecessaryFilterPanels()
    {
        ShowFilterTagPanel(false);
        filterDropdownSelectedKey = string.Empty;
        FilterDropdownButton[] filterDropdownButtons = FilterDropdownGrid.GetComponentsInChildren<FilterDropdownButton>();
        foreach (FilterDropdownButton button in filterDropdownButtons)
        {
            button.ShowUnselected();
        }
        FilterOverlayPanel.SetActive(false);
        UpdateDisplayFilterTagHighlightedPanel();
    }

    /// <summary>
    /// The off-screen position is the current one raised by the panel's height, e.g. (0, -50) with
    /// height 200 gives (0, 150); the panel is moved there, and the with-tags copy keeps that x but
    /// fixes y at 115.
    /// </summary>
    void SaveFilterDropdownAnchoredPosition()
    {
        Debug.Log("FilterTagVerticalPanel.anchoredPosition = " + FilterTagVerticalPanel.anchoredPosition);
        Debug.Log("FilterTagVerticalPanel.height = " + FilterTagVerticalPanel.rect.height);
        OnscreenFilterAnchoredPosition = FilterTagVerticalPanel.anchoredPosition;
        OffscreenFilterAnchoredPosition = new Vector2(FilterTagVerticalPanel.anchoredPosition.x, FilterTagVerticalPanel.anchoredPosition.y + FilterTagVerticalPanel.rect.height);
        Debug.Log("OnscreenFilterAnchoredPosition = " + OnscreenFilterAnchoredPosition);
        Debug.Log("OffscreenFilterAnchoredPosition = " + OffscreenFilterAnchoredPosition);
        FilterTagVerticalPanel.anchoredPosition = OffscreenFilterAnchoredPosition;
        OffscreenFilterAnchoredPositionWithTags = FilterTagVerticalPanel.anchoredPosition;
        OffscreenFilterAnchoredPositionWithTags.y = 115f;
    }

    void ShowDivider(bool value)
    {
        FilterTagDivider.SetActive(value);
    }

    void UpdateFilterPanelPositionCallback(float value)
    {
        // Padding is an int, so each tweened value is truncated toward zero.
        FilterTagVerticalLayout.padding.top = (int)value;
    }
    void ShowFilterTagPanel(bool value)
    {
        if (value)
        {
            // A top padding of minus the grid's height pushes the content up out of view, then
            // tweens to 0 over 0.314 s, e.g. a 180-high grid slides from -180 to 0.
            FilterTagVerticalLayout.padding.top = -(int)FilterTagPanelGrid.sizeDelta.y;
            FilterTagPanel.SetActive(true);
            LeanTween.value(FilterTagVerticalPanel.gameObject, UpdateFilterPanelPositionCallback, (int)-FilterTagPanelGrid.sizeDelta.y, 0f, 0.314f).setEase(LeanTweenType.easeOutQuad)
                .setOnComplete(() =>
                {

                });
        }
        else
        {
            // Hiding tweens from 0 to minus the vertical panel's own height, then deactivates the
            // panel and resets padding to 0 so the next show starts clean.
            LeanTween.value(FilterTagVerticalPanel.gameObject, UpdateFilterPanelPositionCallback, 0f, -(int)FilterTagVerticalPanel.sizeDelta.y, 0.314f).setEase(LeanTweenType.easeInQuad)
                .setOnComplete(() =>
                {
                    FilterTagPanel.SetActive(false);
                    FilterTagVerticalLayout.padding.top = 0;
                });
        }
    }
}
