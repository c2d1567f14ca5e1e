// Stands in for the Kii SDK's cloud error: what a failed call to Kii Cloud (sign-in, server code) hands its callback.
using System;

namespace KiiCorp.Cloud.Core
{
	public class CloudException : Exception
	{
		public readonly int Status;

		public CloudException(int status, string body) : base("HTTP " + status + ": " + body)
		{
			Status = status;
		}
	}
}
