/*
 * Builds a single AMF request packet for a service method call and turns the server's reply into
 * an AMFResponse or a failure callback. The caller names the target in the constructor and may
 * call addCustomHeader for this request; without it, the static header set by addGlobalHeader is
 * used. The transport calls parsePostData to get the bytes to send, then passes the raw reply or
 * an error string to parseResponse. The static _current counter is shared by every instance, so
 * each serialized packet gets the next response slot.
 */
using System;
using System.IO;
using UnityEngine;
using Amf;

public class AMFRequest : IRequest {
    /// <summary>
    /// Shared by all requests. It starts at 1 and rises by one on every parsePostData call, which
    /// gives body response paths "/1", "/2" and so on.
    /// </summary>
    protected static int _current = 1;
    /// <summary>
    /// Set by addGlobalHeader and used by every request that has not called addCustomHeader.
    /// </summary>
    private static string _gOperation = string.Empty;
    private static bool _gRequired;
    private static object _gHeaderData;

    private string _cOperation;
    private bool _cRequired;
    private object _cHeaderData;
    /// <summary>
    /// Becomes true once addCustomHeader is called. From then on, parsePostData reads the _c fields
    /// instead of the global ones.
    /// </summary>
    private bool _customHeader;
	
    private string _service;
    private string _method;
    private object _bodyData;
    private int _type = 3; // Its fixed anyway

    private AMFResponse _response;

    /**
     * Use this or addCustomHeader
     */
    public static void addGlobalHeader(string operation, bool required, object data) {
        _gOperation   = operation;
        _gRequired    = required;
        _gHeaderData  = data;
    }

    /**
     * Use this or addGlobalHeader
     */
    public void addCustomHeader(string operation="", bool required = false, object data = null) {
        _cOperation = operation;
        _cRequired  = required;
        _cHeaderData  = data;

        _customHeader = true;
    }

    public event OnResponseDelegate successHandler;

    public event OnResponseDelegate failHandler;

    /**
     * Standard is AMF3
     */
    public AMFRequest(string service, string method, object data = null) {
        _service    = service;
        _method     = method; 
        _bodyData   = data; 
    }


    // --- IRequest methods 

    /**
     * No need for url
     */
    public string prepareURL() {
        return string.Empty;
    }

    /**
     * Handle network errors
     */
    public bool handleError() {
        return true;
    }

    public byte[] parsePostData() {
        if (_service == null || _method == null) {
            throw new UnityException("Need to define propper caller");
        }

        MemoryStream ms = new MemoryStream();
        AmfWriter writer = new AmfWriter(ms);

        byte[] postArray;
        AmfHeader header = new AmfHeader();
        AmfBody body = new AmfBody();
        
        if (_customHeader) {
            header.Name = _cOperation;
            header.Required = _cRequired;
            header.Value = _cHeaderData;
        } else {
            header.Name = _gOperation;
            header.Required = _gRequired;
            header.Value = _gHeaderData;
        }

        // Joins service and method with a dot, so service "Users" with method "get" gives the
        // target "Users.get".
        body.Target = _service + "." + _method;
        body.Response = "/" + _current;
        body.Content = _bodyData;

        // Start parse
        writer.WriteInt16((short) _type);
        // Header count. Exactly one header is always written, even when no header values were ever
        // set.
        writer.WriteInt16(1);

        // Header
        writer.Write(header);

        // Body
        writer.WriteInt16(1);
        // Preceded by a body count of one. The single body carries the target, the response path
        // and _bodyData.
        writer.Write(body);

        // Incremented after the packet is written, so calling parsePostData twice on one request
        // gives two different response paths.
        _current ++;

        postArray = ms.ToArray();
        ms.Close();

        return postArray;
    }

    public void parseResponse(byte[] data, string error) {
        if (error != null) {
            if (failHandler != null) {
                failHandler(error);
            }
            return;
        }
        // Created on the first successful reply and reused afterwards, so a later parseResponse
        // overwrites its fields.
        if (_response == null) {
            _response = new AMFResponse();
        }

        // A parse failure goes to failHandler with the exception message, and successHandler is
        // then not called.
        try {
            _response.readData(data);
        } catch (Exception e) {
            if (failHandler != null) {
                failHandler(e.Message);    
            }
            return;
        }

        if (successHandler != null) {
            successHandler(_response);
        }
    }

    /**
     * Getters and setters
     */
    public string service {
        get { return _service; }
        set { _service = value; }
    }
    public string method {
        get { return _method; }
        set { _method = value; }
    }
    public int type {
        get { return _type; }
        set { _type = value; }
    }
    public AMFResponse response{
        get { return _response; }
        set { _response = value; }
    }
}
