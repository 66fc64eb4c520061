/*
 * Times labelled sections of code by keeping one stack of start ticks per label, so nested or
 * recursive starts of the same label pair with their ends last-in, first-out. Each end adds one
 * call and the elapsed ticks to that label's totals. The label defaults to the calling member's
 * name, so a start and its end must come from the same member or pass the same label. PrintProfile
 * turns the totals into milliseconds and logs them all as one message.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

/// <summary>
/// Times labelled sections of code (by default the calling method) and prints the totals
/// </summary>
public class Profiler : Singleton<Profiler>
{
    private class Section
    {
        public int Calls;
        public long Ticks;
    }

    private readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
    private readonly Dictionary<string, Stack<long>> openSections = new Dictionary<string, Stack<long>>();
    private readonly Dictionary<string, Section> sections = new Dictionary<string, Section>();

    public void LogMethodStart([CallerMemberName] string label = "")
    {
        Stack<long> starts;
        if (!openSections.TryGetValue(label, out starts))
        {
            starts = new Stack<long>();
            openSections.Add(label, starts);
        }
        starts.Push(clock.ElapsedTicks);
    }

    public void LogMethodEnd([CallerMemberName] string label = "")
    {
        Stack<long> starts;
        // An end with no open start of its label is ignored and counts no call.
        if (!openSections.TryGetValue(label, out starts) || starts.Count == 0)
        {
            return;
        }

        Section section;
        if (!sections.TryGetValue(label, out section))
        {
            section = new Section();
            sections.Add(label, section);
        }
        section.Calls++;
        section.Ticks += clock.ElapsedTicks - starts.Pop();
    }

    public void PrintProfile()
    {
        StringBuilder profile = new StringBuilder("Profile:");
        foreach (KeyValuePair<string, Section> entry in sections)
        {
            // Ticks become milliseconds through the stopwatch frequency: at 10,000,000 ticks per
            // second, 25,000,000 ticks give 2500.00 ms.
            double ms = entry.Value.Ticks * 1000.0 / System.Diagnostics.Stopwatch.Frequency;
            profile.Append("\n" + entry.Key + ": " + entry.Value.Calls + " calls, " + ms.ToString("F2") + " ms");
        }
        Debug.Log(profile.ToString());
    }
}
