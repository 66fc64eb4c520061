/*
 * Collects a user's contact details on one panel and keeps them in PlayerPrefs. A second panel
 * sends those details with a free-text message to the server. RequestInfo reloads saved details
 * and opens the message panel when all six text fields are filled, otherwise the details panel.
 * Saving stores the details and switches panels. Sending first checks connectivity; a coroutine
 * then posts the form, reads the reply as an error model and shows a timed alert. Sending, a
 * network failure and Cancel all end by destroying the dialog's object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class RequestInformationDialog : MonoBehaviour
{
	public GameObject PanelPersonalInfo;
	public InputField FirstName;
	public InputField SecondName;
	public InputField Email;
	public Dropdown Profession;
	public InputField Address;
	public InputField City;
	public InputField PostCode;
	public Dropdown Country;
	public Toggle AgreeTermsConditions;
	public Button TermsConditionsButton;
	public Toggle ReceiveNewsletter;
	public Button SaveButton;

	public GameObject PanelSendMessage;
	public Text FullName;
    public Button EditNameButton;
	public Toggle ReceiveSample;
	public InputField Message;
	public Button SendButton;

	public RectTransform PanelRectTransform;

	/// <summary>
	/// PlayerPrefs key names; renaming one makes previously saved values unreadable.
	/// </summary>
	public static string FirstName_PREF = "FirstName_PREF";
	public static string SecondName_PREF = "SecondName_PREF";
	public static string Email_PREF = "Email_PREF";
	public static string Address_PREF = "Address_PREF";
	public static string City_PREF = "City_PREF";
	public static string PostCode_PREF = "PostCode_PREF";
	public static string Profession_PREF = "Profession_PREF";
	public static string Country_PREF = "Country_PREF";
	public static string AgreeTermsConditions_PREF = "AgreeTermsConditions_PREF";
	public static string ReceiveNewsletter_PREF = "ReceiveNewsletter_PREF";

	void Start()
	{
		// On wide screens the panel fills its parent except for 20 units at the top.
		if (UIUtils.IsWideScreen())
		{
			PanelRectTransform.offsetMin = Vector2.zero;
			PanelRectTransform.offsetMax = new Vector2(0, -20);
		}
	}

	public void RequestInfo(IO.Swagger.Model.Product surfaceTreatment)
	{
		PanelPersonalInfo.SetActive(false);
		PanelSendMessage.SetActive(false);

		SetupPersonalInfoPanel();
		SetupSendMessagePanel();

		if (LoadPersonalInfo())
		{
			FullName.text = FirstName.text + " " + SecondName.text;
			PanelSendMessage.SetActive(true);
		}
		else
		{
			PanelPersonalInfo.SetActive(true);
			// Default country for incomplete details, replacing whatever LoadPersonalInfo
			// restored.
			Country.value = StaticListHelper.GetIndexFromCountryCode("US");
			Country.Select();
			Country.RefreshShownValue();
		}
	}

	/// <summary>
	/// Every text edit and the terms toggle re-evaluate the save button. Dropdown options are
	/// appended to whatever the dropdowns already hold.
	/// </summary>
	private void SetupPersonalInfoPanel()
	{
		FirstName.onValueChanged.AddListener(a => { UpdateSaveButtonState(); });
		SecondName.onValueChanged.AddListener(a => { UpdateSaveButtonState(); });
		Email.onValueChanged.AddListener(a => { UpdateSaveButtonState(); });
		Address.onValueChanged.AddListener(a => { UpdateSaveButtonState(); });
		City.onValueChanged.AddListener(a => { UpdateSaveButtonState(); });
		PostCode.onValueChanged.AddListener(a => { UpdateSaveButtonState(); });
		AgreeTermsConditions.onValueChanged.AddListener(a => { UpdateSaveButtonState(); });

		Profession.AddOptions(StaticListHelper.ProfessionList.ToList<string>());

		Country.AddOptions(StaticListHelper.GetCountriesNameList());
	}

	private void DeinitPersonalInfoPanel()
	{
		FirstName.onValueChanged.RemoveListener(a => { UpdateSaveButtonState(); });
		SecondName.onValueChanged.RemoveListener(a => { UpdateSaveButtonState(); });
		Email.onValueChanged.RemoveListener(a => { UpdateSaveButtonState(); });
		Address.onValueChanged.RemoveListener(a => { UpdateSaveButtonState(); });
		City.onValueChanged.RemoveListener(a => { UpdateSaveButtonState(); });
		PostCode.onValueChanged.RemoveListener(a => { UpdateSaveButtonState(); });
	}

	/// <summary>
	/// Profession and country are stored as a name and a code, not dropdown indices, and are mapped
	/// back through StaticListHelper on load. Toggles are stored as 0 or 1.
	/// </summary>
	private void SavePersonalInfo()
	{
		PlayerPrefs.SetString(FirstName_PREF, FirstName.text);
		PlayerPrefs.SetString(SecondName_PREF, SecondName.text);
		PlayerPrefs.SetString(Email_PREF, Email.text);
		PlayerPrefs.SetString(Address_PREF, Address.text);
		PlayerPrefs.SetString(City_PREF, City.text);
		PlayerPrefs.SetString(PostCode_PREF, PostCode.text);
		PlayerPrefs.SetString(Profession_PREF, StaticListHelper.GetProfession(Profession.value));
		PlayerPrefs.SetString(Country_PREF, StaticListHelper.GetCountryCodeFromIndex(Country.value));
		PlayerPrefs.SetInt(AgreeTermsConditions_PREF, AgreeTermsConditions.isOn == false ? 0 : 1);
		PlayerPrefs.SetInt(ReceiveNewsletter_PREF, ReceiveNewsletter.isOn == false ? 0 : 1);
	}

	/// <summary>
	/// Missing keys read as empty strings and 0, so on first use this returns false. The terms
	/// toggle and the dropdowns are restored but are not part of the completeness test.
	/// </summary>
	private bool LoadPersonalInfo()
	{
		FirstName.text = PlayerPrefs.GetString(FirstName_PREF);
		SecondName.text = PlayerPrefs.GetString(SecondName_PREF);
		Email.text = PlayerPrefs.GetString(Email_PREF);
		Address.text = PlayerPrefs.GetString(Address_PREF);
		City.text = PlayerPrefs.GetString(City_PREF);
		PostCode.text = PlayerPrefs.GetString(PostCode_PREF);
		Profession.value = StaticListHelper.GetIndexOfProfession(PlayerPrefs.GetString(Profession_PREF));
		Country.value = StaticListHelper.GetIndexFromCountryCode(PlayerPrefs.GetString(Country_PREF));
		AgreeTermsConditions.isOn = PlayerPrefs.GetInt(AgreeTermsConditions_PREF) == 0 ? false : true;
		ReceiveNewsletter.isOn = PlayerPrefs.GetInt(ReceiveNewsletter_PREF) == 0 ? false : true;

		if (string.IsNullOrEmpty(FirstName.text) || string.IsNullOrEmpty(SecondName.text) || string.IsNullOrEmpty(Email.text) || string.IsNullOrEmpty(Address.text) || string.IsNullOrEmpty(City.text) || string.IsNullOrEmpty(PostCode.text))
		{
			return false;
		}

		return true;
	}

	private void SetupSendMessagePanel()
	{
		Message.onValueChanged.AddListener(a => { UpdateSendButtonState(); });
	}

	private void DeinitSendMessagePanel()
	{
		Message.onValueChanged.RemoveListener(a => { UpdateSendButtonState(); });
	}

	/*
	 * Button handlers
	 */

	// Cancel button on both panel
	public void CancelButtonPressed()
	{
		DeinitPersonalInfoPanel();
		DeinitSendMessagePanel();

		Destroy(this.gameObject);
	}

	/// <summary>
	/// Save is enabled only when all six text fields are non-empty and the terms are accepted.
	/// </summary>
	public void UpdateSaveButtonState()
	{
		SaveButton.interactable = !(string.IsNullOrEmpty(FirstName.text) ||
									string.IsNullOrEmpty(SecondName.text) ||
									string.IsNullOrEmpty(Email.text) ||
									string.IsNullOrEmpty(Address.text) ||
									string.IsNullOrEmpty(City.text) ||
									string.IsNullOrEmpty(PostCode.text) ||
									!AgreeTermsConditions.isOn);
	}

	public void UpdateSendButtonState()
	{
		SendButton.interactable = !string.IsNullOrEmpty(Message.text);
	}

	// Save button on personal info panel
	public void SaveButtonClicked()
	{
		SavePersonalInfo();

		FullName.text = FirstName.text + " " + SecondName.text;
		PanelSendMessage.SetActive(true);
		PanelPersonalInfo.SetActive(false);
	}

	// Edit button on send message panel
	public void EditButtonClicked()
	{
		PanelSendMessage.SetActive(false);
		PanelPersonalInfo.SetActive(true);
	}

    // Send button on send message panel
	public void SendButtonClicked()
	{
		// The first callback runs when the connectivity check succeeds, the second when it fails;
		// the failure path alerts and closes the dialog.
		Singleton<InternetChecker>.Instance.CheckInternet(
			() => 
			{
				StartCoroutine(SendRequestContactInfoToServer());
			},
			() =>
			{
				Singleton<ApplicationModel>.Instance.ShowAlert("Couldn't send request. Unable to access network. Please try again later", "Ok", null, null, null);
				Teardown();
			}
		);
	}

	private void Teardown()
	{
		DeinitPersonalInfoPanel();
		DeinitSendMessagePanel();

		Destroy(this.gameObject);
	}

	IEnumerator SendRequestContactInfoToServer()
	{
		// Toggles are sent as "0" or "1". The product id comes from the project editor's current
		// selection.
		var parameters = new Dictionary<string, string>
		{
			{"firstName", FirstName.text},
			{"lastName", SecondName.text},
			{"email", Email.text},
			{"streetAddress", Address.text},
			{"city", City.text},
			{"postCode", PostCode.text},
			{"profession", StaticListHelper.GetProfession(Profession.value)},
			{"country", StaticListHelper.GetCountryCodeFromIndex(Country.value)},
			{"wantsNewsletter", ReceiveNewsletter.isOn == false ? "0" : "1"},
			{"userMessage", Message.text},
			{"wantsSample", ReceiveSample.isOn == false ? "0" : "1"},
			{"surfaceTreatmentId", Singleton<ProjectEditor>.Instance.CurrentlySelectedProduct.Id},
		};

		var www = GenieAPIUtils.ApiPostRequest("requestForInformation", parameters);

		// Waits for the request to finish before the reply is read.
		yield return www.Send();

		var success = true;

		try
		{
			string textFromServer = www.downloadHandler.text;

			Debug.Log("request contact info textFromServer = " + textFromServer);
			IO.Swagger.Model.ErrorModel error = (IO.Swagger.Model.ErrorModel)Newtonsoft.Json.JsonConvert.DeserializeObject(
				www.downloadHandler.text, typeof(IO.Swagger.Model.ErrorModel));

			// Success needs a code that is present and equal to 0. A missing or other code counts
			// as failure, as does any exception while parsing, including a null result.
			if (error.Code.HasValue && error.Code.Value == 0)
			{
			}
			else
			{
				success = false;
				Debug.LogWarning(">>>> Error sending request contact info to Server: (" + error.Code + ") " + error.Message);
			}
		}
		catch (Exception)
		{
			success = false;
			Debug.LogWarning("Failed to deserialize error");
		}

		if (success)
		{
			Singleton<ApplicationModel>.Instance.ShowTimedAlert(3, "Your enquiry has been sent, and one of our representatives will contact you shortly", null, null, null, null);
		}
		else
		{
			Singleton<ApplicationModel>.Instance.ShowTimedAlert(3, "There was a problem sending your enquiry, please try again later", null, null, null, null);
		}
		

		// The dialog closes whether or not the request succeeded.
		Teardown();
	}

	public void TermsConditionsButtonClicked()
	{
		Application.OpenURL(Singleton<ServiceConfiguration>.Instance.TermsAndConditionsURL);
	}
}
