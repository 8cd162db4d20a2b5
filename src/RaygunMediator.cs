using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Mindscape.Raygun4Unity;
using System.Text.RegularExpressions;

/// <summary>
/// Sends Unity errors and exceptions to Raygun, at most 8 per session, adding tags and custom data
/// about the game's state.
/// </summary>
public class RaygunMediator : IDisposable
{
    private bool isDisposed;
    private int exceptionCount;
    private string firstExceptionName;
    private string nextErrorInfo;
    public event Action<string, string, IList<string>, Dictionary<string, string>> ErrorSent;

    /// <summary>
    /// The 8th report is sent and tagged circuit-breaker; after that every error is only logged.
    /// </summary>
    private readonly int maxExceptionCount = 8;

    public RaygunMediator()
    {
        if (PlatformSpecifics.UsesRaygun())
            Application.logMessageReceived += HandleException;
    }

    /// <summary>
    /// The extra info goes into the custom data of the report sent for this error, then is cleared.
    /// </summary>
    public void LogError(string msg, string extraInfo)
    {
        nextErrorInfo = extraInfo;
        Debug.LogError(msg);

        // send extra details to console.
        Debug.LogWarning(extraInfo);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~RaygunMediator()
    {
        Dispose(false);
    }

    private void Dispose(bool disposing)
    {
        if (isDisposed)
            return;

        Application.logMessageReceived -= HandleException;

        isDisposed = true;
    }

    void HandleException(string message, string stackTrace, LogType type)
    {
        if (type != LogType.Exception && type != LogType.Error)
            return;

        if (exceptionCount == maxExceptionCount)
        {
            Debug.Log("ignoring error");
            return;
        }

        exceptionCount++;

        // A new client is made for each report.
        RaygunClient raygun = new RaygunClient("YOUR_RAYGUN_API_KEY");

        List<string> tags = new List<string>();
        Dictionary<string, string> userCustomData = new Dictionary<string, string>();

        try
        {
            // set general details            
            raygun.ApplicationVersion = InstanceInfo.PlatformIndependentVersion;

            // set user details
            InstanceInfo info = SingletonBehaviour<GameManager>.HasInstance ? SingletonBehaviour<GameManager>.Instance.info : null;
            if(info != null)
            {
                raygun.UserInfo = new Mindscape.Raygun4Unity.Messages.RaygunIdentifierMessage(info.UserID)
                {
                    Identifier = info.UserID,
                    UUID = info.OriginalUserID
                };

                if (info.IsCloudBuild)
                    tags.Add(info.BuildNumber);

                if (info.IsFirstInstall)
                    tags.Add("first-install");
            }
            
            tags.Add(SingletonBehaviour<UIManager>.HasInstance ? SingletonBehaviour<UIManager>.Instance.latestInstantiatedScreenPrefab : "unknown screen");
            tags.Add(SingletonBehaviour<Match>.HasInstance ? "in-match" : "in-menu");

            tags.Add(Application.platform.ToString());

            if (info == null)
                tags.Add("no-info");

            tags.Add("release");

            if (SingletonBehaviour<GameManager>.HasInstance
                && SingletonBehaviour<GameManager>.Instance.phantasmMediator.CalculateIsDevDevice())
				tags.Add ("dev-device");

            // add custom data
            if (!string.IsNullOrEmpty(firstExceptionName))
                userCustomData["first-exception-name"] = firstExceptionName;

            // The first report gets its own tag, and its message is kept and attached to every
            // later report.
            if (exceptionCount == 1)
            {
                tags.Add("is-first-exception");
            }

            userCustomData["exception-index"] = exceptionCount.ToString();

            bool isCircuitBreaker = exceptionCount == maxExceptionCount;
            if (isCircuitBreaker)
            {
                // setting this tag too much would be self-defeating. It would give us important ex counts, but that wouldn't matter too much
                // because we wouldn't be showing raygun errors at that point.
                tags.Add("circuit-breaker");
                Debug.Log("tagging last error before circuit breaker");
            }
        }
        catch (Exception e)
        {
            // we'll ignore this, but keep what went wrong with raygun itself in the custom data.
            userCustomData["exception-on-log"] = e.ToString();
            // Returning here still runs the finally block, so the report is sent even when
            // gathering details fails.
            return;
        }
        finally
        {
            // this creates an error message that's less useful for grouping errors in Raygun, because it all goes to one group,
            // but it allows us to aggregate errors that are really the same. We should refine this (remove pointers from 
            // the actual message instead of from the entire thing like we're doing now).
            if (message.Contains("NullReferenceException") && stackTrace != null)
                message += " $" + stackTrace.GetHashCode() + "$";

            if (!string.IsNullOrEmpty(nextErrorInfo))
            {
                userCustomData["extra"] = nextErrorInfo;
                nextErrorInfo = null;
            }

            // Receipt text is taken out of the message and kept only in the custom data.
            if (message.Contains("kvs.veldenia.com") || message.Contains("kvs.dorlenex.com"))
            {
                // remove personal receipt data from error messages, as receipt data is sensitive data
                var rgx = new Regex("receipt_(.*)");
                var m = rgx.Match(message);
                if (m.Success)
                    userCustomData["receipt"] = m.Groups[1].Value;
                message = rgx.Replace(message, "receipt_XXX");

                var rgx2 = new Regex("Error reaching verify server with [^:]*:");
                message = rgx2.Replace(message, "Error reaching verify server with XXX:");
            }
            // IP addresses that follow a slash are masked so they do not end up in the message.
            var rgx3 = new Regex(@"/\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}");
            message = rgx3.Replace(message, "[ip address]");

            if (message.Contains("SpawnPool BoardElements"))
            {
                // Point values in floater names are masked so these errors group together.
                var rgx4 = new Regex("Floater \"[0-9]+pts\"");
                message = rgx4.Replace(message, "Floater \"X\"");
            }

            // filter logs that have too much data that employees don't need to see.
            string badSSLStart = "You are trying to load data from a www stream which had the following error when downloading";
            Debug.Log("preparing to send error");
            // Long stream errors keep only their fixed opening as the message; the rest goes into
            // the custom data.
            if (message.StartsWith(badSSLStart))
            {
                Debug.Log("found bad ssl msg");
                userCustomData["verbose"] = message.Substring(badSSLStart.Length).Trim();
                message = badSSLStart;
            }

            // finally send the error
            raygun.Send(message, stackTrace, tags, userCustomData);
            if(ErrorSent != null)
            {
                ErrorSent(message, stackTrace, tags, userCustomData);
            }

            if (exceptionCount == 1)
            {
                firstExceptionName = message;
            }
        }
        
    }
}
