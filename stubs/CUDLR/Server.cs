// Stands in for the CUDLR remote console server: only its port; it serves nothing.
using UnityEngine;

namespace CUDLR
{
	public class Server : MonoBehaviour
	{
		public int Port = 55055;
	}
}
