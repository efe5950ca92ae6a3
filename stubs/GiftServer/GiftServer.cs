// Stand-in for the game's gift server (not its code): a small HTTPS server on 127.0.0.1 that answers
// GET ?table=T&code=C from a codes file, one "code,table,item,quantity" a line,
// with "code:table:item:quantity" for a known code of that table, and 404 for any other.
// It makes a self-signed certificate for the game's gift host at each start and writes it (without its key)
// to a PEM file, for the game's WITCH_TRUST setting.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public class GiftServer
{
	public const string host = "gifts.example";
	
	public static WebApplication Start(string codesFile, int port, string certificateFile)
	{
		string[][] codes = File.ReadAllLines(codesFile).Where(line => line.Contains(',')).Select(line => line.Trim().Split(',')).ToArray();
		X509Certificate2 certificate = Certificate();
		File.WriteAllText(certificateFile, certificate.ExportCertificatePem());
		WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
		builder.Logging.ClearProviders();
		builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(certificate)));
		WebApplication server = builder.Build();
		server.Run(context =>
		{
			string table = context.Request.Query["table"];
			string code = context.Request.Query["code"];
			string[] gift = codes.FirstOrDefault(c => c.Length == 4 && c[1] == table && string.Equals(c[0], code, StringComparison.OrdinalIgnoreCase));
			context.Response.StatusCode = gift != null ? 200 : 404;
			return context.Response.WriteAsync(gift != null ? string.Join(":", gift) : "unknown code");
		});
		server.StartAsync().Wait();
		return server;
	}
	
	static X509Certificate2 Certificate()
	{
		using RSA key = RSA.Create(2048);
		CertificateRequest request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
		SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
		names.AddDnsName(host);
		request.CertificateExtensions.Add(names.Build());
		request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
		return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(30));
	}
	
	static void Main(string[] args)
	{
		int port = args.Length > 1 ? int.Parse(args[1]) : 8765;
		string certificateFile = args.Length > 2 ? args[2] : "gift-server.pem";
		WebApplication server = Start(args[0], port, certificateFile);
		Console.WriteLine("gift server for " + host + " on https://127.0.0.1:" + port + "/, its certificate in " + certificateFile + " (Ctrl+C stops it)");
		server.WaitForShutdown();
	}
}
