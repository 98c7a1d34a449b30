/*
 * Wraps Unity web requests for text, JSON, bytes or asset bundles, and signs strings with a keyed
 * SHA-1 hash. A Request is either built for a URL (a GET made on first send) or through
 * GetAssetBundle (a prebuilt bundle request). The caller then either calls Send and polls IsDone,
 * or yields SendAndWait from a coroutine. Either path records OK or FAILED once. After that, IsOk,
 * Error and Data (a RequestData over the response) can be read, and Dispose frees the request.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using System.Linq;

using UnityEngine;
using UnityEngine.Networking;

using Newtonsoft.Json.Linq;

namespace Game.Network
{
	public static class Utils
	{
		private const float DEF_TIMEOUT = 15f; // sec
		private const float WAITING_TIME= 0.2f;
		/// <summary>
		/// A null secret becomes the empty key. Each hash byte is written as two lowercase hex
		/// digits, so byte 0x0A gives "0a" and the 20-byte SHA-1 gives 40 characters.
		/// </summary>
		public static string WithHmac(string message, string secret)
		{
			secret = secret ?? string.Empty;
			var utf8 = new UTF8Encoding();
			var keyByte = utf8.GetBytes(secret);
			var messageBytes = utf8.GetBytes(message);

			using (var hmacsha1 = new HMACSHA1(keyByte))
			{
				var hashmessage = hmacsha1
					.ComputeHash(messageBytes);

				return hashmessage
					.Aggregate(string.Empty, (s, e) => { return s + String.Format("{0:x2}", e); }, s => { return s; });
			}
		}


		public class Request
		{
			private Status m_Status = Status.NONE;
			private RequestData m_Data;
			private UnityWebRequest www;

			public enum Status
			{
				NONE	= 0,
				OK		= 1,
				FAILED	= 2
			}

			public Request(string url)
			{
				Url = url;
			}

			/// <summary>
			/// Url stays null here; because www already exists, Send and SendAndWait skip creating
			/// a GET.
			/// </summary>
			private Request(string url, uint version, uint crc)
			{
				www = UnityWebRequestAssetBundle.GetAssetBundle(url, version, crc);
			}

			private string m_Error = string.Empty;

			public RequestData Data
			{
				get { return m_Data ?? (m_Data = new RequestData(www)); }
				private set { m_Data = value; }
			}

			public string Url { get; private set; }

			public static Request GetAssetBundle(string url, uint version, uint crc, float timeOut = DEF_TIMEOUT)
			{
				return new Request(url, version, crc);
			}

			public void Send()
			{
				if (www == null)
				{
					www = UnityWebRequest.Get(Url);
				}

				// Headers must be set before SendWebRequest, which is why both send paths set them
				// first.
				www.SetRequestHeader("Cache-Control", "max-age=0, no-cache, no-store");
				www.SetRequestHeader("Pragma", "no-cache");

				www.SendWebRequest();
			}
			public bool IsDone
			{
				get
				{
					// With no request, IsDone reports done and failed, so polling loops end.
					if (www == null)
					{
						Failed("err_init");
						return true;
					}
					else if (www.isDone && m_Status == Status.NONE)
					{
						Done();
					}
					return www.isDone;
				}
			}

			public void Abort()
			{
				if (www != null && !www.isDone)
					www.Abort();
			}

			private void Done()
			{
				if (www.isNetworkError)
				{
					Failed(www.error);
				}
				else
				{
					Ok();
				}
			}

			public void Dispose()
			{
				if (www != null)
					try { www.Dispose(); } catch (Exception) { }
			}

			public float Progress
			{
				get { return www == null ? 0f : www.downloadProgress; }
			}

			public IEnumerator SendAndWait(float timeOut = DEF_TIMEOUT)
			{
				if (www == null)
				{
					www = UnityWebRequest.Get(Url);
				}

				www.SetRequestHeader("Cache-Control", "max-age=0, no-cache, no-store");
				www.SetRequestHeader("Pragma", "no-cache");

				var req = www.SendWebRequest();
				// A 15 s timeout allows about 75 waits of 0.2 s. Because ticks is decremented
				// before the check, a timeout under 0.2 s fails on the first pass without waiting.
				var ticks = (int)(timeOut / WAITING_TIME);

				while (!www.isDone)
				{
					ticks--;
					if (ticks <= 0)
					{
						// The request is disposed on timeout, and the status becomes FAILED with
						// "timeout".
						www.Dispose();
						Failed("timeout");
						yield break;
					}
					yield return new WaitForSeconds(WAITING_TIME);
				}
				if (www.isNetworkError)
				{
					Failed(www.error);
				}
				else
				{
					// This path wraps the request, as the polling path does.
					Ok();
				}
			}

			private void Failed(string msg)		//	서버접속 자체 실패, 시간초과
			{
				m_Status = Status.FAILED;
				m_Error = msg;
			}
			private void Ok()					//	서버접속 성공, 응답정상수신
			{
				m_Status = Status.OK;
				Data = new RequestData(www);
			}
			private void Ok(DownloadHandler data)					//	서버접속 성공, 응답정상수신
			{
				m_Status = Status.OK;
				Data = new RequestData(data);
			}

			public bool IsOk		{ get { return m_Status == Status.OK; } }
			public string Error		{ get { return m_Error; } }
			public long ResponseCode
			{ 
				get
				{
					if (www != null)
					{
						try
						{
							if (!www.isNetworkError)
							{
								return www.responseCode;
							}
						}
						catch (Exception)
						{
							return -1;
						}
					}
					return -1;
				}
			}

			public class RequestData
			{
				private DownloadHandler mData;
				private UnityWebRequest m_WWW;
				public RequestData(DownloadHandler data)
				{
					mData = data;
				}
				public RequestData(UnityWebRequest www)
				{
					m_WWW = www;
				}
				/// <summary>
				/// Only data built from a request yields a bundle; the cast expects a bundle
				/// download handler.
				/// </summary>
				public AssetBundle AsAssetBundle()
				{
					return m_WWW != null ? ((DownloadHandlerAssetBundle)m_WWW.downloadHandler).assetBundle : null;
				}
				public JToken AsJson(bool compressed = false)
				{
					var text = m_WWW != null ? m_WWW.downloadHandler.text : mData.text;
					// Empty or missing text returns null instead of parsing.
					if (string.IsNullOrEmpty(text))
					{
						return null;
					}
					return JToken.Parse(text);
				}
				public string AsText()
				{
					var text = m_WWW != null ? m_WWW.downloadHandler.text : mData.text;
					return text;
				}
				public byte[] AsBytes()
				{
					// Handler-backed data is used when present; otherwise the request's handler is
					// read.
					return mData == null ? m_WWW.downloadHandler.data : mData.data;
				}
			}
		}

	}

}
