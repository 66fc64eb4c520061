/// <summary>
/// Decides whether a surface may stay where it was just moved.
/// </summary>
public interface IMovementConstraintDelegate
{
    /// <summary>
    /// This runs after the move has been made, and false means the surface may not stay there.
    /// </summary>
    bool ValidateMove();
}
