/*
 * Limits an InputField to the digits 0-9 by filtering each typed character.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class InputFieldUintContentLimitation : MonoBehaviour {
	
	private void Start()
	{
		var inputField = GetComponent<InputField>();
		inputField.onValidateInput += Validate;
	}

		string symbols =  "0123456789";
	char Validate(string text, int charIndex, char addedChar) 
	{
		if (symbols.Contains(addedChar.ToString()))
			return addedChar;
      
		// Returning '\0' makes the InputField drop the character.
		return '\0';
	}
}
