// Stand-in for the maker's servers, as one small HTTP server on 127.0.0.1 over its data folder (data/, copied
// beside the program as ServerData/): the remote config XML (XmlLoader), the reward-code service (PMRewardForCode:
// GET .../send?code=&t=&r=md5(privkey_code_t), the key being the config's PM_REWARD_PRIVKEY; the used codes are kept in
// the file UsedCodesFile, which the player puts in its data folder, so a second run of it finds them) and the share-picture
// upload (FacebookProvider: a form with r, auth=md5(salt+r) and image; answers the picture's URL, or NOPE), and the
// files of data/files/ at /files/NAME (the More Games icons and banners, the cross-promo campaign and its pictures).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace StandIns
{
    public sealed class MakerServer
    {
        sealed class Settings { public string shareUploadSalt { get; set; } public List<Campaign> campaigns { get; set; } }
        sealed class Campaign { public bool enabled { get; set; } public Dictionary<string, int> rewards { get; set; } public string[] codes { get; set; } }

        static readonly string dataFolder = Path.Combine(AppContext.BaseDirectory, "ServerData");
        static readonly JsonSerializerOptions asWritten = new JsonSerializerOptions();
        readonly int port;
        public string UsedCodesFile;
        readonly object usedCodes = new object();
        readonly List<byte[]> pictures = new List<byte[]>();
        WebApplication app;

        public MakerServer(int port) { this.port = port; }

        public void Start()
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            WebApplication web = builder.Build();
            // The config editor's "Load Test config" asks for the config's address + "_TEST": here one config serves both.
            foreach (string config in new[] { "/RemoteConfig.xml", "/RemoteConfig.xml_TEST" })
                web.MapGet(config, () => Results.Bytes(File.ReadAllBytes(Path.Combine(dataFolder, "RemoteConfig.xml")), "text/xml"));
            web.MapGet("/rewards/send", (HttpRequest q) => Results.Json(Redeem(q.Query["code"], q.Query["t"], q.Query["r"]), asWritten));
            web.MapGet("/files/{name}", (string name) => File.Exists(Path.Combine(dataFolder, "files", Path.GetFileName(name)))
                ? Results.Bytes(File.ReadAllBytes(Path.Combine(dataFolder, "files", Path.GetFileName(name))), name.EndsWith(".png") ? "image/png" : "text/xml")
                : Results.NotFound());
            web.MapPost("/screenshot", Upload);
            web.MapGet("/shared/{n:int}.jpg", (int n) => n < pictures.Count ? Results.Bytes(pictures[n], "image/jpeg") : Results.NotFound());
            web.StartAsync().GetAwaiter().GetResult();
            app = web;
        }

        public void Stop()
        {
            if (app == null) return;
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
            app = null;
        }

        object Redeem(string code, string t, string r)
        {
            string key = XDocument.Load(Path.Combine(dataFolder, "RemoteConfig.xml")).Root.Element("PM_REWARD_PRIVKEY")?.Value.Trim();
            if (key == null || r != Md5(key + "_" + code + "_" + t)) return Fail("AUTHORIZATION_FAILED");
            Campaign campaign = Load().campaigns.FirstOrDefault(c => c.codes.Contains(code));
            if (campaign == null) return Fail("WRONG_CODE");
            if (!campaign.enabled) return Fail("CAMPAIGN_DISABLED");
            lock (usedCodes)
            {
                if (File.Exists(UsedCodesFile) && File.ReadAllLines(UsedCodesFile).Contains(code)) return Fail("CODE_USED");
                File.AppendAllLines(UsedCodesFile, new[] { code });
            }
            return new { Success = true, Rewards = campaign.rewards };
        }

        static object Fail(string error) => new { Success = false, Error = error };

        async Task<IResult> Upload(HttpRequest request)
        {
            if (!request.HasFormContentType) return Results.Text("NOPE");
            IFormCollection form = await request.ReadFormAsync();
            IFormFile image = form.Files["image"];
            if (image == null || form["auth"] != Md5(Load().shareUploadSalt + form["r"])) return Results.Text("NOPE");
            var bytes = new MemoryStream();
            await image.CopyToAsync(bytes);
            int n;
            lock (pictures) { n = pictures.Count; pictures.Add(bytes.ToArray()); }
            return Results.Text("http://" + request.Host + "/shared/" + n + ".jpg");
        }

        static Settings Load() => JsonSerializer.Deserialize<Settings>(File.ReadAllText(Path.Combine(dataFolder, "Server.json")));

        static string Md5(string text) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
