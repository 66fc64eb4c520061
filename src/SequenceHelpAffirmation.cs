/// <summary>
/// Raised when the user completes a step of a help sequence; the argument is the step index
/// (see SequenceHelpPanel.ShowCurrentStepAffirmation).
/// </summary>
public delegate void SequenceHelpAffirmation(int step);
