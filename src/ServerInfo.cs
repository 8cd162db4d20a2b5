/*
 * Shows on screen the address and port of the CUDLR console server found in a parent object,
 * cycling through the machine's IP addresses every 10 seconds. The text is built by a coroutine
 * and drawn in OnGUI inside a rectangle given as fractions of the screen.
 */
using UnityEngine;
using System.Collections;
using System.Net.NetworkInformation;
using System.Net;
using System.Collections.Generic;
using System.Linq;

public class ServerInfo : MonoBehaviour
{
	private string m_port;
	private string m_currentIP;
	
	[Range(0.0f,1.0f)] [SerializeField] private float m_uiLeftBorder = 0.1f;
	[SerializeField][Range(0.0f,1.0f)] private float m_uiBottomBorder = 0.1f;
	[Range(0.0f,1.0f)] [SerializeField] private float m_uiWidth = 0.5f;
	[Range(0.0f,1.0f)] [SerializeField] private float m_uiHeight = 0.1f;
	
	void Start()
	{
		// Without a server in a parent, the object destroys itself, since there is no port to
		// show.
		var cudlrServer = GetComponentInParent<CUDLR.Server>();
		if (cudlrServer != null)
			m_port = ":" + cudlrServer.Port;
		else
			Destroy(gameObject);
				
		StartCoroutine(LoopIPAddresses());
	}
	
	IEnumerator LoopIPAddresses()
	{
		// DNS addresses and Unity's player address are merged and de-duplicated, so the same
		// address is not shown twice.
		var addresses = FindIPAddresses().Concat(new[]{Network.player.ipAddress}).Distinct().ToArray();
		if (!addresses.Any())
		{
			m_currentIP = "Console: no net conn";
			yield break;
		}
		
		while (true)
		{
			int ipIndex = 0;
			while (ipIndex < addresses.Length)
			{
				var ipAddress = addresses[ipIndex];
				// Text is the address with the port appended and a 1-based counter, such as
				// "(2/3)" for the second of three addresses.
				m_currentIP = string.Format("Console: {2}{3} ({0}/{1})", ipIndex+1, addresses.Length, ipAddress, m_port);
				yield return new WaitForSeconds(10);
				ipIndex++;
			}
		}
	}
	
	private IEnumerable<string> FindIPAddresses()
	{
		if (!NetworkInterface.GetIsNetworkAvailable())
		{
			// Empty results lead LoopIPAddresses to fall back to the Unity address alone.
			return new string[]{};
		}
		
		
		try
		{
			var host = Dns.GetHostEntry(Dns.GetHostName());
			return host.AddressList.Select(ip => ip.ToString());
		}
		catch
		{
			return new string[]{};
		}
	}

	private void OnGUI()
	{
		var initialColor = GUI.color;
		GUI.color = Color.black;
		
		var left = m_uiLeftBorder * Screen.width;
		// The rectangle's top is measured up from the bottom border: on a 1000-pixel-high screen
		// with a border of 0.1, top is 900, and a height of 0.1 ends exactly at the bottom edge.
		var top = Screen.height - m_uiBottomBorder * Screen.height;
		var width = Screen.width * m_uiWidth;
		var height = Screen.height * m_uiHeight;
		
        Rect rect = new Rect(left, top, width, height);
        GUI.Label(rect, m_currentIP);
		
		GUI.color = initialColor;
    }
}
