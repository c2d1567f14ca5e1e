// Stands in for the Kii SDK entry points (KiiCorp.Cloud.Storage.Kii) and its server-code calls: the "server code"
// is the game's server code of stubs/GameServer, run in-process for the signed-in user.
using System;
using JsonOrg;
using KiiCorp.Cloud.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace KiiCorp.Cloud.Storage
{
	public static class Kii
	{
		// The app's id and key, and the address of its Kii site; the one site here is the in-process server code.
		public static void Initialize(string appId, string appKey, string serverUrl)
		{
		}

		public static KiiServerCodeEntry ServerCodeEntry(string name)
		{
			return new KiiServerCodeEntry(name);
		}

		public static KiiTopic Topic(string name)
		{
			return new KiiTopic();
		}
	}

	public delegate void KiiServerCodeEntryCallback(KiiServerCodeEntry entry, KiiServerCodeEntryArgument args, KiiServerCodeExecResult result, Exception e);

	public class KiiServerCodeEntry
	{
		readonly string m_Name;

		internal KiiServerCodeEntry(string name) { m_Name = name; }

		// Runs the server code now; throws CloudException when it fails (a server code that breaks answers 400).
		public KiiServerCodeExecResult Execute(KiiServerCodeEntryArgument args)
		{
			JToken returned;
			UnityEngine.Debug.Log("[server] " + m_Name);
			try { returned = GameServer.ServerCode.Execute(m_Name, KiiUser.CurrentUser == null ? null : KiiUser.CurrentUser.m_User, args.m_Args); GameServer.ServerCode.Save(); }
			catch (CloudException) { throw; }
			catch (Exception e) { throw new CloudException(400, "{\"errorCode\":\"SERVER_CODE_ERROR\",\"message\":" + JsonConvert.ToString(e.Message) + "}"); }
			JObject envelope = new JObject();
			envelope["returnedValue"] = returned;
			return new KiiServerCodeExecResult(new JsonObject(envelope));
		}

		// Runs the server code and hands the outcome to the callback before returning.
		public void Execute(KiiServerCodeEntryArgument args, KiiServerCodeEntryCallback callback)
		{
			KiiServerCodeExecResult result;
			try { result = Execute(args); }
			catch (CloudException e)
			{
				callback(this, args, null, e);
				return;
			}
			callback(this, args, result, null);
		}
	}

	public class KiiServerCodeEntryArgument
	{
		internal readonly JObject m_Args;

		KiiServerCodeEntryArgument(JObject args) { m_Args = args; }

		// The server code gets a copy: later changes to the caller's object do not reach it.
		public static KiiServerCodeEntryArgument NewArgument(JsonObject args)
		{
			return new KiiServerCodeEntryArgument(args == null ? new JObject() : (JObject)args.m_Obj.DeepClone());
		}
	}

	public class KiiServerCodeExecResult
	{
		// {"returnedValue": <what the server code returned>}
		public readonly JsonObject ReturnedValue;
		public readonly int ExecutedSteps = 1;

		internal KiiServerCodeExecResult(JsonObject returnedValue) { ReturnedValue = returnedValue; }
	}
}
