// Game server stand-in: the cloud-sync server on loopback, keeping saved games in memory under saved-game/<app>/<user>/<platform>.
// Start: dotnet run --project stubs/CloudSyncServer -- --port N   (or env CLOUD_SYNC_PORT); the game's CloudSyncUrl setting is http://127.0.0.1:N/
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

class Program
{
    // Envelope per save slot: the last saving device's payload, plus the last save ticks of every device that saved there.
    static readonly Dictionary<string, JsonObject> saves = new Dictionary<string, JsonObject>();

    static void Main(string[] args)
    {
        string port = Environment.GetEnvironmentVariable("CLOUD_SYNC_PORT") ?? "8787";
        for (int a = 0; a + 1 < args.Length; a++)
            if (args[a] == "--port") port = args[a + 1];

        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("Cloud sync server listening on http://127.0.0.1:" + port + "/");

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            int status;
            string body;
            try
            {
                status = Handle(context.Request, out body);
            }
            catch (Exception e)
            {
                status = 400;
                body = "400 Bad Request: " + e.Message;
            }
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " -> " + status);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
            try
            {
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (HttpListenerException e)
            {
                // The device went away before its answer (a game closed with a request in flight); the next one is served.
                Console.WriteLine("answer not delivered: " + e.Message);
            }
        }
    }

    static int Handle(HttpListenerRequest request, out string body)
    {
        string[] parts = request.Url.AbsolutePath.Trim('/').Split('/');
        if (parts.Length != 4 || parts[0] != "saved-game")
        {
            body = "404 Not Found";
            return 404;
        }
        string slot = parts[1] + "/" + parts[2] + "/" + parts[3];
        JsonObject stored;
        saves.TryGetValue(slot, out stored);
        long now = DateTime.UtcNow.Ticks;

        if (request.HttpMethod == "GET")
        {
            if (stored == null)
            {
                body = "404 Not Found: no saved game";
                return 404;
            }
            JsonObject answer = (JsonObject)stored.DeepClone();
            answer["ServerTimestamp"] = now;
            body = answer.ToJsonString();
            return 200;
        }

        if (request.HttpMethod != "POST")
        {
            body = "405 Method Not Allowed";
            return 405;
        }

        JsonObject save;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            save = (JsonObject)JsonNode.Parse(reader.ReadToEnd());
        string originator = (string)save["OriginatorId"];
        long deviceTicks = (long)save["SaveDeviceTicks"];
        bool forceSave = request.QueryString["forceSave"] == "true";

        // Another device's progress is stored: only a forced save (the player chose) may replace it.
        if (stored != null && (string)stored["OriginatorId"] != originator && !forceSave)
        {
            body = "409 Conflict: the cloud holds progress of another device";
            return 409;
        }

        // How far the saving device's clock is ahead of the server's.
        save["SaveDeviceOffset"] = deviceTicks - now;
        if (stored != null)
        {
            foreach (KeyValuePair<string, JsonNode> entry in stored)
                if (entry.Key.StartsWith("OriginatorDeviceTicks-")) save[entry.Key] = entry.Value.DeepClone();
        }
        save["OriginatorDeviceTicks-" + originator] = deviceTicks;
        saves[slot] = save;
        body = "{\"saved\":true}";
        return 200;
    }
}
