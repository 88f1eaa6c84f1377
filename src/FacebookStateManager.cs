/*
 * Tracks whether the user is signed in to Facebook for reading and for publishing, and exposes
 * that to sync code through ISyncStateManager. Awake stores the singleton and starts SDK
 * initialization, whose completion handler sets both flags from any existing session.
 * LoginForPublish needs a read login first, so it chains through LoginForRead, which runs Init
 * when the SDK is not ready; each step retries its caller once the step before it succeeds. Every
 * SDK handler is a one-shot that unsubscribes itself before updating the flags.
 */
using System;
using System.Linq;
using UnityEngine;

public class FacebookStateManager : MonoBehaviour, ISyncStateManager
{
	public static FacebookStateManager Instance;

	#region Unity lifecycle

	public bool IsLoggedInForPublish { get; private set; }

  public bool IsLoggedInForRead { get; private set; }


  /// <summary>
  /// Permission requested for the publish login and looked for in the current token's permission
  /// list.
  /// </summary>
  private const string PublishPermission = "publish_actions";

	void Awake()
	{
		Instance = this;
		Init();
	}

	public void LoginForPublish(Action<bool> resultCallback)
	{
		if (IsLoggedInForPublish)
		{
			if (resultCallback != null)
				resultCallback(true);

			return;
		}

		if (IsLoggedInForRead)
		{
			// Declared as null first so the lambda can refer to itself and remove its own
			// subscription; without the removal, later auth events from any login would run this
			// handler again.
			Action<FB_LoginResult> fbLoginWriteResult = null;

			fbLoginWriteResult = (result) =>
			{
				SPFacebook.OnAuthCompleteAction -= fbLoginWriteResult;

				// Publish counts as granted only when a token exists and lists the permission, so
				// a declined request reports false.
				IsLoggedInForPublish = Facebook.Unity.AccessToken.CurrentAccessToken != null && Facebook.Unity.AccessToken.CurrentAccessToken.Permissions.Contains(PublishPermission);
				if (resultCallback != null)
					resultCallback(IsLoggedInForPublish);
			};

			SPFacebook.OnAuthCompleteAction += fbLoginWriteResult;
			SPFacebook.Instance.Login(PublishPermission);
		}
		else
		{
			// Not logged in for read yet: do that first, then call this method again, which then
			// takes the read-login branch above.
			LoginForRead((result) =>
			{
				if (result)
				{
					LoginForPublish(resultCallback);
				}
				else
				{
					if (resultCallback != null)
						resultCallback(false);
				}
			});
		}
	}

	public void LoginForRead(Action<bool> resultCallback)
	{
    if (IsLoggedInForRead)
    {
      if (resultCallback != null)
				resultCallback(true);

      return;
    }

    if (SPFacebook.Instance.IsInited)
    {
      Action<FB_LoginResult> fbLoginReadResult = null;

      fbLoginReadResult = (result) =>
      {
        SPFacebook.OnAuthCompleteAction -= fbLoginReadResult;

        IsLoggedInForRead = SPFacebook.Instance.IsLoggedIn;
        if (resultCallback != null)
          resultCallback(IsLoggedInForRead);
      };

      SPFacebook.OnAuthCompleteAction += fbLoginReadResult;
      SPFacebook.Instance.Login();
    }
    else
    {
			// SDK not ready: initialize, then retry this method; a failed init reports false
			// without trying to log in.
			Init((result) =>
			{
				if (result)
				{
					LoginForRead(resultCallback);
				}
				else
				{
					if (resultCallback != null)
						resultCallback(false);
				}
			});
    }
	}

  private void Init(Action<bool> resultCallback = null)
	{
		Action fbInitResult = null;
		fbInitResult = () =>
		{
			SPFacebook.OnInitCompleteAction -= fbInitResult;

			// An existing session sets the flags; when there is none they keep their current
			// values.
			if (SPFacebook.Instance.IsLoggedIn)
			{
			  IsLoggedInForRead = true;
				if (Facebook.Unity.AccessToken.CurrentAccessToken != null)
				{
				  IsLoggedInForPublish = Facebook.Unity.AccessToken.CurrentAccessToken.Permissions.Contains(PublishPermission);
				}
			}

			if (resultCallback != null)
				resultCallback(SPFacebook.Instance.IsInited);
    };
		SPFacebook.OnInitCompleteAction += fbInitResult;
		SPFacebook.Instance.Init();
  }
	#endregion

	#region ISyncStateManager

	public bool IsInitialized()
	{
		return SPFacebook.Instance.IsInited;
	}

	/// <summary>
	/// Sync needs only the read login.
	/// </summary>
	public bool IsLoggedInForSync()
	{
		return IsLoggedInForRead;
	}

	public void LoginForSync(Action<bool> resultCallback)
	{
		LoginForRead(resultCallback);
	}

	/// <summary>
	/// Null when there is no access token, as before any login.
	/// </summary>
	public string GetUserId()
	{
		if (Facebook.Unity.AccessToken.CurrentAccessToken != null)
			return Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
		else
			return null;
	}

	public string GetAccessToken()
	{
		if (Facebook.Unity.AccessToken.CurrentAccessToken != null)
			return Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
		else
			return null;
	}

	#endregion
}
