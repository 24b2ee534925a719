// Stand-in for the Muneris SDK's Facebook service: nobody is ever logged in.
namespace Muneris.Facebook
{
	public interface IFacebookDialogCallback { }
	public interface IFacebookSessionCallback { }

	public class FacebookDialogException : MunerisException
	{
		public FacebookDialogException(string message) : base(message) { }
	}

	public class FacebookDialogCancelledException : FacebookDialogException
	{
		public FacebookDialogCancelledException(string message) : base(message) { }
	}

	public class FacebookSessionException : MunerisException
	{
		public FacebookSessionException(string message) : base(message) { }
	}

	public static class Facebook
	{
		public static bool IsLoggedIn()
		{
			return false;
		}
	}
}
