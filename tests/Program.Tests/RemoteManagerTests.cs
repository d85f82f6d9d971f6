/*
 * Tests RemoteManager.Call against a local HttpListener on a free port. Serve starts the listener
 * and one background thread that records the request and answers it with "got:" plus the body.
 * Manager builds the component with the URL and two headers. TestRequest supplies the post bytes
 * and path, and records what parseResponse is handed. Serve must run before Call so the listener
 * is already bound, and the answer only reaches the request after engine frames run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// RemoteManager (src/Scripts/Remote/RemoteManager.cs) posting through the engine's WWW to a local HttpListener.
[Collection("Engine")]
public class RemoteManagerTests : IDisposable
{
	/// <summary>
	/// answers counts parseResponse calls, so a test can check that the callback ran exactly once.
	/// </summary>
	class TestRequest : IRequest
	{
		public byte[] post;
		public string path;
		public byte[] data;
		public string error;
		public int answers;
		public byte[] parsePostData() { return post; }
		public string prepareURL() { return path; }
		public void parseResponse(byte[] data, string error)
		{
			answers++;
			this.data = data;
			this.error = error;
		}
	}

	HttpListener listener;
	int port;
	string gotMethod, gotPath, gotType, gotTest;
	byte[] gotBody;

	public RemoteManagerTests()
	{
		// Each test starts from a reset engine and a new temporary persistent data path; the port
		// is chosen here but only bound later in Serve.
		EngineHost.Reset();
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "atlantis-test-" + Guid.NewGuid().ToString("N"));
		port = Ports.Free();
	}

	public void Dispose()
	{
		// listener stays null when a test never calls Serve.
		if (listener != null) listener.Close();
	}

	// Answers one request: echoes "got:" + the body, or fails with the given status.
	void Serve(int status)
	{
		listener = new HttpListener();
		listener.Prefixes.Add("http://localhost:" + port + "/");
		listener.Start();
		new Thread(() =>
		{
			// GetContext blocks the thread until the one request arrives; after answering it the
			// thread ends, so a second request would find no one to answer.
			HttpListenerContext ctx = listener.GetContext();
			gotMethod = ctx.Request.HttpMethod;
			gotPath = ctx.Request.Url.AbsolutePath;
			gotType = ctx.Request.ContentType;
			gotTest = ctx.Request.Headers["X-Test"];
			MemoryStream body = new MemoryStream();
			ctx.Request.InputStream.CopyTo(body);
			gotBody = body.ToArray();
			byte[] answer = Encoding.UTF8.GetBytes("got:" + Encoding.UTF8.GetString(gotBody));
			// The status is set before the body is written, so a 500 answer still carries the
			// echoed body.
			ctx.Response.StatusCode = status;
			ctx.Response.OutputStream.Write(answer, 0, answer.Length);
			ctx.Response.Close();
		}) { IsBackground = true }.Start();
	}

	RemoteManager Manager()
	{
		GameObject go = new GameObject("Remote");
		RemoteManager remote = go.AddComponent<RemoteManager>();
		// The trailing slash makes the request path "gateway.php" arrive as "/gateway.php".
		remote.url = "http://localhost:" + port + "/";
		remote.AddHeader("Content-Type", "application/x-amf");
		remote.AddHeader("X-Test", "yes");
		return remote;
	}

	[Fact]
	public void CallPostsBytesWithHeadersAndHandsBackTheAnswer()
	{
		Serve(200);
		RemoteManager remote = Manager();
		TestRequest request = new TestRequest { post = new byte[] { 1, 2, 3, 65 }, path = "gateway.php" };

		remote.Call(request);
		// Call returns before any answer, so the count stays zero until frames run.
		Assert.Equal(0, request.answers);
		EngineHost.Frame();
		EngineHost.Frame();

		Assert.Equal(1, request.answers);
		Assert.Null(request.error);
		Assert.Equal("POST", gotMethod);
		Assert.Equal("/gateway.php", gotPath);
		Assert.Equal("application/x-amf", gotType);
		Assert.Equal("yes", gotTest);
		Assert.Equal(new byte[] { 1, 2, 3, 65 }, gotBody);
		// The posted bytes 1, 2, 3, 65 come back after "got:", and 65 decodes as "A".
		Assert.Equal(Encoding.UTF8.GetBytes("got:\u0001\u0002\u0003A"), request.data);
	}

	[Fact]
	public void ServerErrorGivesErrorString()
	{
		Serve(500);
		TestRequest request = new TestRequest { post = new byte[] { 7 }, path = "gateway.php" };
		Manager().Call(request);
		EngineHost.Wait(0.1f);

		Assert.Equal(1, request.answers);
		// On status 500 the data is null and the error starts with the status, even though the
		// server wrote a body.
		Assert.Null(request.data);
		Assert.StartsWith("500", request.error);
	}
}
