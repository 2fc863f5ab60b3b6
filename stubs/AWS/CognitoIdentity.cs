// Stands in for the AWS SDK's Cognito Identity result type: the answer of an asynchronous call.
using System;

namespace Amazon.CognitoIdentity
{
	public class AmazonCognitoIdentityResult<TResponse>
	{
		public AmazonCognitoIdentityResult(TResponse response, Exception exception, object state)
		{
			Response = response;
			Exception = exception;
			State = state;
		}

		public TResponse Response { get; private set; }
		public Exception Exception { get; private set; }
		public object State { get; private set; }
	}
}
