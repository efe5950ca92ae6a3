// Stand-in for the Unity engine (not Unity's code): on-screen keyboard, Android bridge (with a stand-in billing), WWW and GUI.
// WWW host mapping, as a hosts file would do: WITCH_HOSTS="host=address[:port],..." connects requests for a listed host to that address
// (same URL, so HTTPS still checks the host's certificate); WITCH_TRUST names a PEM file whose certificates
// are then the trusted roots in place of the system's (for a server stand-in on this machine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace UnityEngine
{
	public enum TouchScreenKeyboardType { Default, ASCIICapable }

	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard open;
		public string text;
		public bool done;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type)
		{
			Engine.output("keyboard: open \"" + text + "\"");
			return open = new TouchScreenKeyboard { text = text };
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		public static bool billingPaysForTests;

		public void Dispose()
		{
		}

		/// <summary>
		/// This gives a new object whatever the field name, where Unity reads that static Java
		/// field.
		/// </summary>
		public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject();

		public void Call(string methodName, params object[] args)
		{
			Engine.output("android: " + methodName + "(" + string.Join(", ", args) + ")");
			if (methodName != "Pay")
			{
				return;
			}
			if (!billingPaysForTests)
			{
				Engine.output("billing: unpaid " + args[0]);
				return;
			}
			GameObject.Find("Store")?.SendMessage("purchaseAndroidIAPSucceededEvent", args[0]);
			Engine.output("billing: paid " + args[0]);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
		}
	}

	public class WWW
	{
		public string url, text, error;
		public bool isDone;

		/// <summary>
		/// The request runs to its end inside this constructor, so isDone is already true on
		/// return, whereas Unity's WWW downloads in the background.
		/// </summary>
		public WWW(string url)
		{
			this.url = url;
			try
			{
				var uri = new Uri(url);
				var handler = new SocketsHttpHandler();
				foreach (var entry in (Environment.GetEnvironmentVariable("WITCH_HOSTS") ?? "").Split(','))
				{
					var pair = entry.Split('=');
					if (pair.Length == 2 && pair[0].Trim() == uri.Host)
					{
						var address = pair[1].Trim();
						int colon = address.LastIndexOf(':');
						string host = colon < 0 ? address : address.Substring(0, colon);
						int port = colon < 0 ? uri.Port : int.Parse(address.Substring(colon + 1));
						handler.ConnectCallback = async (context, token) =>
						{
							var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
							await socket.ConnectAsync(host, port, token);
							return new NetworkStream(socket, true);
						};
					}
				}
				string trust = Environment.GetEnvironmentVariable("WITCH_TRUST");
				if (!string.IsNullOrEmpty(trust))
				{
					var policy = new X509ChainPolicy { TrustMode = X509ChainTrustMode.CustomRootTrust };
					policy.CustomTrustStore.ImportFromPemFile(trust);
					handler.SslOptions.CertificateChainPolicy = policy;
				}
				using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(5) };
				using var response = client.Send(new HttpRequestMessage(HttpMethod.Get, uri));
				if (response.IsSuccessStatusCode)
				{
					text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
				}
				else
				{
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			isDone = true;
		}
	}

	public class GUI
	{
		public static Matrix4x4 matrix;
		public static int depth;
		public static Color color = Color.white;
		public static List<(Rect rect, float angle)> draws = new List<(Rect, float)>();

		/// <summary>
		/// This only records the rectangle and the rotation angle, where Unity draws the texture.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) => draws.Add((position, matrix.angle));
	}

	public class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivot) => GUI.matrix = new Matrix4x4 { angle = GUI.matrix.angle + angle, pivot = pivot };
	}
}
