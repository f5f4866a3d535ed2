// Stand-in for the game's web server (notices, ad type, data transfer).
// Usage: Server --port N [--notices FILE] [--files DIR] [--wall-type TYPE] [--codes FILE]
// The data-transfer codes it issues are kept in the codes file, read again when it starts.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Web;

class Program
{
    class Saved { public string Name; public string UserId; public DateTime Date; }

    static string noticesFile, filesDir, codesFile, wallType = "";
    static Dictionary<string, Saved> saved = new Dictionary<string, Saved>();
    static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, IncludeFields = true };

    static int Main(string[] args)
    {
        int port = 0;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--notices": noticesFile = args[i + 1]; break;
                case "--files": filesDir = Path.GetFullPath(args[i + 1]); break;
                case "--wall-type": wallType = args[i + 1]; break;
                case "--codes": codesFile = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }
        if (port <= 0)
        {
            Console.Error.WriteLine("usage: Server --port N [--notices FILE] [--files DIR] [--wall-type TYPE] [--codes FILE]");
            return 2;
        }
        if (codesFile != null && File.Exists(codesFile))
            saved = JsonSerializer.Deserialize<Dictionary<string, Saved>>(File.ReadAllText(codesFile), json);

        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("server listening on http://127.0.0.1:" + port + "/");

        while (true)
        {
            var ctx = listener.GetContext();
            try { Handle(ctx); }
            catch (Exception e)
            {
                Console.Error.WriteLine("error: " + e.Message);
                try { ctx.Response.StatusCode = 500; } catch { }
            }
            try { ctx.Response.Close(); } catch { }
        }
    }

    static void Handle(HttpListenerContext ctx)
    {
        string raw = ctx.Request.RawUrl ?? "/";
        int q = raw.IndexOf('?');
        string path = q < 0 ? raw : raw.Substring(0, q);
        var query = HttpUtility.ParseQueryString(q < 0 ? "" : raw.Substring(q + 1));

        switch (path)
        {
            case "/":
                WriteText(ctx, 200, ReadNotices());
                break;
            case "/adType_index":
                WriteJson(ctx, 200, new Dictionary<string, string> { ["wall_type"] = wallType });
                break;
            case "/dataTransfer_add":
                string name = query["name"];
                if (name == null) { WriteJson(ctx, 400, new Dictionary<string, string> { ["error"] = "missing name" }); break; }
                string code;
                do code = RandomNumberGenerator.GetString("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", 8);
                while (saved.ContainsKey(code));
                saved[code] = new Saved { Name = name, UserId = query["user_id"] ?? "", Date = DateTime.Now };
                if (codesFile != null) File.WriteAllText(codesFile, JsonSerializer.Serialize(saved, json));
                WriteJson(ctx, 200, new Dictionary<string, string>
                {
                    ["title"] = "機種変更コードを発行しました",
                    ["text"] = "機種変更コード: " + code + "\n新しい端末でこのコードを入力してください。",
                    ["code"] = code,
                });
                break;
            case "/dataTransfer_get":
                if (saved.TryGetValue(query["code"] ?? "", out var s))
                    WriteJson(ctx, 200, new Dictionary<string, string> { ["date_text"] = s.Date.ToString("yyyy/MM/dd HH:mm"), ["name"] = s.Name });
                else
                    WriteJson(ctx, 404, new Dictionary<string, string> { ["error"] = "unknown code" });
                break;
            default:
                ServeFile(ctx, Uri.UnescapeDataString(path));
                break;
        }
    }

    static string ReadNotices()
    {
        if (noticesFile == null || !File.Exists(noticesFile)) return "[]";
        try
        {
            string text = File.ReadAllText(noticesFile);
            using var doc = JsonDocument.Parse(text);
            return doc.RootElement.ValueKind == JsonValueKind.Array ? text : "[]";
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("bad notices file: " + e.Message);
            return "[]";
        }
    }

    static void ServeFile(HttpListenerContext ctx, string path)
    {
        if (filesDir != null)
        {
            string full = Path.GetFullPath(Path.Combine(filesDir, path.TrimStart('/')));
            if (full.StartsWith(filesDir + Path.DirectorySeparatorChar) && File.Exists(full))
            {
                string ext = Path.GetExtension(full).ToLowerInvariant();
                ctx.Response.ContentType = ext == ".png" ? "image/png" : ext == ".jpg" ? "image/jpeg" : "application/octet-stream";
                byte[] bytes = File.ReadAllBytes(full);
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                return;
            }
        }
        WriteJson(ctx, 404, new Dictionary<string, string> { ["error"] = "not found" });
    }

    static void WriteJson(HttpListenerContext ctx, int status, object value)
    {
        WriteText(ctx, status, JsonSerializer.Serialize(value, json));
    }

    static void WriteText(HttpListenerContext ctx, int status, string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }
}
