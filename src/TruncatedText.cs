/*
 * A Text component that cuts any assigned string longer than MaxLength, optionally appending
 * "...".
 */
using UnityEngine.UI;

public class TruncatedText : Text
{
    public int MaxLength = 25;
    public bool AddEllipsis = true;

    protected override void Start()
    {
        // Reassigning runs the overriding setter, so text set in the inspector is truncated at
        // startup.
        text = text;
    }

    public override string text
    {
        get
        {
            return base.text;
        }
        set
        {
            if (value == null)
            {
                base.text = null;
                return;
            }
            // With MaxLength 25, a 30-character string keeps its first 25 characters plus "...",
            // giving 28. The ellipsis goes beyond the limit.
            if (value.Length <= MaxLength)
            {
                base.text = value;
            }
            else
            {
                var temp = value;
                
                temp = temp.Substring(0, MaxLength);
                    
                if (AddEllipsis) temp += "...";
                
                base.text = temp;
            }
        }
    }
}
