// Stand-in for OpenKit's OKLeaderboard (plug-in not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace OpenKit
{
	public class OKLeaderboard
	{
		const int page_size_ = 25;

		public int LeaderboardID;

		// Page 1 = ranks 1..25, sorted by rank.
		public void GetGlobalScores(int page, Action<List<OKScore>, OKException> callback)
		{
			PluginCallbacks.Later(() => callback(OKStore.Ranked(LeaderboardID).Skip((page - 1) * page_size_).Take(page_size_).ToList(), null));
		}

		// Every other user's best on this board, with the global rank, sorted by rank.
		public void GetFacebookFriendsScores(Action<List<OKScore>, OKException> callback)
		{
			PluginCallbacks.Later(() =>
			{
				OKUser current = OKStore.CurrentUser();
				if (current == null)
				{
					callback(null, new OKException("No OpenKit user is signed in"));
					return;
				}
				callback(OKStore.Ranked(LeaderboardID).Where(s => s.user.OKUserID != current.OKUserID).ToList(), null);
			});
		}

		// The signed-in user's best with its rank; null when the user has no score on this board.
		public void GetUsersTopScore(Action<OKScore, OKException> callback)
		{
			PluginCallbacks.Later(() =>
			{
				OKUser current = OKStore.CurrentUser();
				if (current == null)
				{
					callback(null, new OKException("No OpenKit user is signed in"));
					return;
				}
				callback(OKStore.Ranked(LeaderboardID).FirstOrDefault(s => s.user.OKUserID == current.OKUserID), null);
			});
		}
	}
}
