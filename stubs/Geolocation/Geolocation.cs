// Stand-in for the maker's geolocation client, Zenmetor.Geolocation, which asks the maker's geo service where the
// device is. The service can't be reached here: a lookup finds nothing. Only the calls that the game makes.
namespace Zenmetor.Geolocation
{
	public class Locator
	{
		readonly string _serviceUrl;

		public Locator(string serviceUrl)
		{
			_serviceUrl = serviceUrl;
		}

		/// <summary>Starts the lookup at the service URL: no request is made here.</summary>
		public void Start()
		{
		}
	}
}
