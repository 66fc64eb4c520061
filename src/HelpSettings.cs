using System;
using UnityEngine;
using System.Xml.Serialization;
using IO.Swagger.Model;

/// <summary>
/// Container for all the settings used to present help content.
/// </summary>
[Serializable]
public class HelpSettings
{
	/// <summary>
	/// The is help mode enabled or disabled.
	/// </summary>
	public bool IsHelpOn;

	/// <summary>
	/// Tracks the number of times the app has saved the scene
	/// </summary>
	public int NumAppEditsShowShareDialog;
}
