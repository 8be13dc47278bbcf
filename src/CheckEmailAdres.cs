/*
 * Checks an email string as the user edits it. It lowercases the input first, shows green or red
 * feedback text, and shows the OK button only when both patterns match.
 */
using UnityEngine;
using System;

using UnityEngine.UI;
using System.Text.RegularExpressions;

public class CheckEmailAdres : MonoBehaviour {

    bool invalid;

    [SerializeField] private Text emailText;
    [SerializeField] private Text feedbackText;
    [SerializeField] private GameObject OkButton;

    public void handleEmailChanged(string email)
    {
        if (IsValidEmail(email.ToLower()))
        {
            feedbackText.text = "Valid Email Address";
            feedbackText.color = Color.green;
            OkButton.SetActive(true);
        } else
        {
            feedbackText.text = "Email Address not valid";
            feedbackText.color = Color.red;
            OkButton.SetActive(false);
        }
    }

    public bool IsValidEmail(string email)
	{
		// The first pattern allows only single separators between alphanumeric runs and needs a
		// 2–4 letter final label. The second pattern limits overall length to 6–100 characters.
		return Regex.IsMatch(email, @"\A[a-z0-9]+([-._][a-z0-9]+)*@([a-z0-9]+(-[a-z0-9]+)*\.)+[a-z]{2,4}\z") && Regex.IsMatch(email, @"^(?=.{1,64}@.{4,64}$)(?=.{6,100}$).*");
	}

}
