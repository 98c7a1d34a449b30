/*
 * Keeps a connection state per social network, keyed by the network's integer value, and reads and
 * writes it as JSON. The string constructor deserializes a whole NetworksInfo and keeps only its
 * dictionary; Serialize writes the same shape back out. A network with no entry counts as not
 * connected, and setting a state adds an entry when none exists.
 */
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.Serialization;
using System.ComponentModel;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace Game.Main
{
	[System.Serializable]
	public class NetworksInfo
	{
		/// <summary>
		/// Keys are the int cast of BasicParams.SocialNetwork, so JSON object keys come out as
		/// those numbers written as strings.
		/// </summary>
		[JsonProperty("networks", DefaultValueHandling = DefaultValueHandling.Ignore)]
		private Dictionary<int, NetworkInfo> m_Networks = new Dictionary<int, NetworkInfo>();

		[System.Serializable]
		public class NetworkInfo
		{
			[JsonProperty ("state", DefaultValueHandling = DefaultValueHandling.Ignore)]
			[JsonConverter(typeof(StringEnumConverter))]
			[DefaultValue(NetworkStatus.None)]
			public NetworkStatus NetworkState { get; set; }

			public enum NetworkStatus
			{
				None,
				Connected
			}
		}

		public NetworksInfo(string data)
		{
			// Null or empty input keeps the empty dictionary instead of deserializing.
			if (string.IsNullOrEmpty(data))
				return;
			Init(data);
		}

		public bool IsSocialConnected (BasicParams.SocialNetwork nw)
		{
			NetworkInfo networkInfo = null;
			if (m_Networks.TryGetValue((int) nw, out networkInfo))
				return networkInfo.NetworkState == NetworkInfo.NetworkStatus.Connected;

			return false;
		}

		public void SetSocialConnected(BasicParams.SocialNetwork nw, bool connected)
		{
			NetworkInfo networkInfo = null;
			if (!m_Networks.TryGetValue((int) nw, out networkInfo))
			{
				networkInfo = new NetworkInfo();
				m_Networks.Add ((int) nw, networkInfo);
			}
			// Disconnecting keeps the entry with state None, and since None is the declared
			// default with Ignore handling, that state is left out of the JSON.
			networkInfo.NetworkState = connected ? NetworkInfo.NetworkStatus.Connected : NetworkInfo.NetworkStatus.None;
		}

		public string Serialize()
		{
			return JsonConvert.SerializeObject(this);
		}

		private void Init(string data)
		{
			// Only the dictionary is taken from the parsed instance; the temporary object is then
			// discarded.
			NetworksInfo other = JsonConvert.DeserializeObject<NetworksInfo>(data);

			m_Networks = other.m_Networks;
		}
	}
}
