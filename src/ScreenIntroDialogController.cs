/*
 * Shows a localized intro dialog for a screen key a limited number of times (currently once),
 * counting closes in PlayerPrefs under a prefix plus the key. Static fields track the one current
 * dialog, the key it shows and a close callback shared across instances. CloseDialog raises the
 * stored count and destroys the dialog. A failed internet connection removes it without counting,
 * so it can appear again later.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenIntroDialogController : MonoBehaviour
{
	protected static GameObject currentDialog;

	protected static string SCREEN_KEY_PREFIX = "IntroDialogScr";

	protected static int NUM_TIMES_DIALOG_ALLOWED = 1;

	public Text HeaderField;

	public Text BodyField;

	public Transform Dialog;

	protected string screenKey;

	protected static System.Action CloseDialogAction;

	protected static string currentlyShowing = string.Empty;

	/// <summary>
	/// Method that shows the dialog.
	/// Returns true if shown, false if the banner is not allowed to be shown again
	/// </summary>
	public static bool ShowDialog(GameObject dialogPrefab, string screenKey, string headerKey, string bodyKey, Vector2? Position = null, System.Action closeDialogAction = null)
	{
		// Asking again for the key already on screen is refused, and the visible dialog is kept.
		if (currentlyShowing == screenKey)
		{
			return false;
		}

		// For key "Paint" the stored entry is "IntroDialogScrPaint". It defaults to 0, so the
		// dialog shows, and after one close it holds 1, which meets the limit of 1.
		int numTimesDialogShown = PlayerPrefs.GetInt(SCREEN_KEY_PREFIX + screenKey, 0);
		if (numTimesDialogShown >= NUM_TIMES_DIALOG_ALLOWED)
		{
			return false;
		}

		GameObject instantiatedDialog = GameObject.Instantiate(dialogPrefab);

		var newDialogController = instantiatedDialog.GetComponent<ScreenIntroDialogController>();
		if (newDialogController == null)
		{
			Debug.LogWarning("Instantiated wrong kind of prefab. Cant show. ");
			GameObject.Destroy(instantiatedDialog);
			return false;
		}

		// An existing dialog for another key is removed only after the prefab passed the check, so
		// a wrong prefab leaves the current dialog alone.
		DestroyCurrentDialog();
		currentDialog = instantiatedDialog;
		currentlyShowing = screenKey;

		newDialogController.Setup(screenKey, headerKey, bodyKey, Position);
		// The callback is static, so each new dialog replaces the previous one's callback.
		CloseDialogAction = closeDialogAction;
		return true;
	}

	public static void DestroyCurrentDialog()
	{
		if (currentDialog != null)
		{
			GameObject.Destroy(currentDialog);
			currentDialog = null;
			currentlyShowing = string.Empty;
		}
	}

	protected static void DestroyIntro(string keyName, GameObject go)
	{
		// The dialog is destroyed and the callback run only while this key is still the one
		// recorded as showing.
		if (currentlyShowing == keyName)
		{
			GameObject.Destroy(go);
			currentlyShowing = string.Empty;
			if (CloseDialogAction != null)
			{
				CloseDialogAction();
			}
		}
	}

	protected void Setup(string screenKey, string headerKey, string bodyKey, Vector2? Position)
	{
        // Removed again in CloseDialog or OnFailedInternetConnection, whichever runs first.
        InternetChecker.OnFailedInternetConnection += OnFailedInternetConnection;
		this.screenKey = screenKey;
		if (HeaderField)
		{
			HeaderField.text = I2.Loc.ScriptLocalization.Get(headerKey);
		}

		if (BodyField)
		{
			BodyField.text = I2.Loc.ScriptLocalization.Get(bodyKey);
		}

		// Sets the world-space position, not the local or anchored position.
		if (Position != null && Dialog)
		{
			Dialog.position = Position.Value;
		}
	}

	public void CloseDialog()
	{
		InternetChecker.OnFailedInternetConnection -= OnFailedInternetConnection;
		// Increment count and store
		int numTimesDialogShown = PlayerPrefs.GetInt(SCREEN_KEY_PREFIX + screenKey, 0);
		numTimesDialogShown++;
		PlayerPrefs.SetInt(SCREEN_KEY_PREFIX + screenKey, numTimesDialogShown);
		DestroyIntro(screenKey, gameObject);
	}

    public void OnFailedInternetConnection()
    {
        // This path does not increment the PlayerPrefs count.
        ScreenIntroDialogController.DestroyCurrentDialog();
        InternetChecker.OnFailedInternetConnection -= OnFailedInternetConnection;
    }
}
