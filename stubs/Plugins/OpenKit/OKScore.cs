// Stand-in for OpenKit's OKScore, OKUser and OKException (plug-in not available here).
using System;

namespace OpenKit
{
	public class OKUser
	{
		public string OKUserID;
		public string UserNick;
		public string FBUserID; // no Facebook here: always empty, so the game shows flags rather than fetching pictures

		public OKUser(string id, string nick)
		{
			OKUserID = id;
			UserNick = nick;
		}
	}

	public class OKException : Exception
	{
		public OKException(string message) : base(message) { }
	}

	public class OKScore
	{
		public long scoreValue;
		public int scoreRank;
		public OKUser user;
		public int metadata;
		public string displayString;
		public int LeaderboardID;

		public OKScore(long value, int leaderboardId)
		{
			scoreValue = value;
			LeaderboardID = leaderboardId;
		}

		// Stores the score for the signed-in user (a lower one does not replace the user's best); answers on a later frame.
		public void SubmitScoreNatively(Action<bool, string> callback)
		{
			PluginCallbacks.Later(() =>
			{
				OKUser current = OKStore.CurrentUser();
				if (current == null)
				{
					callback(false, "No OpenKit user is signed in");
					return;
				}
				user = current;
				OKStore.Submit(this, current);
				callback(true, null);
			});
		}
	}
}
