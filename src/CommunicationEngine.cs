/*
 * Sends one HTTP request with Unity's WWW and waits for it on a coroutine started through the
 * MonoBehaviour given to the constructor. PostJsonData must itself be run as a coroutine. It
 * reports through the callback as (text, failed): (null, true) after a 30 second timeout, (error,
 * true) on a request error, and (body, false) on success.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

public class CommunicationEngine
{
    public class WWWData
    {
        public WWW www;
        public bool IsError;
        public bool IsTimeOut;
    }

    MonoBehaviour executor;
    public CommunicationEngine(MonoBehaviour exec)
    {
        executor = exec;
    }

    public IEnumerator PostJsonData(string url, string json_data, System.Action<string, bool> result_callback)
    {
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]url:{3} json:{4}",
            DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, url, json_data));

        WWWData www_data = new WWWData();
        // A JSON body makes this a POST with a JSON Content-Type header, while a null body makes a
        // plain GET.
        if (json_data != null)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Content-Type"] = "application/json";

            byte[] body = System.Text.Encoding.UTF8.GetBytes(json_data);

            www_data.www = new WWW(url, body, headers);
        }
        else
        {
            www_data.www = new WWW(url);
        }

        yield return executor.StartCoroutine(wwwProgressTimeOut(www_data, 30.0f));
        if (www_data.IsTimeOut)
        {
            if (result_callback != null)
                result_callback(null, true);
        }
        else if (www_data.IsError)
        {
            HelperTools.DebugLog(www_data.www.error);

            if (result_callback != null)
                result_callback(www_data.www.error, true);
        }
        else
        {
            HelperTools.DebugLog(www_data.www.text);

            if (result_callback != null)
                result_callback(www_data.www.text, false);
        }
    }

    IEnumerator wwwProgressTimeOut(WWWData www_data, float time_out)
    {
        float time_counter = 0.0f;
        while (true)
        {
            // Unscaled time keeps the timeout running while Time.timeScale is zero.
            time_counter += Time.unscaledDeltaTime;

            // Completion is checked before the timeout, so a request that finishes in the frame
            // the limit is reached counts as done.
            if (www_data.www.isDone)
            {
                if (www_data.www.error != null)
                {
                    www_data.IsError = true;
                }
                break;
            }
            else if (Mathf.Clamp(time_counter / time_out, 0.0f, 1.0f) == 1.0f)
            {
                www_data.IsTimeOut = true;
                break;
            }
            yield return null;
        }
    }

}
