// Stand-in for NativeShare: the device's share sheet. Nothing is shown; each Share call is recorded
// in the HOST list Shares.
using System.Collections.Generic;

public static class NativeShare
{
    // HOST: one recorded Share call.
    public sealed class Request
    {
        public string Body;
        public string FilePath;
        public string Url;
        public string Subject;
    }

    // HOST: the Share calls so far, oldest first.
    public static readonly List<Request> Shares = new List<Request>();

    public static void Share(string body, string filePath, string url, string subject)
    {
        Shares.Add(new Request { Body = body, FilePath = filePath, Url = url, Subject = subject });
    }
}
