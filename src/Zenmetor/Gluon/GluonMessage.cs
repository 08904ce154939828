namespace zenmetor.Gluon
{
	/// <summary>
	/// A request to the server that holds its reply once complete. The client completes it when the reply comes,
	/// or at once when the request can't be sent; then succeeded stays false and the reply is empty.
	/// </summary>
	public abstract class GluonMessage
	{
		public bool complete;
		public bool succeeded;

		/// <summary>
		/// The request could not be sent: the message completes, failed, with no reply. Messages whose reply
		/// carries a status of its own set it here.
		/// </summary>
		public virtual void CompleteUnsent(string description)
		{
			complete = true;
			succeeded = false;
		}
	}
}
