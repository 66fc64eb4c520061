// Stand-in for UnityEngine.CrashReport: there are never any crash reports.
using System;

namespace UnityEngine
{
    public sealed class CrashReport
    {
        public readonly DateTime time;
        public readonly string text;

        public static CrashReport[] reports => new CrashReport[0];
    }
}
