// Stand-in for Unity's social API (UnityEngine.Social and UnityEngine.SocialPlatforms): the local
// user of the platform's game service. No sign-in service is reached here: authentication and
// loading friends always answer false, and the user has no friends.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
	}

	public class LocalUser : ILocalUser
	{
		static readonly IUserProfile[] s_noFriends = new IUserProfile[0];

		public void Authenticate(Action<bool> callback)
		{
			Debug.Log("Social: no sign-in service, authentication failed");
			if (callback != null) callback(false);
		}

		public void LoadFriends(Action<bool> callback)
		{
			if (callback != null) callback(false);
		}

		public IUserProfile[] friends { get { return s_noFriends; } }
		public bool authenticated { get { return false; } }
		public string userName { get { return string.Empty; } }
		public string id { get { return string.Empty; } }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static readonly SocialPlatforms.LocalUser s_localUser = new SocialPlatforms.LocalUser();

		public static SocialPlatforms.ILocalUser localUser { get { return s_localUser; } }
	}
}
