// Stands in for the Kii SDK's users and push topics (KiiCorp.Cloud.Storage.KiiUser, KiiTopic, KiiPushSubscription,
// UserFields): sign-in by access token or by name and password against the users of stubs/GameServer; push does nothing.
using System;
using KiiCorp.Cloud.Core;

namespace KiiCorp.Cloud.Storage
{
	public delegate void KiiUserCallback(KiiUser user, Exception e);
	public delegate void KiiSubscriptionCallback(KiiSubscribable target, Exception e);

	public class KiiUser
	{
		internal readonly GameServer.ServerUser m_User;

		KiiUser(GameServer.ServerUser user) { m_User = user; }

		public static KiiUser CurrentUser { get; private set; }

		public string ID { get { return m_User.Id; } }
		public string Username { get { return m_User.Username; } }
		public string Displayname { get { return m_User.Username; } }
		public KiiPushSubscription PushSubscription { get { return new KiiPushSubscription(); } }

		public static void LoginWithToken(string token, KiiUserCallback callback)
		{
			SignIn(GameServer.ServerCode.FindByToken(token), callback);
		}

		public static void LogIn(string username, string password, KiiUserCallback callback)
		{
			SignIn(GameServer.ServerCode.FindByLogin(username, password), callback);
		}

		static void SignIn(GameServer.ServerUser user, KiiUserCallback callback)
		{
			if (user == null)
			{
				callback(null, new CloudException(400, "{\"errorCode\":\"invalid_grant\",\"error_description\":\"The user was not found or the credentials are wrong\"}"));
				return;
			}
			CurrentUser = new KiiUser(user);
			callback(CurrentUser, null);
		}

		public static void LogOut()
		{
			CurrentUser = null;
		}

		// Deletes this user on the server; the current user is signed out.
		public void Delete(Action<Exception> callback)
		{
			GameServer.ServerCode.Delete(m_User);
			if (CurrentUser != null && CurrentUser.m_User == m_User) CurrentUser = null;
			callback(null);
		}
	}

	public interface KiiSubscribable { }

	public class KiiTopic : KiiSubscribable
	{
		internal KiiTopic() { }
	}

	public class KiiPushSubscription
	{
		// No push service here: the subscription succeeds and nothing is ever pushed.
		public void Subscribe(KiiSubscribable target, KiiSubscriptionCallback callback)
		{
			callback(target, null);
		}
	}

	// The fields of a user to update; the scripts only create one.
	public class UserFields { }
}
