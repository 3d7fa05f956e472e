// Stand-in for the mixpanel-csharp package (namespace Mixpanel): the client, TrackAsync,
// PeopleSetAsync and MixpanelConfig.Global that ValtaNex's MixPanelClient uses. It logs each call
// to the console and sends nothing, so AsyncHttpPostFn is kept but never called.
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace Mixpanel
{
	public interface IMixpanelClient
	{
		Task<bool> TrackAsync(string @event, object properties);
		Task<bool> PeopleSetAsync(object props);
	}

	public class MixpanelConfig
	{
		public static MixpanelConfig Global { get; } = new MixpanelConfig();

		public Func<object, string> SerializeJsonFn { get; set; }
		public Action<string, Exception> ErrorLogFn { get; set; }
		public Func<string, string, Task<bool>> AsyncHttpPostFn { get; set; }
	}

	public class MixpanelClient : IMixpanelClient
	{
		public MixpanelClient(string token)
		{
		}

		public Task<bool> TrackAsync(string @event, object properties)
		{
			return Log("track " + @event, properties);
		}

		public Task<bool> PeopleSetAsync(object props)
		{
			return Log("people_set", props);
		}

		static Task<bool> Log(string what, object data)
		{
			var config = MixpanelConfig.Global;
			try
			{
				var json = config.SerializeJsonFn != null
					? config.SerializeJsonFn(data)
					: JsonSerializer.Serialize(data);
				Console.WriteLine("Mixpanel: " + what + " " + json);
				return Task.FromResult(true);
			}
			catch (Exception e)
			{
				config.ErrorLogFn?.Invoke("Mixpanel: could not serialize " + what, e);
				return Task.FromResult(false);
			}
		}
	}
}
