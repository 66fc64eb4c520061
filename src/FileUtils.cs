using System;
using System.Collections;
using System.IO;

/// <summary>
/// File helpers for the app's assets, e.g. copying a default project's files from the streaming
/// assets to the app's data folder.
/// </summary>
public class FileUtils : Singleton<FileUtils>
{
    /// <summary>
    /// Copies a file, reporting success to onDone (may be null). An existing destination is kept,
    /// and counts as copied, unless overwrite is set.
    /// </summary>
    public IEnumerator CopyAsset(string sourcePath, string destinationPath, Action<bool> onDone, bool overwrite)
    {
        bool copied;
        try
        {
            if (!overwrite && File.Exists(destinationPath))
            {
                copied = true;
            }
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
                File.Copy(sourcePath, destinationPath, true);
                copied = true;
            }
        }
        catch (IOException)
        {
            copied = false;
        }

        if (onDone != null)
        {
            onDone(copied);
        }
        yield break;
    }
}
