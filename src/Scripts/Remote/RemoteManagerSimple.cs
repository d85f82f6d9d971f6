/*
 * Sends one request to url with Unity's WWW, as a GET when form is null or a POST otherwise. Call
 * starts the coroutine, which reports the result through one of two events.
 */
using System.Collections;
using UnityEngine;

public class RemoteManagerSimple : MonoBehaviour {
    public delegate void SendResponse(string response);
    public string url;
    public WWWForm form;


    public event SendResponse SuccesHandler;
    public event SendResponse FailHandler;

    public void Call() {
        StartCoroutine(GetResponse());
    }
    
    IEnumerator GetResponse() { 
        WWW res;

        if (form == null) {
            res = new WWW(url);
        } else {
            res = new WWW(url, form);        
        }

        // Suspends the coroutine until the download ends.
        yield return res;

        // A non-null error goes to FailHandler; otherwise the response body goes to SuccesHandler.
        // If the event has no subscriber, the result is dropped.
        if (res.error != null) {
            if (FailHandler != null) FailHandler(res.error);
        } else {
            if (SuccesHandler != null) SuccesHandler(res.text);
        }
   }
}
