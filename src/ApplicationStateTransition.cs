/// <summary>
/// One step of the app's navigation: the view left, the view shown and the direction.
/// ApplicationModel keeps the FORWARD ones on its stack and reverses them to go back.
/// </summary>
public class ApplicationStateTransition
{
    public enum ApplicationStateTransitionDirection
    {
        FORWARD,
        BACK,
        NOOP
    }

    public ViewController FromViewController { get; set; }

    public ViewController ToViewController { get; set; }

    public ApplicationStateTransitionDirection Direction { get; set; }

    public bool PushOntoStack { get; set; }

    /// <summary>
    /// Turns this transition into the one that undoes it: the views swap and FORWARD becomes BACK
    /// (and BACK becomes FORWARD). The NOOP that opened the home view becomes BACK too: undoing it
    /// leaves the app.
    /// </summary>
    public void Reverse()
    {
        ViewController from = FromViewController;
        FromViewController = ToViewController;
        ToViewController = from;

        Direction = Direction == ApplicationStateTransitionDirection.BACK
            ? ApplicationStateTransitionDirection.FORWARD
            : ApplicationStateTransitionDirection.BACK;
    }
}
