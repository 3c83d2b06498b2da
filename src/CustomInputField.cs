/*
 * Keeps a multi-line input field focused every frame and upper-cases typed letters. Enter acts as
 * submit: the text typed so far is checked against a region code ("STS" turns stsText green), the
 * field is emptied and the newline is dropped.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomInputField : MonoBehaviour {

	InputField inputField;

	public Text stsText;

	void Start ()
	{
		inputField = GetComponent<InputField> ();
		inputField.lineType = InputField.LineType.MultiLineNewline;
		inputField.onValidateInput += InputValidate;

		inputField.Select();
		inputField.ActivateInputField();

	}
	void LateUpdate()
	{
		inputField.ActivateInputField();
	}

	char InputValidate (string currentText, int currentIndex, char addedChar)
	{
		if (addedChar == '\n')
		{
			CheckRegionInputName(currentText);
			inputField.text = "";
			// Returning '\0' tells InputField not to insert the newline.
			return '\0';
		}
		else
		{	
			if (char.IsLetter(addedChar)) {
				return char.ToUpper(addedChar);
			}
			return addedChar;
		}

	}

	void CheckRegionInputName(string _txt)
	{
		Debug.Log(_txt+ "   region code input");
		if (_txt == "STS") {
			stsText.color = Color.green;
			Debug.Log("STORM THE STRATOSPHERE got selected, run command");
		}

	}
}
