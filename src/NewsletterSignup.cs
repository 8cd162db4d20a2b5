/*
 * Checks an email address and posts it as JSON to a newsletter endpoint. SendEmail returns a
 * translated error message when the address is empty, malformed or there is no connection, and
 * otherwise sends the request, raises EmailSubmitted and returns an empty string.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
public class NewsletterSignup : MonoBehaviour
{
    /// <summary>
    /// Static and shared by all calls; matched case-insensitively.
    /// </summary>
    private static Regex s_emailValidator = new Regex("^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9])$", RegexOptions.IgnoreCase);

    private class EmailRequest
    {
        public string email;
        /// <summary>
        /// Fixed source tag sent with every request.
        /// </summary>
        public string source = "bushidobear";
    }
    public static event Action<string> EmailSubmitted;

    /// <summary>
    /// Checks run in order and the first to fail returns its message; callers treat an empty string
    /// as success.
    /// </summary>
    public static string SendEmail(string email)
    {
        Debug.Log("Got email " + email);

        if(string.IsNullOrEmpty(email))
        {
            return Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterErrorNoEmail);
        }

        bool isEmailValid = s_emailValidator.Match(email).Success;

        if(!isEmailValid)
        {
            return Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterErrorInvalidEmail);
        }

        // A missing connection monitor counts as being offline.
        if(!SingletonBehaviour<InternetConnectionMonitor>.HasInstance || !SingletonBehaviour<InternetConnectionMonitor>.Instance.IsConnected)
        {
            return Translator.Instance.Translate(Translator.TranslatorKeys.NoInternetConnection);
        }

        SendToMailchimp(email);
        
		if (EmailSubmitted != null) EmailSubmitted(email);

        return String.Empty;
    }

    private static void SendToMailchimp(string emailAddr)
    {
        var emailReq = new EmailRequest();
        emailReq.email = emailAddr;

        var json = LitJson.JsonMapper.ToJson(emailReq);

        Debug.Log("Sending email " + json);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["CONTENT-TYPE"] = "application/json";

        // WWW with post data sends a POST; the object is not kept, so no response or error is read
        // here.
        new WWW("http://kvs.studio.example/kvs/newsletter", Encoding.UTF8.GetBytes(json), headers);
    }
}
