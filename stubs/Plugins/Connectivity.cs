// Stand-in for the Xam.Plugin.Connectivity package (namespace Plugin.Connectivity): only
// CrossConnectivity.Current.IsConnected, which ValtaNex's Datalayer checks when a request fails.
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
	public interface IConnectivity
	{
		bool IsConnected { get; }
	}

	public static class CrossConnectivity
	{
		static readonly IConnectivity current = new MachineConnectivity();

		public static IConnectivity Current => current;
	}

	/// <summary>
	/// Reports this machine's network. An interface that is up counts, loopback included, because the
	/// replacement server the app talks to here runs on 127.0.0.1.
	/// </summary>
	class MachineConnectivity : IConnectivity
	{
		public bool IsConnected =>
			NetworkInterface.GetIsNetworkAvailable()
			|| NetworkInterface.GetAllNetworkInterfaces().Any(i => i.OperationalStatus == OperationalStatus.Up);
	}
}
