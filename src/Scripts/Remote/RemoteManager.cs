/*
 * A Unity component that sends IRequest objects over HTTP with WWW and hands the result back to
 * each request. Call starts one coroutine per request. The coroutine sends to url plus the
 * request's suffix, waits for the reply, and passes either the bytes or the error string to
 * parseResponse. It then notifies the GameObject with OnRemoteComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * Basic remote manager for all kind of data types
 */
public class RemoteManager : MonoBehaviour {
    public string url;

    private Dictionary<string, string> _header;

    public void Awake() {
        // Created in Awake, so AddHeader or ClearHeaders called before Awake meets a null
        // dictionary. Add also throws if the name is already present.
        _header = new Dictionary<string, string>();
    }

    public RemoteManager() {}


    public void AddHeader(string name, string value) {
        _header.Add(name, value);
    }

    public void ClearHeaders() {
        _header.Clear();
    }

    private IEnumerator sendRequest(IRequest request) {
        byte[] postData = request.parsePostData();
        WWW caller = null;

        // Only requests with post data are sent as a POST with the custom headers. A null body
        // sends a plain GET without them.
        if (postData != null) {
            caller = new WWW(url + request.prepareURL(), postData, _header);
        } else {
            caller = new WWW(url + request.prepareURL()); 
        }

        yield return caller;
        
        if (caller.error != null) {
            request.parseResponse(null, caller.error);
        } else {
            request.parseResponse(caller.bytes, null);     
        }

        // Sent to every script on this GameObject after each request, whether it failed or
        // succeeded. No receiver is required.
        gameObject.SendMessage("OnRemoteComplete", null, SendMessageOptions.DontRequireReceiver);
    }

    // +++ Public 

    public void Call(IRequest request) {
        StartCoroutine(sendRequest(request));
    }
}
