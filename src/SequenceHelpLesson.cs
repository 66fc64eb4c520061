/// <summary>
/// Step indices of the help sequences, named after their lesson part and step.
/// </summary>
public static class SequenceHelpLesson
{
    public const int Part1_1 = 0;
}
