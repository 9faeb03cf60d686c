// Stand-in of the game's save server (the one endpoint behind ServerSyncController.serverAPI,
// LikedButton.serverAPI, NetworkStatusIndicator.serverURL and ConvertPetCafeSaveToDinerCity.serverAPI).
// A console program listening on http://127.0.0.1:<port>/ (port from the first argument, 8080 if none)
// that keeps values in memory by appid, udid and key, and answers the protocol as those callers use it:
// - GET (any path): 200, so the game counts the server as reachable; the body is ignored.
// - POST form fields `method` = getvalue | setvalue and `data` = the JSON object the game builds by
//   concatenation, {"udid":"…","appid":"…","ver":"…","key":"…"[,"value":"…"]}, with the value not
//   escaped (a save's XML keeps its quotes), so `data` is read in that field order, the value running
//   to the closing "}.
// - Reply: a flat JSON object {"result":"success"|"failure","reason":"…","data":"…"}; getvalue of a key
//   never set answers failure with a reason. `ver` is not part of the storage key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Web;

public static class Program
{
	private static readonly Regex DataFormat = new Regex(
		"^\\{\"udid\":\"(?<udid>[^\"]*)\",\"appid\":\"(?<appid>[^\"]*)\",\"ver\":\"(?<ver>[^\"]*)\",\"key\":\"(?<key>[^\"]*)\"(,\"value\":\"(?<value>.*)\")?\\}$",
		RegexOptions.Singleline);

	private static readonly Dictionary<(string appid, string udid, string key), string> Values =
		new Dictionary<(string, string, string), string>();

	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/");

		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			string reply = context.Request.HttpMethod == "POST" ? Answer(context.Request) : "OK";
			byte[] body = Encoding.UTF8.GetBytes(reply);
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	private static string Answer(HttpListenerRequest request)
	{
		string form;
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
		{
			form = reader.ReadToEnd();
		}
		var fields = HttpUtility.ParseQueryString(form);
		string method = fields["method"];
		Match data = DataFormat.Match(fields["data"] ?? string.Empty);
		if (!data.Success)
		{
			return Reply("failure", "data is not in the expected format", string.Empty);
		}
		var storageKey = (data.Groups["appid"].Value, data.Groups["udid"].Value, data.Groups["key"].Value);
		Console.WriteLine(method + " " + storageKey);

		if (method == "setvalue" && data.Groups["value"].Success)
		{
			Values[storageKey] = data.Groups["value"].Value;
			return Reply("success", string.Empty, string.Empty);
		}
		if (method == "getvalue")
		{
			string value;
			if (Values.TryGetValue(storageKey, out value))
			{
				return Reply("success", string.Empty, value);
			}
			return Reply("failure", "no value for key " + storageKey.Item3, string.Empty);
		}
		return Reply("failure", "unknown method " + method, string.Empty);
	}

	private static string Reply(string result, string reason, string data)
	{
		var reply = new Dictionary<string, string> { { "result", result }, { "reason", reason }, { "data", data } };
		return JsonSerializer.Serialize(reply, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
	}
}
