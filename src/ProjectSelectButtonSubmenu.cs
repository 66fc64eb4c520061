/*
 * Submenu for a project tile. It forwards delete and rename presses as events carrying the linked
 * ProjectSelectButton and the current project id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProjectSelectButtonSubmenu : MonoBehaviour
{
    public ProjectSelectButton ProjectSelectButton;

    public delegate void ProjectActionDelegate(ProjectSelectButton projectSelectButton, string projectId);
    public event ProjectActionDelegate OnProjectDelete;
    public event ProjectActionDelegate OnProjectRename;

    public Text DeleteButtonText;

    private string projectId;
    public string ProjectId
    {
        get
        {
            return this.projectId;
        }
        set
        {
            // Any non-null id resets the delete label to "Delete". A null id is still stored but
            // leaves the label as it was.
            this.projectId = value;
            if (this.projectId != null)
            {
                this.DeleteButtonText.text = "Delete";
            }
        }
    }

    public void DeleteButtonPressed()
    { 
        // When nothing is subscribed, a press does nothing.
        if(this.OnProjectDelete != null)
        {
            this.OnProjectDelete(this.ProjectSelectButton, this.ProjectId);
        }
    }

    public void RenameButtonPressed()
    {
        if (this.OnProjectRename != null)
        {
            this.OnProjectRename(this.ProjectSelectButton, this.ProjectId);
        }
    }
}
