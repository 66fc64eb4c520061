/*
 * Supplies new random GUIDs as strings in the default hyphenated form.
 */
using System;

public static class ModelExtensions
{
  public static string NewGuid()
  {
    return Guid.NewGuid().ToString();
  }
}
