using IO.Swagger.Model;

/// <summary>
/// A context toolbar that works on the selected product (the counter and painting toolbars).
/// Subclasses pass a changed selection on to the ProjectEditor in CallOnAssignedProductSelectionChanged.
/// </summary>
public abstract class MaterialToolbar : ContextToolbar
{
    private ProductSelection assignedProductSelection;

    public virtual ProductSelection AssignedProductSelection
    {
        get { return assignedProductSelection; }
        set { assignedProductSelection = value; }
    }

    protected abstract void CallOnAssignedProductSelectionChanged(ProductSelection newSelection);
}
