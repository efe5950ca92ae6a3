// Stand-in for the game's gift server (not its code): a small HTTP server on 127.0.0.1 that answers
// GET ?table=T&code=C from a codes file, one "code,table,item,quantity" a line,
// with "code:table:item:quantity" for a known code of that table, and 404 for any other.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public class GiftServer
{
	public static HttpListener Start(string codesFile, int port)
	{
		string[][] codes = File.ReadAllLines(codesFile).Where(line => line.Contains(',')).Select(line => line.Trim().Split(',')).ToArray();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Task.Run(() =>
		{
			while(listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch(HttpListenerException)
				{
					return;
				}
				string table = context.Request.QueryString["table"];
				string code = context.Request.QueryString["code"];
				string[] gift = codes.FirstOrDefault(c => c.Length == 4 && c[1] == table && string.Equals(c[0], code, StringComparison.OrdinalIgnoreCase));
				byte[] answer = Encoding.UTF8.GetBytes(gift != null ? string.Join(":", gift) : "unknown code");
				context.Response.StatusCode = gift != null ? 200 : 404;
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
		});
		return listener;
	}
	
	static void Main(string[] args)
	{
		int port = args.Length > 1 ? int.Parse(args[1]) : 8765;
		Start(args[0], port);
		Console.WriteLine("gift server on http://127.0.0.1:" + port + "/ (Ctrl+C stops it)");
		System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
	}
}
