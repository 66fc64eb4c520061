/// <summary>
/// Supplies the localization term shown by a help annotation.
/// </summary>
public interface IHelpAnnotationContentProvider
{
    string ContentForHelpById(string annotationId);
}
